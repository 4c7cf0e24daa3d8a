using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PatchingManager : MonoBehaviour
{
    private const string GAME_FOLDER = @"battlebearsroyale2/"; // The game folder
    private const string TEST_FILE_NAME = @"test.jpg"; // The name of the file on the server we use for ping tests
    private const float TIMEOUT_TIME = 5.0f; // The amount of time until we stop checking pings to the patch hosts
    private const string PATCHING_PREFAB_FILEPATH = @"GUI/PatchingHUD"; // The prefab filepath for patching
    private const string PATCHING_MANAGER_NAME = @"PatchingManager"; // The name of the patching manager object
    
    // These are the patch hosts in order of "Best CDN to the furtherest CDN"
    // West/East USA
    // West Europe
    // East Asia
    private static readonly string[] PATCH_HOST_URLS = new string[]
    {
        "http://patchhost.example/",
        "http://patchhost-europe.example/",
        "http://patchhost-asia.example/"
    };
    private const float TIME_UNTIL_PATCH_REFRESH = 120.0f; // Seconds until patching refresh (if no error)
    private const float TIME_UNTIL_PATCH_REFRESH_WITH_ERROR = 30.0f; // Seconds until patching refresh (with error, like no internet)
    private const int DOWNLOAD_ERRORS_UNTIL_IDLE = 3; // The number of consecutive download errors before going idle
    
    private const float ONE_HUNDRED_PERCENT = 1.0f; // The max percentage value of 100%
    /// <summary>
    /// Progress is tracked as download plus load, each running 0 to 1, so the full range is 0 to 2.
    /// </summary>
    private const float OVERALL_PATCH_PROGRESS_PERCENT = 2.0f; // Since we deal with different download and load proportions of 100% percentages we added this hack
    
    private static bool _clearedCache = false; // Cleared cache this session
    
    /// <summary>
    /// Private static instance of the class to allow for static access.
    /// </summary>
    private static PatchingManager _instance;
    
    private Enums.PatchingState _currentState; // Current patching state
    private ObmeLorPatcher _patcher; // The actual patcher that takes care of our patches
    private float _lastPatchTime; // The time since we last updated our patches
    private Dictionary<string, int> _downloadErrors; // Number of consecutive download errors stored for each patch
    private List<string> _validAssetNames; // The list of assets received
    private bool _hasReceivedPatchData; // Whether any patch data has been received
    private List<PatchEntity> _patchEntities; // The patch entities to sync
    
    /// <summary>
    /// Delegate, asset bundle validated.
    /// </summary>
    public event Action<string> AssetBundleValidated
    {
        add { this._patcher.AssetBundleValidated += value; }
        remove { this._patcher.AssetBundleValidated -= value; }
    }
    
    /// <summary>
    /// Delegate, patches loaded.
    /// </summary>
    public event Action PatchesLoaded
    {
        add { this._patcher.PatchesLoaded += value; }
        remove { this._patcher.PatchesLoaded -= value; }
    }
    
    public event Action AssessmentComplete
    {
        add { this._patcher.AssessmentComplete += value; }
        remove { this._patcher.AssessmentComplete -= value; }
    }
    
    
    /// <summary>
    /// Gets the instance of the PatchingManager, if it does not exist, then a new one is
    /// created.
    /// </summary>
    /// <value>The instance.</value>
    public static PatchingManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject(PATCHING_MANAGER_NAME);
                _instance = go.AddComponent<PatchingManager>();
            }
            return _instance;
        }
    }
    
    
    // Public patcher accessor
    public ObmeLorPatcher Patcher
    {
        get { return this._patcher; }
    }
    
    /// <summary>
    /// Gets or sets the patching host index. The index stored
    /// on disk as referenced to our static array PATCH_HOST_URLS.
    /// </summary>
    /// <value>The patching host index.</value>
    public int PatchingHostIndex
    {
        // -1 means no host has been chosen yet; the value persists across sessions in PlayerPrefs,
        // so timing runs only until one host is stored.
        get { return PlayerPrefs.GetInt("PatchingUrlIndex", -1); }
        set { PlayerPrefs.SetInt("PatchingUrlIndex", value); }
    }
    
    /// <summary>
    /// Gets the time the patch started.
    /// </summary>
    /// <value>The patch time start.</value>
    public float PatchStartTime { get; private set; }
    
    
    #region Monobehaviour functions
    
    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
        // A second component destroys only itself, keeping the existing singleton and its
        // GameObject.
        if (_instance != null)
        {
            UnityEngine.Object.Destroy(this);
            return;
        }
        
        // So we persist after level loads
        UnityEngine.Object.DontDestroyOnLoad(this.gameObject);
        
        // Resource loading is finished before the patcher is created.
        ObmeLorResources.Instance.FinishLoading();
        
        _instance = this;
        
        this._validAssetNames = new List<string>();
        
        // Stores the download errors
        this._downloadErrors = new Dictionary<string,int>();
        
        // Startup Patcher
        this._patcher = new ObmeLorPatcher(BBLGameManager.Instance);
        this._patcher.ContinueOnCellular = true;
        this._patcher.ValidateAssets = true;
        
        this._patcher.DownloadError += HandleDownloadError;
        this._patcher.AssetBundleValidated += HandleAssetBundleValidated;
        this._patcher.ReceivedPatchData += ReceivedPatchData;
        
        SetupPatchingHUD();
    }
    


    /// <summary>
    /// Records the time the patching started.
    /// </summary>
    private void Start() 
    {
        PatchStartTime = Time.time;
    }
    
    #endregion
    
    
    #region Patcher Setup
    
    IEnumerator FindBestService()
    {
        if (PatchingHostIndex < 0)
        {
            // Go through all the patch hosts and find the best one, in case the player has no host selection
            float bestTime = 999.0f;
            for (int fileDownloadWWWNum = 0; fileDownloadWWWNum < PATCH_HOST_URLS.Length; ++fileDownloadWWWNum)
            {
                float startTime = Time.time;
                // Try to download the file
                WWW fileDownloadWWW = new WWW(PATCH_HOST_URLS[fileDownloadWWWNum] + GAME_FOLDER + TEST_FILE_NAME);
                // Each host gets at most TIMEOUT_TIME seconds measured in game time; hosts are
                // tried one after another, so the worst case is about 15 seconds.
                while (!fileDownloadWWW.isDone && Time.time < (startTime + TIMEOUT_TIME))
                {
                    yield return null;
                }
                
                // We have our time, update the fastest time
                float finishTime = Time.time - startTime;
                // A timed-out request fails the progress check and is skipped. Each faster host
                // overwrites the stored index.
                if (String.IsNullOrEmpty(fileDownloadWWW.error) && fileDownloadWWW.progress == ONE_HUNDRED_PERCENT && finishTime < bestTime) // There was no error and the progress is 100%, and this one is better
                {
                    bestTime = finishTime;
                    PatchingHostIndex = fileDownloadWWWNum;
                    Debug.Log("Selected Host Index: " + fileDownloadWWWNum);
                }
            }
        }
        
        if(PatchingHostIndex < 0)
        {
            // When every host fails, index 0 is stored and remembered, so later sessions skip the
            // timing too.
            PatchingHostIndex = 0; // Couldn't connect, set it to the default one
        }
        
        // The coroutine waits until patch entities are assigned; if they never are, it keeps
        // yielding forever.
        while(this._patchEntities == null)
        {
            yield return null;
        }
        
        ModifyPatchLocations();
        StartPatchingProcess();
    }
    
    
    /// <summary>
    /// Modifies the patch locations inside the patch entity to
    /// match the fastest patching host.
    /// </summary>
    private void ModifyPatchLocations()
    {
        // Index 0 is the host already written in the patch locations, so rewriting is skipped for
        // it. For example, with index 2 a location on the first host has its prefix swapped for
        // the third host's.
        if(this._patchEntities != null && PATCH_HOST_URLS.Length > 0 && PatchingHostIndex > 0 && PatchingHostIndex < PATCH_HOST_URLS.Length)
        {
            foreach(PatchEntity patchEntity in this._patchEntities)
            {
                if(patchEntity.PatchLocation.Contains(PATCH_HOST_URLS[0]))
                {
                    patchEntity.PatchLocation = patchEntity.PatchLocation.Replace(PATCH_HOST_URLS[0], PATCH_HOST_URLS[PatchingHostIndex]);
                }
            }
        }
    }
    
    
    private void ReceivedPatchData(Dictionary<string, ObmeLorPatch> patchEntities)
    {
        // An empty patch set counts as no data received.
        this._hasReceivedPatchData = patchEntities.Count > 0;
    }

    /// <summary>
    /// Sets up the patching HUD.
    /// </summary>
    private void SetupPatchingHUD()
    {      
    }

    /// <summary>
    /// Updates the progress bar of the assessment.
    /// </summary>
    /// <param name="percent">The assessment completion percentage.</param>
    private void HandleDownloadProgressUpdated(float percent)
    {
    }

    /// <summary>
    /// Called when destroyed.
    /// </summary>
    private void OnDestroy()
    {
        if (this._patcher != null)
        {
            this._patcher.DownloadError -= HandleDownloadError;
            this._patcher.AssetBundleValidated -= HandleAssetBundleValidated;
            this._patcher.ReceivedPatchData -= ReceivedPatchData;
        }
    }
    #endregion
    
    /// <summary>
    /// Verify if patching is complete. This is usually used to determine if we
    /// are guaranteed enough information to start up the game.
    /// </summary>
    /// <returns>Always <c>true</c>.</returns>
    public bool IsPatchingComplete()
    {
        return true;
    }

    private void HandleAssetBundleValidated(string assetName)
    {
        if(!this._validAssetNames.Contains(assetName))
        {
            this._validAssetNames.Add(assetName);
        }
    }

    private void HandleDownloadError(string patchName, string patchURL, string wwwError)
    {
        // Record download errors for each patch
        if(this._downloadErrors.ContainsKey(patchName))
        {
            ++this._downloadErrors[patchName];
        }
        else
        {
            this._downloadErrors.Add(patchName, 1);
        }
        
        // After 3 consecutive errors on one patch the manager idles and the count resets, so the
        // next run gets another 3 attempts before idling again.
        if(this._downloadErrors[patchName] >= DOWNLOAD_ERRORS_UNTIL_IDLE)
        {
            // Sync didnt do anything, go to idle
            this._currentState = Enums.PatchingState.Idle;
            this._lastPatchTime = Time.time;
            this._downloadErrors[patchName] = 0; // If this died, we want to do another idle cycle
        }
    }

    public void CompiledGameDataSync(List<PatchEntity> patches)
    {
        
    }

    public void StartPatchingFromSettings()
    {
        
    }

    private void StartPatchingProcess()
    {
        // Sync patches use appversion or build for the version of the app
        this._patcher.Sync(this._patchEntities, BBLGameManager.Instance.GameVersion);
        
        // If this is being called again, lets not see it as complete
        this._patcher.SyncComplete = false;
        
        this._lastPatchTime = Time.time;
        this._currentState = Enums.PatchingState.Syncing;
        
        StartCoroutine(this._patcher.Sync(BBLGameManager.Instance.PatchVersion));
    }
    
    
    public void Sleep()
    {
        this._patcher.SyncComplete = true;
        // Stopping all coroutines also ends any host timing or sync in progress; the component is
        // disabled, so Update stops until it is enabled again.
        StopAllCoroutines();
        this._currentState = Enums.PatchingState.Sleep;
        this.enabled = false;
    }
    
    
    /// <summary>
    /// Clears the cached asset bundles and re-starts the patching process.
    /// </summary>
    public void ClearCacheRestart()
    {
        // The cache can be cleared only once per session, because the flag is static and survives
        // this component.
        if(!_clearedCache)
        {
            _clearedCache = true;
            Caching.CleanCache();
            StartPatchingProcess();
        }
    }
    
    
    /// <summary>
    /// Per-frame update of the patching state.
    /// </summary>
    void Update()
    {
        if(this._currentState == Enums.PatchingState.Idle)
        {
        }
    }
    
    
    /// <summary>
    /// Consecutive frame handling update function that guarantees the state was set and that we want to process
    /// it in the next frame.
    /// </summary>
    private void SyncingStateUpdate()
    {
        if (this._patcher.SyncComplete)
        {
            // Loading into the cache starts here even when a download is still needed; the Check
            // state then waits for that load to finish.
            StartCoroutine(this._patcher.LoadPatchesIntoCache());
            
            // Check to see if we need to download first
            if(this._patcher.NeedDownload)
            {
                this._currentState = Enums.PatchingState.Check;
            }
            else
            {
                this._patcher.OverallDownloadProgress = ONE_HUNDRED_PERCENT;
                this._currentState = Enums.PatchingState.Loading;
            }
        }
    }
    
    
    /// <summary>
    /// Checks the patches update.
    /// </summary>
    private void CheckPatchesUpdate()
    {
        if(this._patcher.LoadComplete)
        {
            this._currentState = Enums.PatchingState.Downloading;
        }
    }
    
    
    /// <summary>
    /// On the downloading update loop.
    /// </summary>
    private void DownloadingStateUpdate()
    {
        if(!this._patcher.IsDownloading)
        {
            StartCoroutine(this._patcher.LoadPatchesIntoCache());
            this._currentState = Enums.PatchingState.Loading;
        }
    }
    
    
    /// <summary>
    /// Begins loading the resources once the patches are loaded
    /// and goes to idle.
    /// </summary>
    private void LoadingStateUpdate()
    {
        if(this._patcher.LoadComplete)
        {
            ObmeLorResources.Instance.BeginLoading();
            
            this._currentState = Enums.PatchingState.Idle;
        }
    }
    
    
    /// <summary>
    /// The idle state update loop, refreshes data if enough time has elapsed.
    /// </summary>
    private void IdleStateUpdate()
    {
        // The refresh wait is 120 s when loading reached 100% and 30 s otherwise. For example,
        // last patch at t=100 with a partial load refreshes after t=130.
        if(Time.time > (this._lastPatchTime + ((this._patcher.LoadProgress >= ONE_HUNDRED_PERCENT) ? TIME_UNTIL_PATCH_REFRESH : TIME_UNTIL_PATCH_REFRESH_WITH_ERROR) )) // Check for patch refresh, with error in mind
        {
            Logger.Debug("--------------------\nRefreshing Patch Data ( " + DateTime.Now.ToLocalTime() + " )");
            // A new sync starts, which also restarts the refresh wait.
            StartPatchingProcess();
        }
    }
}
