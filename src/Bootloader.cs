using UnityEngine;
using System.Collections;

/// <summary>
/// Class for bootstrapping all the networking and producation code we need to see debug info.
/// </summary>
public class Bootloader : MonoBehaviour
{
	#region Constant Fields
	/// <summary>
	/// The max value the game will run at. We use 30 since thats what we aim 
	/// to produce in the final build on our ios and android platforms.
	/// </summary>
    private const int TARGET_FRAME_RATE = 30;
	/// <summary>
	/// How long before we say no connection was established.
	/// </summary>
	private const float TIME_OUT = 15.0f;
	/// <summary>
	/// The current label for the error popup to display
	/// </summary>
	private const string RETRY_LABEL = "Retry";
	/// <summary>
	/// The error shown when no internet connection is available.
	/// </summary>
	private const string NO_CONNECTION_ERROR = "Error: No internet connection detected.";
	/// <summary>
	/// The error shown when the connection to the network failed.
	/// </summary>
	private const string NETWORK_CONNECTION_ERROR = "Error: Unable to connect to Quillon Network";
	/// <summary>
	/// The text shown while waiting to retry the connection.
	/// </summary>
	private const string LOADING_TEXT = "Communicating with the server...";
	#endregion Constant Fields
	
	#region Unity Interface
	
    /// <summary>
    /// Serialized fields
    /// </summary>
    [SerializeField]
    private bool _playInPrivateRoom;
	
	/// <summary>
	/// Private Fields
	/// </summary>
	private bool _profilesLoaded  ; // used to determine if all the profiles are loaded yet.
	private bool _assessmentComplete ; 
	
	/// <summary>
	/// We set the framerate here and keep the screen from sleeping.
	/// Finally we try to start the game.
	/// </summary>
    void Awake()
    {
        // Must be set before any matchmaking begins.
        MatchMakingManager.CreatePrivateRoom = _playInPrivateRoom;

        Application.targetFrameRate = TARGET_FRAME_RATE;
        // Keeps the device screen awake for the whole session.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        PlayFab.PlayFabSettings.TitleId = "YOUR_PLAYFAB_TITLE_ID";
        SceneLoader.Init();
		
		// The "DevKey" flag clears stored login keys once and then removes itself.
		if (PlayerPrefs.HasKey("DevKey"))
		{
			ClearLoginKeys();
			PlayerPrefs.DeleteKey("DevKey");
		}
		
        TryStartGame();
    }
	
