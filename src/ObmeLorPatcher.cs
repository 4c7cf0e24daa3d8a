using System;
using System.IO;
using UnityEngine;
using System.Collections;
using ObmeLorEngine.Core;
using ObmeLorEngine.Core.Data;
using System.Collections.Generic;

/// <summary>
/// A global class for managing the downloading, loading, and unpacking of game patches.
/// </summary>
public class ObmeLorPatcher
{

	//======================================================
	// CONSTANTS

	private const int RETRY_DOWNLOAD_COUNT = 3;
	/// <summary>
	/// Not read by any code in this file; the coroutine Sync yields once and never waits on a
	/// timeout.
	/// </summary>
	private const float PATCH_FETCH_TIME_OUT = 3f;
	private const string NOT_ENOUGH_SPACE_MESSAGE = "Not enough disk space to patch! Please make more room and restart the app!";

	//======================================================
	// EVENTS

	/// <summary>
	/// This event is for connecting multiple data downloads via LAN.
	/// </summary>
	private Action _lanConnection;
	/// <summary>
	/// Exposed through explicit add/remove so the class can null-check and invoke the private field
	/// directly.
	/// </summary>
	public event Action LanConnection
	{
		add { _lanConnection += value; }
		remove { _lanConnection -= value; }
	}

	/// <summary>
	/// Invoked if there is not enough free space to download the assetbundle(s).  The provided long value is the amount of extra space needed
	/// in order to successfully download all patches.
	/// </summary> 
	private Action<long> _freeSpace;
	/// <summary>
	/// Raised with totalSize minus the free space reported by Caching.spaceFree, so the value is
	/// always positive when it fires.
	/// </summary>
	public event Action<long> FreeSpace
	{
		add { _freeSpace += value; }
		remove { _freeSpace -= value; }
	}

	/// <summary>
	/// Event notification that download went wrong.
	/// </summary>
	/// <param name="string">Error message</param> The name of the patch.
	public event Action<string, string, string> DownloadError;

	private Action _noConnection;
	public event Action NoConnection
	{
		add { _noConnection += value; }
		remove { _noConnection -= value; }
	}

	/// <summary>
	/// Event notification of load progress of the assetbundle(s).
	/// </summary>
	/// <param name="float">A value between 0.0f and 1.0f indicating the progress of the load.</param>float 
	private Action<float> _loadingProgressEvent;
	public event Action<float> OnLoadProgressUpdated
	{
		add { _loadingProgressEvent += value; }
		remove { _loadingProgressEvent -= value; }
	}

	/// <summary>
	/// Event notification of download progress of the assetbundle(s).
	/// </summary>
	/// <param name="float">A value between 0.0f and 1.0f indicating the progress of the download.</param> 
	private Action<float> _downloadProgressEvent;
	public event Action<float> OnDownloadProgressUpdated
	{
		add { _downloadProgressEvent += value; }
		remove { _downloadProgressEvent -= value; }
	}

	/// <summary>
	/// Event notification of name of the patch that is being downloaded.
	/// </summary>
	/// <param name="string">The name of the new patch.</param> 
	private Action<string> _downloadingPatchNameEvent;
	public event Action<string> OnPatchNameChanged
	{
		add { _downloadingPatchNameEvent += value; }
		remove { _downloadingPatchNameEvent -= value; }
	}

	/// <summary>
	/// Event notification validation of bundles is complete.
	/// </summary> 
	public event Action<string> AssetBundleValidated;

	/// <summary>
	/// Event notification of validation is complete.
	/// </summary> 
	public event Action AssessmentComplete;

	/// <summary>
	/// Event invoked when all patch data is received.
	/// </summary>
	/// <param name="Map">All Patches mapped to the corresponding Patch name</param>
	public event Action<Dictionary<string, ObmeLorPatch>> ReceivedPatchData;

	/// <summary>
	/// Event notification of validation is complete for all the assetbundle(s).
	/// </summary>
	public event Action PatchesLoaded;

	//======================================================
	// MEMBERS & GETTERS/SETTERS

	private string _directory;
	private ObmeLorPatchSet _patchSet;
	private GameManager _game;
	private LocalPersistantData _localData;

	/// <summary>
	/// Holds a patch count, not a byte size: Sync sets it to _patchSet.Patches.Count, and load
	/// progress divides by it.
	/// </summary>
	private long _totalPatchSize;

	/// <summary>
	/// Indicates if all data has been successfully download and written to disk.
	/// </summary> 
	public bool SyncComplete { get; set; }

