using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Logger = ObmeLor.Common.Logger;

/// <summary>
/// Handles the display of an icon for UI.
/// </summary>
public class UIIcon : UIElement
{
	[SerializeField]
	private Image _iconImage;
	[SerializeField]
	private List<Sprite> _iconList = null;

	private Dictionary<string, Sprite> _iconDictionary;

	/// <summary>
	/// Gets the current icon image.
	/// </summary>
	/// <value>The current icon image.</value>
	public Image CurrentIconImage { get { return _iconImage; } }

	protected override void Awake()
	{
		base.Awake();

		_iconDictionary = new Dictionary<string, Sprite>();
		// Sprite names in _iconList must be unique, because Dictionary.Add throws on a duplicate
		// key.
		foreach(Sprite sprite in _iconList)
		{
			_iconDictionary.Add(sprite.name, sprite);
		}
	}

	/// <summary>
	/// Creates a page icon based on the path given.
	/// </summary>
	/// <param name="iconPath">Icon path.</param>
  public void CreateIcon(string iconPath, float iconScaleMultiplier = 1f)
	{
		// An empty path or a failed load logs an error and leaves the current icon as it is.
		if (!string.IsNullOrEmpty(iconPath))
		{
			Sprite sprite = ObmeLorResources.Instance.Load<Sprite>(iconPath);

			if (sprite != null)
			{
				// CreateIcon can run before Awake, so the cache may need creating here.
				if(_iconDictionary == null) _iconDictionary = new Dictionary<string,Sprite>();
                // A cached sprite with the same name wins over the one just loaded.
                if (_iconDictionary.ContainsKey(sprite.name))
                {
                    _iconImage.sprite = _iconDictionary[sprite.name];
                }
                else
                {

                    _iconDictionary.Add(sprite.name, sprite);
                    _iconImage.sprite = sprite;
                }
                _iconImage.gameObject.TrySetActive(true);
			}
			else
			{
				Logger.Error("Attempted to spawn a null icon! File path accessed: " + iconPath);
			}
		}
		else
		{
			Debug.LogError("Null or empty icon path");
		}
	}

	/// <summary>
	/// Removes the icon.
	/// </summary>
	public void RemoveIcon()
	{
		_iconImage.gameObject.TrySetActive(false, false);
	}
	
	public void ToggleIcon(bool visible)
	{
		_iconImage.gameObject.TrySetActive(visible);
	}
}