    private void ClearLoginKeys()
    {
        PlayerPrefs.DeleteKey("ObmeLorUserId");
        PlayerPrefs.DeleteKey("ObmeLorServerCat");
        PlayerPrefs.DeleteKey("ObmeLorUserCat");
        PlayerPrefs.DeleteKey("ObmeLorUserName");
    }
	private void TryStartGame()
	{
        // Only the device's reachability is checked; a reachable network does not prove the server
        // answers.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            UIConfirmMenu.CreateErrorPopup(NO_CONNECTION_ERROR, InitializeNetworkAfterWait, RETRY_LABEL);
            return;
        }
        StartGameNormally();
	}
	
	/// <summary>
	/// Starts the wait before we try to start the game again.
	/// </summary>
	private void InitializeNetworkAfterWait()
	{
		StartCoroutine(InitializeNetworkAfterWaitCoroutine());
	}
	
	/// <summary>
	/// We show a screen that says that we are in the process of connecting to the network.
	/// After a short wait we remove the screen and try to start the game again.
	/// </summary>
	/// <returns> The network after wait coroutine.</returns>
	private IEnumerator InitializeNetworkAfterWaitCoroutine()
	{
		// Shows the indicator for 2 seconds, then retries; each failure shows a popup and the
		// retry loops until a network is found.
		NetworkProgressIndicator.ShowIndicator(this, LOADING_TEXT, false, TIME_OUT);
		
		yield return new WaitForSeconds(2.0f);
		
		NetworkProgressIndicator.DismissIndicator(this);
		
		TryStartGame();
	}



    /// <summary>
    /// A delegate set in network manager. We will be called back to if
    /// a response is returned from the server.
    /// </summary>
    private void HasConnection(string timeStamp)
    {

    }


    /// <summary>
    /// A delegate set in the network manager. We will be called back to if
    /// An error was returned by the server.
    /// We throw up a no connection popup
    /// </summary>
    private void FailureConnection(string errorMessage)
    {
		NetworkProgressIndicator.DismissIndicator(this);
                        UIConfirmMenu.CreateInfoPopup(NETWORK_CONNECTION_ERROR, InitializeNetworkAfterWait, RETRY_LABEL);

    }
    #endregion Network Interface

    #region Patching Interface
	private void CheckPatchesAndStartArena()
	{
		// Runs only after both the profile load and the patch assessment have finished, whichever
		// ends last.
		if (_profilesLoaded && _assessmentComplete)
		{
			PhotonConnectionManager.Instance.SetPlayerLoadout();

			NetworkProgressIndicator.DismissIndicator(this);

		    // We need the assessment to be complete and the profiles loaded before we do ANYTHING with the patching
			// There is a bug when the patch manager is still running its assessment that will cause it to say a patch is already running even though its still in the assessment phase.
			if (PatchingManager.Instance.Patcher.NeedDownload )
			{
				StartPatchingArena();
			}
		}
	}
    private void ProfilesLoaded()
	{
        // Unsubscribing first means a second event cannot run this handler again.
        ProfileManager.Instance.LoadProfilesCompleted -= ProfilesLoaded;
		_profilesLoaded = true;
		CheckPatchesAndStartArena();
	}
	
	
    private void PatchAssessmentComplete()
	{
        PatchingManager.Instance.AssessmentComplete-= PatchAssessmentComplete;
		_assessmentComplete = true;
		CheckPatchesAndStartArena();
	}
	

    private void PatchesLoaded()
    {
        PatchingManager.Instance.PatchesLoaded -= PatchesLoaded;
		NetworkProgressIndicator.DismissIndicator(this);

	    // Make sure the assessment callback is removed as well
        PatchingManager.Instance.AssessmentComplete -= PatchAssessmentComplete;
		
		// Once patches are loaded the normal login flow continues.
		StartGameNormally();
    }

	private void StartPatchingArena()
	{
        PatchingManager.Instance.PatchesLoaded+=PatchesLoaded;
        if (PhotonNetwork.connected)
        {
            // The offline switch waits until the disconnect event fires, so offline mode never
            // starts while still connected.
            PhotonConnectionManager.Instance.OnDisconnectedFromPhotonEvent += SetOfflineModeAndLoadInitialArena;
            PhotonConnectionManager.Instance.DisconnectFromPhoton();
        }
		else
		{
			SetOfflineModeAndLoadInitialArena();
		}
	}

	private void SetOfflineModeAndLoadInitialArena()
	{
		PhotonConnectionManager.Instance.SetOfflineMode(true);
		GameMode newMode = BBLGameManager.Instance.CreateGameMode(1, Enums.GameModeType.Horde, false);

        // Unsubscribes so a later disconnect does not reload the arena.
        PhotonConnectionManager.Instance.OnDisconnectedFromPhotonEvent -= SetOfflineModeAndLoadInitialArena;

        // Players who have not finished the tutorial go to the tutorial range first.
        newMode.LoadLevel(BBLGameManager.Instance.CompletedPlayTutorial ? "Sporest_Arena" : "TutorialRange");
	}
	#endregion Patching Interface

	
	#region Network Interface
	/// <summary>
	/// Starts the game normally by loading the login scene.
	/// </summary>
	private void StartGameNormally()
	{
		Application.LoadLevel("Login");
	}
	#endregion Network Interface
}
