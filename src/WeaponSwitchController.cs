/*
 * Cycles through weapon icons. SetupIcons replaces the icons with new instances loaded by name,
 * gives each an Animation holding the serialized intro and outro clips, and puts the current icon
 * at the origin while the others sit 1000 units to the right. SwitchLeft plays the current icon's
 * outro forward, advances the index with wraparound, and plays the new icon's intro forward.
 * SwitchRight mirrors this by playing the clips in reverse. Start must run before SetupIcons or
 * any switch, because it creates the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeaponSwitchController : UIElement 
{
	private List<Animation> _iconAnimators;
	private int _currentIconIndex;
	
	[SerializeField] private AnimationClip _iconIntro;
	[SerializeField] private AnimationClip _iconOutro;
	[SerializeField] private UIButton _leftButton;
	[SerializeField] private UIButton _rightButton;
	#region Accessors
	public UIButton LeftButton
	{
		get{ return _leftButton; }
		protected set{ _leftButton = value; }
	}
	public UIButton RightButton
	{
		get{ return _rightButton; }
		protected set{ _rightButton = value; }
	}
	#endregion

	protected override void Start()
	{
		base.Start();
		_currentIconIndex = 0;
		_iconAnimators = new List<Animation>();
	}
	public  void SwitchLeft()
	{
		PlayCurrentIconForward(_iconOutro.name);

		_currentIconIndex++;
		// Wraps past the last icon back to the first; with three icons, index 2 goes to 0.
		if(_currentIconIndex >= _iconAnimators.Count)
		{
			_currentIconIndex = 0;
		}
		
		PlayCurrentIconForward(_iconIntro.name);
	}

	public void SwitchRight()
	{
		// Playing the intro backwards undoes the current icon's entrance. Playing the outro
		// backwards then brings the previous icon in, mirroring SwitchLeft.
		PlayCurrentIconBackward(_iconIntro.name);
		
		_currentIconIndex--;
		// Wraps below zero to the last icon; with three icons, index 0 goes to 2.
		if(_currentIconIndex < 0)
		{
			_currentIconIndex = _iconAnimators.Count - 1;
		}
		
		PlayCurrentIconBackward(_iconOutro.name);
	}
	private void PlayCurrentIconForward( string animationName )
	{
		_iconAnimators[_currentIconIndex][animationName].speed = 1;
		_iconAnimators[_currentIconIndex][animationName].time = 0;
		
		_iconAnimators[_currentIconIndex].Play( animationName );
	}

	private void PlayCurrentIconBackward( string animationName )
	{
		_iconAnimators[_currentIconIndex][animationName].speed = -1;
		// Starting at the clip's length with speed -1 runs the clip from its end back to its
		// start.
		_iconAnimators[_currentIconIndex][animationName].time = _iconAnimators[_currentIconIndex][animationName].length;
		
		_iconAnimators[_currentIconIndex].Play( animationName );
	}

	private GameObject CreateIcon( string iconName )
	{
		GameObject iconPrefab = ObmeLorResources.Instance.Load("GUI/Icons/Weapons/" + iconName + "Prefab") as GameObject;
		
		GameObject instance = null;
		Vector3 scale = Vector3.one;
		if( iconPrefab != null )
		{
			instance = (GameObject)Instantiate( iconPrefab );
			if(instance == null)
			{
				instance = new GameObject("IconNotFound");
			}
			// The spawned icon takes the prefab's world scale as its local scale under this
			// controller.
			scale = iconPrefab.transform.lossyScale;
		}
		else
		{
			instance = new GameObject("IconNotFound");
		}
		
		instance.transform.parent = transform;
		// Icons are placed off to the side; only the current one is moved to the origin during
		// setup.
		instance.transform.localPosition = Vector3.right * 1000;
		instance.transform.localScale = scale;
		return instance;
	}

	public void SetupIcons( List<string> icons )
	{
		foreach( Animation anim in _iconAnimators )
		{
			Destroy(anim.gameObject);
		}

		_iconAnimators.Clear();
		foreach( string icon in icons )
		{
			GameObject iconInst = CreateIcon( icon );
			if(iconInst != null)
			{
				Animation animator = iconInst.AddComponent<Animation>();
				if(animator != null)
				{
					_iconAnimators.Add ( animator );
					animator.AddClip( _iconIntro, _iconIntro.name );
					animator.AddClip( _iconOutro, _iconOutro.name );
				}
			}
		}

		// Keeps the previous index if it still fits the new list; otherwise restarts at the first
		// icon.
		if( _currentIconIndex >= _iconAnimators.Count )
		{
			_currentIconIndex = 0;
		}

		if( _iconAnimators.Count > _currentIconIndex )
		{
			_iconAnimators[_currentIconIndex].transform.localPosition = Vector3.zero;
		}
	}
}
