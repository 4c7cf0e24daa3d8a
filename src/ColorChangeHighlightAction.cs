/*
 * Recolors a set of images while highlighted: Awake records each image's current color, Highlight
 * applies each entry's configured Color, and Unhighlight restores the color recorded at the same
 * index.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorChangeHighlightAction : HighlightAction
{
	[SerializeField] ColoredImage[] _imagesToColor;
	Color[] _originalColors;

	void Awake()
	{
		_originalColors = new Color[_imagesToColor.Length];
		for (int i = 0; i < _imagesToColor.Length; i++)
		{
			_originalColors[i] = _imagesToColor[i].Image.color;
		}
	}

	public override void Highlight()
	{
		for (int i = 0; i < _imagesToColor.Length; i++)
		{
			_imagesToColor[i].Image.color = _imagesToColor[i].Color;
		}
	}

	public override void Unhighlight()
	{
		for (int i = 0; i < _imagesToColor.Length; i++)
		{
			_imagesToColor[i].Image.color = _originalColors[i];
		}
	}
}
