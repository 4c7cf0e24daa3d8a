/*
 * Opens the main menu sidebar at the serialized tab when the button is clicked. If the button
 * reference is unset, Awake only logs a warning.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Allows for opening of a sidebar tab.
/// </summary>
public class UIOpenSidebarTab : UIBaseComponentController
{
	[SerializeField]
	private Button                      _button;
	[SerializeField]
	private Enums.SideBarTab            _tab;
	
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
		UIMainMenuSideBar.Open(_tab);
	}
	
	#endregion
}