	/// <summary>
	/// Indicates if both the assessment and the validation are complete. 
	/// </summary> 
	public bool LoadComplete { get; private set; }

	/// <summary>
	/// The progress of patch loading, a value between 0.0f and 1.0f.
	/// </summary> 
	public float LoadProgress { get; private set; }

	/// <summary>
	/// Indicates if downloading is currently taking place for active AssetBundle.
	/// </summary> 
	public bool IsDownloading { get; private set; }

	/// <summary>
	/// Indicates if downloading is currently taking place for the patch. 
	/// </summary> 
	public float DownloadProgress { get; private set; }

	/// <summary>
	/// The name of the AssetBundle being downloaded presently. 
	/// </summary> 
	public string DownloadTitle { get; private set; }


	public float OverallDownloadProgress { get; set; }

	/// <summary>
	/// A flag set to force the validation of the AssetBundle(s). 
	/// </summary> 
	public bool ValidateAssets { get; set; }

	/// <summary>
	/// Indicates if an AssetBundle needs to be downloaded and InvokeOnPatchUpdate is called. 
	/// </summary> 
	public bool HasModifiedAssets { get; private set; }

	/// <summary>
	/// Indicates if an error occurred during the loading step. 
	/// </summary> 
	public bool LoadingError { get; private set; }

	/// <summary>
	/// Indicates if a particular patch needs to be downloaded. 
	/// </summary> 
	public bool NeedDownload
	{
		get
		{
			// Reading this property has a side effect: if any patch needs a download, LoadComplete
			// is reset to false.
			foreach(ObmeLorPatch patch in _patchSet.Patches.Values)
			{
				if(patch.NeedsDownload)
				{
					LoadComplete = false;
					return true;
				}
			}
			
			return false;
		}
	}

	/// <summary>
	/// Flag to bypass the device's own restrictions and prompt the user about their cellular connection. 
	/// </summary> 
	public bool ContinueOnCellular { get; set; }

	/// <summary>
	/// Indicates the number of updates the patch contains. 
	/// </summary>
	public int NumberOfPatches
	{
		get { return _patchSet.Patches.Count; }
	}


	//======================================================
	// CONSTRUCTOR

	public ObmeLorPatcher(GameManager game)
	{
		_game = game;

		_localData = new LocalPersistantData();

		// Patches are stored under the app's persistent data folder, which Unity keeps across app
		// updates.
		_directory = Application.persistentDataPath + "/Patches/"; 
		_patchSet = new ObmeLorPatchSet();

		// The patch set is registered as a persistent data component before LoadData so it can be
		// filled from saved state.
		_localData.DataComponents.Add(_patchSet);
		LoadData();

		// Mirrors the stored major version into the game right away, before any server sync has
		// run.
		_game.PatchVersion = _patchSet.MajorVersion;

		HasModifiedAssets = false;
		SyncComplete = false;
		LoadComplete = false;
		ValidateAssets = false;
		IsDownloading = false;
		LoadingError = false;
		DownloadProgress = 0f;
		DownloadTitle = string.Empty;
	}

	void SaveData()
	{
	}

	void LoadData()
	{
	}

	public IEnumerator Sync(int serverVersion)
	{
        // With no network, only NoConnection is raised; Sync is not called, so SyncComplete stays
        // false.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
			if(_noConnection != null)
				_noConnection();

			yield break;
        }

		List<PatchEntity> patchEntities = null;

		// patchEntities is always null here, so the overload only republishes the patches already
		// stored locally.
		Sync(patchEntities, serverVersion);

