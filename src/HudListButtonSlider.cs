using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Slider menu button that moves its own element along _direction to reveal a row of sub buttons,
/// and back to its start when closed.
/// </summary>
public class HudListButtonSlider : HudListButtonBase
{
	#region Fields 

	//const int:
	private const int IDLE_STATE = 0;
	private const int FULL_STATE = 1;
	private const int MIDDLE_STATE_OFFSET = 2;

	//SerializeField:
	[SerializeField]
	private Vector3 _direction;
	[SerializeField]
	private float _duration;
	[SerializeField]
	private Transform _subButtonSpawnPoint;

	//regular:
	private Vector3 _originalLocalPosition;
	protected float _fullyExtendedBarPosition;
	protected bool _isAnimating;

	#endregion Fields 

	#region Properties 

	/// <summary>
	/// The total number of elements in the hud
	/// </summary>
	public int ElementCount { get; set; }

	/// <summary>
	/// The method called for any sub buttons
	/// </summary>
	public Action<UIButton> SubButtonPressedAction { get; set; }

	#endregion Properties 

	#region Methods 

	// Protected Methods 

	protected override void Start()
	{
		base.Start();
		_originalLocalPosition = ElementTransform.localPosition;
	}
	/// <summary>
	/// Creates the Sub Buttons
	/// </summary>
	protected override void CreateSubButtonList()
	{
		if(SubButtonDisplayText.Count != ElementCount && IconNames.Count != ElementCount && ButtonActions.Count != ElementCount)
		{
			throw (new IndexOutOfRangeException("Data count does not equal ElementCount"));
		}

		// Every sub button is stacked on the spawn point; the slider's own movement is what
		// reveals them.
		Vector3 spawnPoint = _subButtonSpawnPoint.position;

		//create the inner aspects
		for(int i = 0; i < ElementCount; ++i)
		{
			_subButtons.Add(CreateSubButton(i));
			if(_subButtons[i] != null)
			{
				_subButtons[i].ElementTransform.position = spawnPoint;
				if (SubButtonPressedAction != null)
				{
					_subButtons[i].ButtonPressedEvent += SubButtonPressedAction;
				}
			}
		}
		// Buttons that CreateSubButton returned as null are dropped here, so _subButtons can end
		// up shorter than ElementCount and indices after this no longer match the data index.
		_subButtons.RemoveAll(button => button == null);
		// Runs once, after nulls are removed, so the open distance counts only buttons that exist.
		CalculateSize();
	}
	/// <summary>
	/// Calculates how far the slider should travel
	/// </summary>
	private void CalculateSize()
	{
		// Each button adds the length of its size projected on _direction. With _direction (1,0,0)
		// and three buttons 100 wide, the open position is 300.
		Vector3 pos = Vector3.zero;
		foreach(UIButton button in _subButtons)
		{
			pos.x = button.ElementTransform.rect.width * _direction.x;
			pos.y = button.ElementTransform.rect.height * _direction.y;
			pos.z = 0 * _direction.z;
			_fullyExtendedBarPosition += Vector3.Distance(Vector3.zero,pos);
		}
	}
	/// <summary>
	/// Move the main button to the specified position
	/// </summary>
	/// <param name="position"></param>
	/// <returns></returns>
	protected IEnumerator SlideToPosition(float position)
	{
		_isAnimating = true;
		SetSubButtonsActive(false);
		
		Vector3 endVector = _originalLocalPosition + _direction * position;
		Vector3 startVector = ElementTransform.localPosition;
		float currentTime = 0;
		// A _duration of zero or less skips the loop and jumps straight to the end position.
		while(currentTime < _duration)
		{
			ElementTransform.localPosition = Vector3.Lerp(startVector,endVector,currentTime/_duration);
			yield return null;
			currentTime += Time.deltaTime;
		}
		// The loop stops short of t = 1, so the final position is set outright.
		ElementTransform.localPosition = endVector;
		SetSubButtonsActive(true);
		_isAnimating = false;
	}
	/// <summary>
	/// Multiplies the components of two Vector3s
	/// </summary>
	/// <param name="a">One Vector3</param>
	/// <param name="b">The other Vector3</param>
	/// <returns>The results of a * b</returns>
	 Vector3 VectorComponentMultiplication(Vector3 a, Vector3 b)
	{
		a.x *= b.x;
		a.y *= b.y;
		a.z *= b.z;
		return a;
	}

	// Public Methods 

	public override void RaiseButtonPressed()
	{
		// Coroutines are started by name so StopCoroutine("SlideToPosition") can cancel a slide
		// still running before the new one starts.
		if(!_isOpen){
			_isOpen = true;
			StopCoroutine("SlideToPosition");
			StartCoroutine("SlideToPosition", _fullyExtendedBarPosition);
		}else{
			_isOpen = false;
			StopCoroutine("SlideToPosition");
			StartCoroutine("SlideToPosition", 0);
		}

		base.RaiseButtonPressed();
	}
	/// <summary>
	/// Sets the sub button identifier to first.
	/// </summary>
	/// <param name="buttonId">
	/// The button identifier to be set first
	/// </param>
	public void SetSubButtonIdToFirst(int buttonId)
	{
		UIButton subButton = _subButtons.Find(obj => obj.ButtonId == buttonId);
		if(subButton != null){
			_subButtons.Remove(subButton);
			_subButtons.Insert(0,subButton);
			_subButtons.RemoveAll(obj => obj == null);
		}
		
		Vector3 spawnPoint = _subButtonSpawnPoint.position;
		
		//relocate the subbuttons
		foreach(UIButton button in _subButtons)
		{
			button.ElementTransform.position = spawnPoint;
		}
	}
	/// <summary>
	/// Animate the slider to the specified position
	/// </summary>
	/// <param name="elementIndex">The index position of the element to animate to</param>
	public void SlideToElementPosition(int elementIndex)
	{
		// An index past the end is clamped to the last existing button. Zero or less marks the
		// slider closed.
		if(elementIndex >= ElementCount)
		{
			Logger.Error("elementIndex greater than ElementCount");
			elementIndex = _subButtons.Count - 1;
		}
		if(elementIndex <= 0)
		{
			elementIndex = 0;
			_isOpen = false;
		}

		float position = 0;
		Vector3 pos = Vector3.zero;
		// Each button before elementIndex adds the length of its size projected on _direction,
		// as in CalculateSize.
		for(int i = 0;i < elementIndex;++i)
		{
			if(_subButtons[i] == null){
				continue;
			}
			pos.x = _subButtons[i].ElementTransform.rect.width * _direction.x;
			pos.y = _subButtons[i].ElementTransform.rect.height * _direction.y;
			pos.z = 0 * _direction.z;
			position += Vector3.Distance(pos,Vector3.zero);
		}

		StopCoroutine("SlideToPosition");
		StartCoroutine("SlideToPosition", position);
	}
	/// <summary>
	/// Toggles whether the sub buttons are colliding
	/// </summary>
	/// <param name="active"></param>
	protected void SetSubButtonsActive(bool active)
	{
		foreach(UIButton subButton in _subButtons)
		{
			subButton.enabled = active;
		}
	}

	#endregion Methods
}
