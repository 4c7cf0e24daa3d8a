/*
 * Builds a popup that lists awards, with a title, a subtitle and an accept label.
 * CreateAwardsPopup loads the prefab once into a static cache, instantiates it, sets the texts and
 * the close callback, then adds one award per dictionary entry by looking up each key as a
 * profile. Each added award fills the next icon slot, activates it and spaces the filled slots
 * horizontally again. Start spaces them once more. The close callback runs when the popup object
 * is destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GenericAwardsPopup : MonoBehaviour
{

	#region Const 

	const string DEFAULT_TITLE_TEXT = "";
	const string DEFAULT_SUBTITLE_TEXT = "";
	const string DEFAULT_ACCEPT_TEXT = "GIMMIE GIMMIE GIMMIE!";

	const string PREFAB_LOCATION = "GUI/GenericAwardsPopup";

	#endregion

	#region Fields 

	[SerializeField]
	Text _titleLabel;

	[SerializeField]
	Text _subtitleLabel;

	[SerializeField]
	GenericAwardIcon[] _icons;

	[SerializeField]
	Text _acceptLabel;

	Action _menuClosedCallback;
	int _currentIndex;

	/// <summary>
	/// Shared by all instances; it is loaded from resources on the first CreateAwardsPopup call and
	/// reused after that.
	/// </summary>
	static GameObject _prefab = null;

	#endregion

	#region Methods

	void Awake()
	{
		_currentIndex = 0;
	}
	void Start()
	{
		RecenterIcons();
	}

	/// <summary>
	/// Destroying the popup, by whatever path, is what fires the closed callback.
	/// </summary>
	void OnDestroy()
	{
		if(_menuClosedCallback != null)
		{
			_menuClosedCallback();
		}
	}

	public void SetTitle( string title )
	{
		_titleLabel.text = title ?? string.Empty;
	}

	public void SetSubtitle( string subtitle )
	{
		_subtitleLabel.text = subtitle ?? string.Empty;
	}

	public void SetAcceptButtonMessage( string message )
	{
		// A null message falls back to the default text, while a null title or subtitle becomes
		// empty.
		_acceptLabel.text = message ?? DEFAULT_ACCEPT_TEXT;
	}

	public void SetClosedMenuCallback( Action callback )
	{
		_menuClosedCallback = callback;
	}

	public void AddAward( string name, string iconName, int quantity )
	{
		// Slots fill in order. Once every slot is used, or the next slot is null, further awards
		// are dropped and the index does not advance.
		if( _currentIndex < _icons.Length && _icons[_currentIndex] != null )
		{
			_icons[_currentIndex].SetInfo( name, iconName, quantity );
			_icons[_currentIndex].TrySetGameObjectActive( true );
			_currentIndex++;
			RecenterIcons();
		}
	}

	/// <summary>
	/// Resolves the label to a profile for its display name and for an icon path under GUI/Icons/.
	/// A label with no profile adds nothing.
	/// </summary>
	public void AddAward( string label, int quantity )
	{
		BaseProfile profile = ProfileManager.Instance.GetUnknownProfile( label );
		if( profile != null )
		{
			AddAward( profile.Name, "GUI/Icons/" + profile.IconName, quantity );
		}
	}

	/// <summary>
	/// Places the first N slots at fixed local x positions for N from one to five. Zero or more
	/// than five filled slots leave the positions as they are. For example, two awards sit at 450
	/// and 1150, symmetric about 800.
	/// </summary>
	private void RecenterIcons()
	{
		switch( _currentIndex )
		{
		case 1:
			SetX( _icons[0].gameObject, 800 );
			break;
		case 2:
			SetX( _icons[0].gameObject, 450 );
			SetX( _icons[1].gameObject, 1150 );
			break;
		case 3:
			SetX( _icons[0].gameObject, 250 );
			SetX( _icons[1].gameObject, 800 );
			SetX( _icons[2].gameObject, 1350 );
			break;
		case 4:
			SetX( _icons[0].gameObject, 100 );
			SetX( _icons[1].gameObject, 566 );
			SetX( _icons[2].gameObject, 1033 );
			SetX( _icons[3].gameObject, 1500 );
			break;
		case 5:
			SetX( _icons[0].gameObject, 0 );
			SetX( _icons[1].gameObject, 400 );
			SetX( _icons[2].gameObject, 800 );
			SetX( _icons[3].gameObject, 1200 );
			SetX( _icons[4].gameObject, 1600 );
			break;
		}
	}

	/// <summary>
	/// Changes only the local x and keeps y and z.
	/// </summary>
	private void SetX( GameObject go, float x )
	{
		if( go != null )
		{
			Vector3 newPos = go.transform.localPosition;
			newPos.x = x;
			go.transform.localPosition = newPos;
		}
	}

	public static GenericAwardsPopup CreateAwardsPopup(string title,
	                                                   string subtitle,
	                                                   Dictionary<string, int> _rewardedItems = null,
	                                                   string acceptButtonMessage = null,
	                                                   Action menuClosedCallback = null )
	{
		if( _prefab == null )
		{
			_prefab = Resources.Load<GameObject>( PREFAB_LOCATION );
		}

		GameObject menuInstance = Instantiate(_prefab) as GameObject;
		GenericAwardsPopup popup = menuInstance.GetComponent<GenericAwardsPopup>();

		popup.SetTitle(title);
		popup.SetSubtitle(subtitle);
		popup.SetAcceptButtonMessage(acceptButtonMessage);
		popup.SetClosedMenuCallback(menuClosedCallback);

		// Awards are added in the order in which the dictionary enumerates them.
		if( _rewardedItems != null && _rewardedItems.Count > 0)
		{
			foreach( KeyValuePair<string,int> pair in _rewardedItems )
			{
				popup.AddAward( pair.Key, pair.Value );
			}
		}

		return popup;
	}

	#endregion
}
