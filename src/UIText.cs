/*
 * Writes strings or integers into a Text label through a format string, falling back to
 * DefaultFormat, which Awake sets to "{0}" so the text appears unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using Logger = ObmeLor.Common.Logger;

/// <summary>
/// Handles the display of text for UI.
/// </summary>
public class UIText : UIElement
{
	[SerializeField]
	private Text _textLabel;

    protected override void Awake()
    {
        base.Awake();

        DefaultFormat = "{0}";
    }

    public string DefaultFormat { get; set; }

    public void SetColor(Color color)
    {
        _textLabel.color = color;
    }

	public void SetText(int number, string format)
	{
		SetText(number.ToString(), format);
	}
    
	public void SetText(int number)
	{
        SetText(number, DefaultFormat);
    }

    /// <summary>
    /// Sets the text.
    /// </summary>
    /// <param name="text">Text.</param>
    public void SetText(string text, string format)
    {
        // The text fills placeholder {0}; for example format "x{0}" and number 5 give "x5".
        _textLabel.text = string.Format(format, text);
    }

    public void SetText(string text)
    {
        SetText(text, DefaultFormat);
    }
}
