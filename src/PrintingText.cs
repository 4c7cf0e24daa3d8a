/*
 * Types text out into a label one character per frame. SetText stores the full string and clears
 * the label. While printing is on, Update shows a prefix that grows by one character each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class PrintingText : MonoBehaviour
{
	private int _index;
	private bool _printing;
	private string _currentText = string.Empty;

	[SerializeField]
	private Text _textLabel;
	
	public void SetText( string text, bool startPrinting = true )
	{
		_index = 0;

		_currentText = text;
		_textLabel.text = string.Empty;
		if( startPrinting )
		{
			StartPrinting();
		}
	}
	public void StartPrinting()
	{
		_printing = _textLabel != null && _currentText.Length > 0;
	}
	public void StopPrinting()
	{
		_printing = false;
	}

	void Update () 
	{
		if( _printing )
		{
			if( _textLabel.text.Length < _currentText.Length )
			{
				// The label lags the index by one frame. On the first frame Substring(0, 0) gives
				// empty text, and the next frame shows one character.
				_textLabel.text = _currentText.Substring( 0, _index );
			}

			if( _index < _currentText.Length )
			{
				_index++;
			}
		}
	}
}
