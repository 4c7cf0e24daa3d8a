/*
 * Shows a tutorial message box. CreateMenu loads the box prefab, spawns it on the popup canvas,
 * keeps the instance in a static field, starts printing the text with a scale-in, and selects one
 * portrait. Hiding plays a scale-out, optionally after a delay. Disable deactivates the most
 * recently created instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TextBox : MonoBehaviour 
{
	public const int ABBI_DEFAULT_LEFT_INDEX = 0;
	public const int ABBI_DEFAULT_RIGHT_INDEX = 3;

	private const string TEXTBOX_PREFAB = "TutorialMessageBox";
	private static GameObject _instanceObject;

	[SerializeField]
	private PrintingText _printingText;

	[SerializeField]
	private ChangeScaleOverTime _showingScaler;
	[SerializeField]
	private ChangeScaleOverTime _hidingScaler;

	[SerializeField]
	private List<GameObject> _characterPortaits;

	public void ShowText(string text, float hideAfterSeconds = 0)
	{
		if( _printingText != null )
		{ 
			_printingText.SetText(text); 
		}

		if( _showingScaler != null )
		{ 
			_showingScaler.ChangeScale(); 
		}

		// Stopping earlier coroutines cancels any delayed hide left over from a previous message,
		// so the new message is not hidden early.
		StopAllCoroutines();
		if( hideAfterSeconds > 0 && _hidingScaler != null)
		{
			Hide(hideAfterSeconds);
		}
	}
	public void Hide(float afterSeconds = 0)
	{
		StartCoroutine(WaitAndHide(afterSeconds));
	}
	private IEnumerator WaitAndHide(float secondsToWait)
	{
		if(secondsToWait > 0)
		{
			yield return new WaitForSeconds(secondsToWait);
		}

		if(_hidingScaler != null)
		{ _hidingScaler.ChangeScale(); }
	}
	public void SetPortrait(int index)
	{
		// Wraps the index into the portrait list: index 5 with four portraits selects portrait 1,
		// and only that portrait stays active. A negative index stays negative after %, so every
		// portrait is turned off.
		index %= _characterPortaits.Count;
		if(_characterPortaits.Count > index)
		{
			for( int i = 0; i < _characterPortaits.Count; ++i)
			{
				_characterPortaits[i].TrySetActive(index == i);
			}
		}
	}
	public static void CreateMenu(string text, int characterPortraitIndex = 0)
	{
		GameObject element = ObmeLorResources.Instance.Load(string.Format("GUI/{0}", TEXTBOX_PREFAB)) as GameObject;
		// The static field is overwritten on each call, so Disable only reaches the most recent
		// box.
		_instanceObject = UIElementSpawner.CreateElementRenderedOnTop(element, UICanvasType.Popup, string.Empty, null);
		if(_instanceObject != null)
		{
			TextBox textBox = _instanceObject.GetComponent<TextBox>();
			if(textBox != null)
			{
				textBox.ShowText(text);
				textBox.SetPortrait(characterPortraitIndex);
			}
		}
	}
	public static void Disable()
	{
		if(_instanceObject != null)
			_instanceObject.TrySetActive(false);
	}
}