		yield return null;
	}

	public void Sync(List<PatchEntity> patches, int serverVersion)
	{
		if(patches != null)
		{
			foreach(PatchEntity patch in patches)
			{
				// Keeps only patches for this platform whose GameVersion divided by 100 equals
				// serverVersion, e.g. 1203 / 100 = 12 matches server version 12.
				if(patch.GamePlatformType == _game.GamePlatform && patch.GameVersion / 100 == serverVersion)
					_patchSet.PushServerPatch(patch, _directory);
			}
		}			

		if(ReceivedPatchData != null)
			ReceivedPatchData(_patchSet.Patches);

		_game.PatchVersion = _patchSet.MajorVersion;

		// Sets the progress denominator to the patch count; with zero patches the progress
		// division in LoadPatchesIntoCache would yield NaN or Infinity.
		_totalPatchSize = _patchSet.Patches.Count;

		SyncComplete = true;
	}
	
	#region Downloading and Loading 
	
	private void WriteCallback(IAsyncResult result)
	{
	} 


	//======================================================
	// LOADING

	public IEnumerator LoadPatchesIntoCache ()
	{
		if(!LoadComplete)
		{
			LoadProgress = 0f;

			long completedSize = 0;
			bool error = false;
			bool loadedAPatch = false;

			foreach(ObmeLorPatch patch in _patchSet.Patches.Values)
			{
				// A patch needs downloading whenever Unity's cache has no entry for this exact URL
				// and version pair.
				patch.NeedsDownload = !Caching.IsVersionCached(patch.DownloadURL, patch.Version);
			}

			if(AssessmentComplete != null)
				AssessmentComplete();

			foreach(ObmeLorPatch patch in _patchSet.Patches.Values)
			{
				AssetBundleManager bundleManager = new AssetBundleManager(patch); 

				while(!bundleManager.IsDone)
				{
					// Interpolates inside the current patch, but FileSize is mixed with
					// completedSize, which counts patches rather than bytes.
					LoadProgress = (completedSize + (patch.FileSize * bundleManager.Progress)) / _totalPatchSize ;
					yield return new WaitForSeconds(0.02f);

				}


				if(bundleManager.Error != null)
				{
					Logger.Error(bundleManager.Error);
					LoadProgress = 0f;
					patch.NeedsDownload = true;
					// A bundle error clears SyncComplete so a later pass resyncs, while an invalid
					// bundle below leaves it set.
					SyncComplete = false;
					error = true; 
				}
				else if(!bundleManager.HasBundle)
				{ 
					Logger.Error("INVALID PATCH: " + patch.Name);
					LoadProgress = 0f;
					patch.NeedsDownload = true;
					SyncComplete = true;
					error = true;
				}
				else
				{
					// Counts patches rather than bytes so it stays in the same units as
					// _totalPatchSize; e.g. 2 of 4 patches gives 0.5.
					completedSize++;
					LoadProgress = (float)completedSize / (float)_totalPatchSize;
					
					if(_loadingProgressEvent != null)
						_loadingProgressEvent(LoadProgress);
					loadedAPatch = true;

					patch.NeedsDownload = false;
					// Waits one frame after clearing NeedsDownload before marking the patch loaded
					// and raising AssetBundleValidated.
					yield return null;
					patch.LoadedSuccessfully = true;
						
					if(AssetBundleValidated != null)
						AssetBundleValidated(patch.Name);
				}

			}
			if(loadedAPatch)
				SaveData();
			// Set even when some patches failed, so errors only show up through each patch's
			// NeedsDownload flag and the logs.
			LoadComplete = true;

			// Progress is forced to 1 only on a clean run with at least one patch; after a failure
			// it stays at 0.
			if(!error && _patchSet.Patches.Values.Count>0)
				LoadProgress = 1f;
			
			yield return null;

			if(ReceivedPatchData != null)
				ReceivedPatchData(_patchSet.Patches);

			OverallDownloadProgress = 1.0f;
			IsDownloading = false;

			if(PatchesLoaded != null)
				PatchesLoaded();
		}
	}

	bool CheckDeviceState(long totalSize)
	{
        // Check our internet connection, if we're not on Wi-Fi, ask if they want to download, and wait for 
        // confirmation.
        if ((NeedDownload && Application.internetReachability != NetworkReachability.ReachableViaLocalAreaNetwork) &&
			!ContinueOnCellular)
        {
			if(_lanConnection != null)
				_lanConnection();

			Logger.Debug("not on LAN");

            return false;
        }

		//Skip the free-space test if we're running in the Windows editor.
		if(Application.platform == RuntimePlatform.WindowsEditor)
		{
			Logger.Warning("GetDrives() is not available for windows");
			return true;
		}

		DriveInfo[] drives = DriveInfo.GetDrives();
		int index 	= 0;
		// Only the first drive is inspected, and its free space is overwritten at once by Unity's
		// cache free space.
		long size 	= drives[index].AvailableFreeSpace;

		size = Caching.spaceFree;

		if(totalSize > size)
		{

			if(_freeSpace != null)
				_freeSpace(totalSize - size);
			
			Logger.Error("not enough free space! Total Size: " + totalSize + " Available: " + size);

			return false;
		}
		
		// The ready check runs after the space check, so a drive that is not ready but short on
		// space reports the space problem.
		if(!drives[index].IsReady)
		{
			Logger.Error("drive not ready!");
			return false;
		}


		return true;
	}
}
#endregion
