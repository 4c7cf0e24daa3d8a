/*
 * Builds the main menu scene and drives a small menu state machine from its buttons and from
 * matchmaking and Photon room events. Awake resets the game to menu mode, reconnects to Photon,
 * spawns the UI prefabs, and then subscribes to them; spawning must come first because the
 * subscriptions use the components it stores. Current and previous state live in static fields, so
 * they outlive a single scene instance. Every assignment to the state property records the old
 * state and raises LeftMainMenuState and then MainMenuStateChanged; Start re-announces the current
 * state and raises MainMenuLoaded.
 */
using UnityEngine;
using System.Collections;
using System;

public class MainMenuSceneController : MonoBehaviour
{
    #region private variables
    [SerializeField] GameObject _currencyBarPrefab;
    [SerializeField] GameObject _matchmakingInfoPrefab;
    [SerializeField] GameObject _equipButtonPrefab;
    [SerializeField] GameObject _backButtonPrefab;
    [SerializeField] GameObject _displayNameBarPrefab;
    [SerializeField] GameObject _chatBarPrefab;
    [SerializeField] GameObject _announcementsPrefab;
    [SerializeField] GameObject _playButtonsPrefab;
    [SerializeField] GameObject _sideBarPrefab;
    [SerializeField] GameObject _topBarPrefab;
    [SerializeField] GameObject _chestButtonPrefab;
    [SerializeField] GameObject _iapMenuPrefab;
    [SerializeField] GameObject _equipMenu;

    /// <summary>
    /// Spawned in array order before any of the fixed prefabs above.
    /// </summary>
    [SerializeField] GameObject[] _spawnThesePrefabs;

    UICurrencyBar _currencyBar;
    UIEquipButton _equipButton;
    UIMainMenuBackButton _backButton;
    UIIAPMenu _iapMenu;    

    /// <summary>
    /// Written only by the state setter and not reset in OnDestroy, so it carries over into the
    /// next main menu load.
    /// </summary>
    static Enums.MainMenuState _previousState;

    /// <summary>
    /// Static, so it survives scene reloads; OnDestroy resets it to Home directly, without raising
    /// events.
    /// </summary>
    static Enums.MainMenuState _currentStateBacker = Enums.MainMenuState.Home;
    /// <summary>
    /// True after a back press, so a second consecutive back press goes Home instead of returning
    /// to the previous state.
    /// </summary>
    bool _changedStateViaBackButton = false;
    #endregion

    #region public methods
    public static event Action<Enums.MainMenuState> MainMenuStateChanged;
    public static event Action<Enums.MainMenuState> LeftMainMenuState;
    public static event Action MainMenuLoaded;
    /// <summary>
    /// The setter has no equality check, so assigning the current value still raises both events;
    /// callers that care compare first.
    /// </summary>
    static Enums.MainMenuState _currentState
    {
        get
        {
            return _currentStateBacker;
        }
        set
        {            
            // The previous state is captured before the backer changes, so RaiseLeftMainMenuState
            // reports the state being left.
            _previousState = _currentStateBacker;
            _currentStateBacker = value;
            RaiseLeftMainMenuState();
            RaiseMainMenuStateChanged(_currentStateBacker);            
        }
    }
    #endregion

    #region private methods
    void Awake()
    {
        Reinitialize();
        MainMenuCharacterDisplayerController.Init();
        SpawnUIElements();
        SubscribeToElementEvents();
        SubscribeToStaticEvents();

        ConsoleGui.CreateConsole();
    }

    /// <summary>
    /// Reinitialize is for if players return back to the main menu. 
    /// It should take care of _everything_ to ensure a clean slate.
    /// </summary>
    void Reinitialize()
    {
        PlayerInfoManager.Instance.ClearKillHistory();
        BBLGameManager.Instance.GameState = ObmeLorEngine.Core.Enums.GameState.Menu;

        if (GameObjectManager.Instance.LocalPlayer != null)
        {
            GameObjectManager.Instance.DestroyGameObject(GameObjectManager.Instance.LocalPlayer);
        }
        PhotonConnectionManager.Instance.SetOfflineMode(false);
        PhotonConnectionManager.Instance.ConnectToPhoton();

    }
    void Start()
    {
        StartCoroutine(DelayedInput());
        BBLGameManager.Instance.DestroyGameMode();
        // Raises the current state without assigning it, so listeners sync up without a
        // LeftMainMenuState event and _previousState stays as it was.
        RaiseMainMenuStateChanged(_currentState);
        RaiseMainMenuLoaded();
    }

    IEnumerator DelayedInput()
    {
        // UI input is switched on one second after Start.
        yield return new WaitForSeconds(1f);
        UIEventSystem.ToogleEventSystem(true);
    }

