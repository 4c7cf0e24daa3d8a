/*
 * Swaps sprites on a set of images while highlighted: Start records each image's current sprite,
 * Highlight sets each entry's paired Sprite, and Unhighlight puts back the sprite recorded at the
 * same index.
 */
using UnityEngine;

public class ImageChangeHighlightAction : HighlightAction
{
	[SerializeField] ImageSpritePair[] _toggleTheseImagesSprites;
	Sprite[] _originalSprites;

	void Start()
	{
		_originalSprites = new Sprite[_toggleTheseImagesSprites.Length];
		for (int i = 0; i < _toggleTheseImagesSprites.Length; i++)
		{
			_originalSprites[i] = _toggleTheseImagesSprites[i].Image.sprite;
		}
	}

	public override void Highlight()
	{
		for (int i = 0; i < _toggleTheseImagesSprites.Length; i++)
		{
			_toggleTheseImagesSprites[i].Image.sprite = _toggleTheseImagesSprites[i].Sprite;
		}
	}

	public override void Unhighlight()
	{
		for (int i = 0; i < _toggleTheseImagesSprites.Length; i++)
		{
			_toggleTheseImagesSprites[i].Image.sprite = _originalSprites[i];
		}
	}
}
