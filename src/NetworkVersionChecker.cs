using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;

public static class NetworkVersionChecker
{
	private const string GAME_VERSION_KEY = "androidGameVersion";
	private const string PLAY_STORE_URL = "https://store.example/update";
	private const string APP_STORE_URL = "";

	private static event System.Action _localVersionMatchesNetwork;
	public static bool _shouldFetchTitleData = false;

	public static event System.Action LocalVersionMatchesNetwork
	{
		add
		{
			_localVersionMatchesNetwork += value;
		}

		remove
		{
			_localVersionMatchesNetwork -= value;
		}
	}

	// should we re-fetch all player data because we have old data
	public static bool ShouldFetchTitleData
	{
		get
		{
			return _shouldFetchTitleData;
		}
	}

	public static void Init()
	{
		ConfigDataManager.FetchConfigDataSucceeded -= CheckLocalBinaryVersionAgainstNetworkVersion;
		ConfigDataManager.FetchConfigDataSucceeded += CheckLocalBinaryVersionAgainstNetworkVersion;	

		CloudCodeManager.RunCloudScriptSucceeded -= CheckLocalBinaryVersionAgainstPlayfabVersion;
		CloudCodeManager.RunCloudScriptSucceeded += CheckLocalBinaryVersionAgainstPlayfabVersion;	

		_shouldFetchTitleData = false;
	}

	private static void CheckLocalBinaryVersionAgainstNetworkVersion()
	{
		// Parse binary version
		var networkProfileVersion = int.Parse (ConfigDataManager.GetConfigData(Enums.ConfigDataKeys.androidGameVersion) );
		if ( BBLGameManager.Instance.LocalBinaryVersion < networkProfileVersion) 
		{
			UIConfirmMenu.CreateInfoPopup("Error: Your application must update to play!", OpenUrlToUpdate, "Ok");
		}
		else {
			RaiseLocalVersionMatchesNetworkVersion();
		}
	}

	/*
		Flag whether the title data must be fetched again, using the version aqquired from the cloud.
	*/
	private static void CheckLocalBinaryVersionAgainstPlayfabVersion(Enums.CloudCodeFunctionNames functionName, string results)
	{
		if ( functionName == Enums.CloudCodeFunctionNames.MatchCompleted )
		{
			var match_results = JsonReader.Deserialize<Dictionary<string, object>>(results);

			if ( match_results.ContainsKey(GAME_VERSION_KEY) ) 
			{
				var newProfileVersion = (int)match_results[GAME_VERSION_KEY];

				Debug.Log("Local version: " + BBLGameManager.Instance.LocalBinaryVersion);
				_shouldFetchTitleData = ( BBLGameManager.Instance.LocalBinaryVersion < newProfileVersion );
			} 
			else 
			{
				Debug.LogWarning("Cloud script didn't return the game version");
			}
		}
	}

	private static void OpenUrlToUpdate()
	{
		#if UNITY_ANDROID
		Application.OpenURL(PLAY_STORE_URL);
		#elif UNITY_IOS
		Application.OpenURL(APP_STORE_URL);
		#endif
	}

	private static void RaiseLocalVersionMatchesNetworkVersion()
	{
		if (_localVersionMatchesNetwork != null)
		{
			_localVersionMatchesNetwork();
		}
	}
}
