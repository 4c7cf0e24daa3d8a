/*
 * Shows the next sprite from a serialized list on a UI Image on each call, wrapping back to the
 * first after the last.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeImageSprite : MonoBehaviour
{
	[SerializeField] Image _targetImage = null;
	[SerializeField] Sprite[] _spritesToCycleThrough = null;
	[SerializeField] int _indexOfStartingImage = 0;

	public void CycleThroughSprites()
	{
		// With three sprites, index 2 becomes 3 % 3 = 0, so the first sprite shows next.
		_indexOfStartingImage = (_indexOfStartingImage += 1) % _spritesToCycleThrough.Length;
		_targetImage.sprite = _spritesToCycleThrough[_indexOfStartingImage];
	}
}
