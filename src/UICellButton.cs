/*
 * Turns a click on the required Button into two events: Awake adds two listeners, so each click
 * raises the cell's current sibling index and then its cached Transform, each only when something
 * is subscribed. DisplaySprite separately shows a sprite and its tint on the display image.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This is the base cell to be used in all clickable cells.
/// </summary>

[RequireComponent(typeof(Button))]
public class UICellButton : MonoBehaviour
{
	[SerializeField] protected Image _displayImage;

	Transform _transform;

	event System.Action<int> _cellButtonPressedAtSiblingIndex;
	public event System.Action<int> CellButtonPressedAtSiblingIndex
	{
		add
		{
			_cellButtonPressedAtSiblingIndex += value;
		}
		remove
		{
			_cellButtonPressedAtSiblingIndex -= value;
		}
	}

	event System.Action<Transform> _cellSelected;
	public event System.Action<Transform> CellSelected
	{
		add
		{
			_cellSelected += value;
		}
		remove
		{
			_cellSelected -= value;
		}
	}
	protected virtual void Awake()
	{
		_transform = this.transform;
		Button myButton = GetComponent<Button>();
		myButton.onClick.AddListener(RaiseCellButtonPressedAtSiblingIndex);
		myButton.onClick.AddListener(RaiseCellSelected);
	}

	void RaiseCellButtonPressedAtSiblingIndex()
	{
		// The index is read at click time, so moving the cell among its siblings changes the value
		// reported.
		if (_cellButtonPressedAtSiblingIndex != null)
			_cellButtonPressedAtSiblingIndex(transform.GetSiblingIndex());
	}

	void RaiseCellSelected()
	{
		if (_cellSelected != null)
			_cellSelected(_transform);
	}

	public void DisplaySprite(ColoredSprite sprite)
	{
		_displayImage.sprite = sprite.Sprite;
		_displayImage.color = sprite.Color;
	}
}