    void SpawnUIElements()
    {
        for (int i = 0;i < _spawnThesePrefabs.Length; i++)
        {
            UIElementSpawner.CreateElementRenderedOnTop(_spawnThesePrefabs[i], UICanvasType.Main);          
        }

        UIElementSpawner.CreateElementRenderedOnTop(_topBarPrefab, UICanvasType.Main);
        UIElementSpawner.CreateElementRenderedOnTop(_equipMenu, UICanvasType.Main);

        // These three components, plus _iapMenu, are kept because SubscribeToElementEvents
        // attaches handlers to them.
        _currencyBar = UIElementSpawner.CreateElementRenderedOnTop(_currencyBarPrefab, UICanvasType.Main).GetComponent<UICurrencyBar>();
        _backButton = UIElementSpawner.CreateElementRenderedOnTop(_backButtonPrefab, UICanvasType.Main).GetComponent<UIMainMenuBackButton>();
        _equipButton = UIElementSpawner.CreateElementRenderedOnTop(_equipButtonPrefab, UICanvasType.Main).GetComponent<UIEquipButton>();

        UIElementSpawner.CreateElementRenderedOnTop(_displayNameBarPrefab, UICanvasType.Main).GetComponent<UIDisplayName>();
        UIElementSpawner.CreateElementRenderedOnTop(_matchmakingInfoPrefab, UICanvasType.Main).GetComponent<UIMatchmakingInfo>();
		_iapMenu = UIElementSpawner.CreateElementRenderedOnTop(_iapMenuPrefab, UICanvasType.Main).GetComponent<UIIAPMenu>();

		UIElementSpawner.CreateElementRenderedOnTop(_chestButtonPrefab, UICanvasType.Main);
        UIElementSpawner.CreateElementRenderedOnTop(_announcementsPrefab, UICanvasType.Main);
        UIElementSpawner.CreateElementRenderedOnTop(_playButtonsPrefab,UICanvasType.Main);
        UIElementSpawner.CreateElementRenderedOnTop(_chatBarPrefab, UICanvasType.Main);
        UIElementSpawner.CreateElementRenderedOnTop(_sideBarPrefab, UICanvasType.Main);        
    }

    void SubscribeToElementEvents()
    {        
        _currencyBar.IapButtonPressed += HandleCurrencyBarPressed;
        _equipButton.EquipButtonPressed += HandleEquipButtonPressed;
        _backButton.BackButtonPressed += HandleBackButtonPressed;
		_iapMenu.OnOpenIAPMenu += HandleChangeMenuStateButtonPressed;
	}

    void SubscribeToStaticEvents()
    {
        MatchMakingManager.MatchMakingFailed += LeaveMatchmakingState;
        PhotonConnectionManager.Instance.OnJoinedRoomEvent += HandleJoinedRoom;
        PhotonConnectionManager.Instance.OnLeftRoomEvent += LeaveMatchmakingState;
    }
    
    void HandleJoinedRoom(Room room)
    {
        _changedStateViaBackButton = false;
        _currentState = Enums.MainMenuState.Matchmaking;
    }

    void LeaveMatchmakingState()
    {
        if (_currentState != Enums.MainMenuState.Home)
        {
            _currentState = Enums.MainMenuState.Home;
        }
    }

    void HandleCurrencyBarPressed()
    {
        _changedStateViaBackButton = false;
        // Toggles the shop. From Home it goes to IAP, and a second press returns to Home through
        // _previousState.
        switch (_currentState)
        {            
            case (Enums.MainMenuState.IAP):
                _currentState = _previousState;
                break;
            default:
                _currentState = Enums.MainMenuState.IAP;
                break;
        }
    }

    void HandleEquipButtonPressed()
    {
        _changedStateViaBackButton = false;
        switch (_currentState)
        {
            case Enums.MainMenuState.Home:
                _currentState = Enums.MainMenuState.CustomizeChampion;
                break;

            default:
                // Only Home leads to CustomizeChampion; from any other state the press is logged
                // and the state is left unchanged.
                Debug.LogError("Equip button being pressed in " + _currentState + " state, but shouldn't be");
                break;
        }
    }

    /// <summary>
    /// Example: Home, then CustomizeChampion, then IAP. The first back press returns to
    /// CustomizeChampion (the previous state) and sets the flag. The second goes Home instead of
    /// bouncing back to IAP.
    /// </summary>
    void HandleBackButtonPressed()
    {
        if(_changedStateViaBackButton)
        {
            _currentState = Enums.MainMenuState.Home;
        }
        else
        {
            _currentState = _previousState;
        }
        _changedStateViaBackButton = true;
    }

	/// <summary>
	/// Comparing first avoids raising state events when the requested state is already current.
	/// </summary>
	void HandleChangeMenuStateButtonPressed(Enums.MainMenuState state)
	{
		if (_currentState != state) {
			_currentState = state;
		}
	}

    void OnDestroy()
    {
        // Static events are unsubscribed here because their sources outlive this scene object.
        _currentStateBacker = Enums.MainMenuState.Home;
        MatchMakingManager.MatchMakingFailed -= LeaveMatchmakingState;
        PhotonConnectionManager.Instance.OnLeftRoomEvent -= LeaveMatchmakingState;
        PhotonConnectionManager.Instance.OnJoinedRoomEvent -= HandleJoinedRoom;
    }

    static void RaiseMainMenuStateChanged(Enums.MainMenuState newState)
    {
        // The null check skips raising when no listener is attached.
        if(MainMenuStateChanged != null)
        {
            MainMenuStateChanged(newState);
        }
    }

    static void RaiseMainMenuLoaded()
    {
        if(MainMenuLoaded != null)
        {
            MainMenuLoaded();
        }
    }

    static void RaiseLeftMainMenuState()
    {
        if(LeftMainMenuState != null)
        {
            // By this point the setter has already overwritten _previousState with the state being
            // left, so listeners receive that state.
            LeftMainMenuState(_previousState);
        }
    }
    #endregion

}
