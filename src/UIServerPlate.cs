/*
 * Shows one room's name, mode abbreviation, map name, player count and lock state. It raises
 * ServerSelected with that room when its toggle is switched on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A UI widget displaying information about a server
/// </summary>
public class UIServerPlate : MonoBehaviour
{
	/// <summary>
	/// Populate applies this with IgnoreCase; for example "Fun Room
	/// 0A1B2C3D-0000-1111-2222-33334444AAAA" becomes "Fun Room " with the trailing space kept.
	/// </summary>
	private const string GUID_REGEX_PATTERN = @"[A-F0-9]{8}(?:-[A-F0-9]{4}){3}-[A-F0-9]{12}";

	private readonly Dictionary<string, string> GAMEMODE_TO_ABBREVIATION = new Dictionary<string, string>()
	{
		{ Enums.GameModeType.DeathMatch.ToString(), "TDM" },
	};

	#region Events

	private event Action<RoomInfo> _serverSelected;
	public event Action<RoomInfo> ServerSelected
	{
		add    { _serverSelected += value; }
		remove { _serverSelected -= value; }
	}

	#endregion

	#region Internal Vars
	[SerializeField]
	private Text _serverName;
	[SerializeField]
	private Text _mode;
	[SerializeField]
	private Text _map;
	[SerializeField]
	private Text _playerCount;
	[SerializeField]
	private Toggle _toggleButton;
	[SerializeField]
	private GameObject _lockIcon;
	#endregion

	private RoomInfo _room;

	#region Public Methods

	/// <summary>
	/// Register our toggle's delegate
	/// </summary>
	private void Awake()
	{
		_toggleButton.onValueChanged.AddListener(ToggleValueChanged);
	}

	private void ToggleValueChanged(bool value)
	{
		// Only turning the toggle on selects, and only after Populate has stored a room.
		if(value && _serverSelected != null && _room != null)
			_serverSelected(_room);
	}

	/// <summary>
	/// Called when we create a UI elements and want to populate it
	/// with server information
	/// </summary>
	public void Populate(RoomInfo room)
	{
		_room = room;

		var roomName = System.Text.RegularExpressions.Regex.Replace(room.name, GUID_REGEX_PATTERN, string.Empty, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
		_serverName.text     = roomName;
		// Both lookups use the dictionary indexer, so the room's GameMode and Level properties
		// must be strings with entries in these tables.
		_mode.text           = GAMEMODE_TO_ABBREVIATION[(string)room.customProperties["GameMode"]];
		_map.text            = Constants.SceneNames.LevelNames.LevelDictionary[(string)room.customProperties["Level"]];
		_playerCount.text    = room.playerCount + "/" + room.maxPlayers;

		// The lock shows whenever PrivateMatch holds a non-empty string; an absent or empty value
		// hides it.
		string privateMatch = room.customProperties.ContainsKey("PrivateMatch") ? (string)room.customProperties["PrivateMatch"] : string.Empty;
		_lockIcon.TrySetActive(!string.IsNullOrEmpty(privateMatch));
	}
	#endregion
}
