/*
 * Holds room settings in a Photon Hashtable that GetRoomProperties hands out, and room-list filter
 * settings in a second Hashtable, behind a lazily created shared instance. Each typed property
 * reads its own key and falls back to a default when the key is absent. A fresh table therefore
 * yields Rank 1000, two teams, DeathMatch and a point limit of 5. Filter choices persist in
 * PlayerPrefs under FilterSettings as one delimited string: SaveFilterSetting writes it, the
 * constructor parses it back, and both reset methods delete it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using ObmeLor.Common.JsonParser;

public class GameSettingsManager
{
    /// <summary>
    /// Separates the three sections of the saved filter string; FILTER_ITEM_DELIMITER separates
    /// entries inside a section.
    /// </summary>
    private const char FILTER_OBJECT_DELIMEIER = '|';
    private const char FILTER_ITEM_DELIMITER = ',';

    /// <summary>
    /// Matches bool.ToString() output for true, which is how the third section is written.
    /// </summary>
    private const string STRING_TRUE = "True";

    /// <summary>
    /// Created on first access to Instance. The public constructor also assigns it, so constructing
    /// another object replaces the shared one.
    /// </summary>
    private static GameSettingsManager _instance = null;

    private ExitGames.Client.Photon.Hashtable _gameSettings;
    private ExitGames.Client.Photon.Hashtable _filterSettings;

    public static GameSettingsManager Instance {
        get {
            if (_instance == null)
                _instance = new GameSettingsManager();
            return _instance;
        }
    }

    #region GameSettings Properties

    public string RoomName
    {
        get
        {
            // A missing key gives null. A value of another type stored under the key through
            // SetGameSetting would make the cast throw.
            if (_gameSettings.ContainsKey("RoomName"))
                return (string) _gameSettings["RoomName"];
            else
                return null;
        }
        set { _gameSettings["RoomName"] = value; }
    }

    /// <summary>
    /// Unboxing needs the stored object to be exactly an int; 1000 is returned when no rank was
    /// set.
    /// </summary>
    public int Rank
    {
        get
        {
            if (_gameSettings.ContainsKey("Rank"))
                return (int)_gameSettings["Rank"];
            else
                return 1000;
        }
        set { _gameSettings["Rank"] = value; }
    }

    public string LevelName
    {
        get
        {
            // Stored under the key Level, the same key name FilterLevel uses in the separate
            // filter table.
            if (_gameSettings.ContainsKey("Level"))
                return (string)_gameSettings["Level"];
            else
                return null;
        }
        set { _gameSettings["Level"] = value; }
    }

    public bool GameStarted
    {
        get
        {
            if (_gameSettings.ContainsKey("Started"))
                return (bool) _gameSettings["Started"];
            else
                return false;
        }
        set
        {
            _gameSettings["Started"] = value;
        }
    }

    public int NumberOfTeams
    {
        get
        {
            if (_gameSettings.ContainsKey("TeamCount"))
                return (int)_gameSettings["TeamCount"];
            else
                return 2;
        }
        set
        {
            _gameSettings["TeamCount"] = value;
        }
    }

    public bool FriendlyFire
    {
        get
        {
            if (_gameSettings.ContainsKey("FF"))
                return (bool) _gameSettings["FF"];
            else 
                return false;
        }
        set
        {
            _gameSettings["FF"] = value;
        }
    }

    public Enums.GameModeType CurrentGameMode
    {
        get
        {
            // The mode is stored as its enum name and parsed back; a name Enum.Parse does not
            // recognise throws ArgumentException.
            if (_gameSettings.ContainsKey("GameMode"))
                return (Enums.GameModeType) Enum.Parse(typeof(Enums.GameModeType), (string)_gameSettings["GameMode"]);
            else 
                return Enums.GameModeType.DeathMatch;
        }
        set
        {
            _gameSettings["GameMode"] = value.ToString();
        }
    }

    public float MatchLength
    {
        get
        {
            // An unset length reads as 0. The stored value must be a boxed float, so an int
            // written through SetGameSetting would fail the cast.
            if (_gameSettings.ContainsKey("MatchLength"))
                return (float)_gameSettings["MatchLength"];
            else 
                return 0f;
        }
        set
        {
            _gameSettings["MatchLength"] = value;
        }
    }

    public bool IsChallenge
    {
        get
        {
            if (_gameSettings.ContainsKey("IsChallenge"))
                return (bool)_gameSettings["IsChallenge"];
            else
                return false;
        }
        set
        {
            _gameSettings["IsChallenge"] = value;
        }
    }

    public int PointLimit
    {
        get
        {
            if (_gameSettings.ContainsKey("MatchEndPoint"))
                return (int) _gameSettings["MatchEndPoint"];
            else
                return 5;
        }
        set
        {
            _gameSettings["MatchEndPoint"] = value;
        }
    }

    public string Password
    {
        get
        {
            // The password lives under the PrivateMatch key; an empty string is returned when none
            // was set.
            if (_gameSettings.ContainsKey("PrivateMatch"))
                return (string) _gameSettings["PrivateMatch"];
            else
                return string.Empty;
        }
        set
        {
            _gameSettings["PrivateMatch"] = value;
        }
    }

    public string[] Invites
    {
        get
        {
            // Null when no invite list was set.
            if (_gameSettings.ContainsKey("Invites"))
                return (string[]) _gameSettings["Invites"];
            else
                return null;
        }
        set
        {
            _gameSettings["Invites"] = value;
        }
    }

    #endregion
    #region GameSettings Filter Properties

    public List<string> FilterLevel
    {
        get
        {
            // Null means no level filter; SetFilterSetting can also write this key with any type.
            if (_filterSettings.ContainsKey("Level"))
                return (List<string>) _filterSettings["Level"];
            else
                return null;
        }
        set
        {
            _filterSettings["Level"] = value;
        }
    }

    public List<Enums.GameModeType> FilterGameMode
    {
        get
        {
            if (_filterSettings.ContainsKey("GameMode"))
                return (List<Enums.GameModeType>) _filterSettings["GameMode"];
            else
                return null;
        }
        set
        {
            _filterSettings["GameMode"] = value;
        }
    }

    /// <summary>
    /// An auto-property held outside _filterSettings, so replacing that table does not clear it;
    /// both reset methods assign false explicitly.
    /// </summary>
    public bool FilterPasswordedRooms
    {
        get;
        set;
    }

    #endregion

    public void SaveFilterSetting()
    {
        // Persists only the filter choices; room settings are not saved.
        PlayerPrefs.SetString("FilterSettings", GetFilterSettingsAsString());
    }

    /// <summary>
    /// Modes are written as ints, then levels, then the bool. Modes [0,2], levels Arena and Dock,
    /// and true give "0,2|Arena,Dock|True"; without a mode filter, "|Arena,Dock|True".
    /// </summary>
    private string GetFilterSettingsAsString()
    {
        string str = string.Empty;

        if ( FilterGameMode != null )
        {
            for ( int i = 0 ; i < FilterGameMode.Count ; i++ )
            {
                // The last item gets no trailing comma.
                if ( i < FilterGameMode.Count - 1 )
                    str += ((int)FilterGameMode[i]).ToString() + FILTER_ITEM_DELIMITER;
                else
                    str += ((int)FilterGameMode[i]).ToString();
            }
        }
        // Section delimiters are written even for empty sections, so an empty filter set saves as
        // "||False".
        str += FILTER_OBJECT_DELIMEIER;
            
        if ( FilterLevel != null )
        {
            for ( int i = 0 ; i < FilterLevel.Count ; i++ )
            {
                if ( i < FilterLevel.Count - 1 )
                    str += FilterLevel[i].ToString() + FILTER_ITEM_DELIMITER;
                else
                    str += FilterLevel[i].ToString();
            }
        }
        str += FILTER_OBJECT_DELIMEIER;

        // bool.ToString gives True or False, which ParseFilterSettings compares against
        // STRING_TRUE.
        str += FilterPasswordedRooms.ToString();

        return str;
    }

    private void ParseFilterSettings ( string filters )
    {
        // Anything other than three sections is ignored and the filters stay unset. This includes
        // the empty default from PlayerPrefs, which splits into one part.
        string[] objects = filters.Split(FILTER_OBJECT_DELIMEIER);

        if ( objects.Length == 3 )
        {
            // An empty section leaves that filter as it is instead of setting an empty list.
            if ( objects[0].Length > 0 )
            {
                string[] items = objects[0].Split(FILTER_ITEM_DELIMITER);
                List<Enums.GameModeType> list = new List<Enums.GameModeType>();

                foreach ( string item in items )
                {
                    // Mode entries are integer enum values; a non-numeric item makes int.Parse
                    // throw FormatException here.
                    list.Add((Enums.GameModeType) int.Parse(item));
                }

                FilterGameMode = list;
            }

            if ( objects[1].Length > 0 )
            {
                string[] items = objects[1].Split(FILTER_ITEM_DELIMITER);
                List<string> list = new List<string>();

                foreach ( string item in items )
                {
                    list.Add (item);
                }

                FilterLevel = list;
            }

            // Only the exact text True enables it; False or anything else disables it.
            if ( objects[2] == STRING_TRUE )
                FilterPasswordedRooms = true;
            else
                FilterPasswordedRooms = false;
        }
    }

    /// <summary>
    /// Writes any key and value without type checks, so the typed getters above cast whatever is
    /// stored.
    /// </summary>
    public void SetGameSetting(string settingProperty, object property)
    {
        _gameSettings[settingProperty] = property;
    }

    public object GetGameSetting(string settingProperty)
    {
        // A missing key is logged at debug level and gives null.
        if (_gameSettings.ContainsKey(settingProperty))
            return _gameSettings[settingProperty];

        Logger.Debug("GameSettingsManager.cs, GetGameSetting(string): _gameSettings does not contain key: " + settingProperty);
        return null;
    }

    public void SetFilterSetting(string filterProperty, object property)
    {
        _filterSettings[filterProperty] = property;
    }

    public object GetFilterSetting(string filterProperty)
    {
        if (_filterSettings.ContainsKey(filterProperty))
            return _filterSettings[filterProperty];

        Logger.Debug("GameSettingsManager.cs, GetFilterSettings(string): _filterSettings does not contain key: " + filterProperty);
        return null;
    }

    public void ResetFilterSettings ()
    {
        // A fresh table drops every filter key, including ones written through SetFilterSetting.
        _filterSettings = new ExitGames.Client.Photon.Hashtable();

        FilterGameMode = null;
        FilterLevel = null;
        FilterPasswordedRooms = false;

        PlayerPrefs.DeleteKey("FilterSettings");
    }

    /// <summary>
    /// Returns the live table, not a copy, so later property changes show through it.
    /// </summary>
    public ExitGames.Client.Photon.Hashtable GetRoomProperties()
    {
        return _gameSettings;
    }

    /// <summary>
    /// Resets all the game settings back to the default
    /// </summary>
    public void ResetGameSettings()
    {
        // Hashtable resolves to Photon's type through the using directive. Besides clearing room
        // settings, this also clears the filter values and their saved copy.
        _gameSettings = new Hashtable();

        FilterGameMode = null;
        FilterLevel = null;
        FilterPasswordedRooms = false;
        PlayerPrefs.DeleteKey("FilterSettings");
    }

    // default constructor
    public GameSettingsManager()
    {
        // Assigning _instance here makes even direct construction become the shared instance.
        _instance = this;
        _gameSettings = new ExitGames.Client.Photon.Hashtable();
        _filterSettings = new ExitGames.Client.Photon.Hashtable();
        // Loads saved filters last, after both tables exist, because parsing writes into
        // _filterSettings.
        ParseFilterSettings(PlayerPrefs.GetString("FilterSettings", string.Empty));
    }
}
