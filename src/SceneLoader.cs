/*
 * Loads the main menu or login scene by name; Init routes failed account-version updates back to
 * login.
 */
using UnityEngine;

public static class SceneLoader
{
	public static void Init()
	{
		PlayerAccountUpdateManager.PlayerAccountVersionUpdateFailed += LoadLogin;
	}

	public static void LoadMainMenu()
	{
		if (Application.loadedLevelName != "MainMenu")
		{
			// Load the level asynchronously
			AsyncOperation async = PhotonNetwork.LoadLevel("MainMenu");

			// The popup tracks the async load.
			UIMenuLoadingPopup.ShowLoadingPopup(async);
		}
	}

	public static void LoadLogin()
	{
		Application.LoadLevel("Login");
	}
}
