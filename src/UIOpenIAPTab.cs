/*
 * Opens the in-app purchase menu at the serialized tab when the button is clicked, and sends a UI
 * button event named after the tab. A missing button only logs a warning.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Allows for opening an In App Purchase Tab.
/// </summary>
[RequireComponent(typeof(Button))]
public class UIOpenIAPTab : UIBaseComponentController
{
	[SerializeField]
	private Button                      _button;
	[SerializeField]
	private Enums.IAPTab                _tab;
	
	#region UIBaseComponentController implementation
	
	void Awake ()
	{
		if (_button != null)
		{
			_button.onClick.AddListener(OpenTab);
		}
		else
		{
			Debug.LogWarning("Button is null in " + GetType().Name);
		}
	}
	
	private void OpenTab()
	{
		UIIAPMenu.OpenTab(_tab);
		
		EventTrackingManager.SendUIButtonEvent(_tab.ToString(), true);
	}
	
	#endregion
}
