/*
 * Registers the Android device for PlayFab push notifications through Google Cloud Messaging after
 * the user logs in. Init must run first, because it loads the enabled flag and subscribes to
 * login. On the first login, if the flag is false, it hooks the GCM ready and registration
 * callbacks and then starts the plugin. The ready callback asks for a token, and the registration
 * callback stores that token and sends it to PlayFab.
 */
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;


public class PushNotificationManager
{
#region Constants

	private const string PROJECT_NUMBER = "YOUR_GCM_PROJECT_NUMBER";
	/// <summary>
	/// Appending the game version gives each version its own flag, so a new version registers
	/// again.
	/// </summary>
	private static string PUSH_ENABLED_KEY = "PushEnabled" + BBLGameManager.Instance.GameVersion;
#endregion





#region Private Members

	private static PersistentBool _pushEnabled;
	private static string _token = string.Empty;
	#endregion





#region Public Methods

	public static void Init()
	{
		_pushEnabled = new PersistentBool(PUSH_ENABLED_KEY, false);
		LoginManager.UserLoginSucceeded += OnLoginSuccessful;
	}

#endregion





#region Private Methods

	private static void OnLoginSuccessful(string notUsed)
	{
		// Unsubscribed at once so that later logins don't start registration again.
		LoginManager.UserLoginSucceeded -= OnLoginSuccessful;

		if (!_pushEnabled.Value)
		{
			PlayFabGoogleCloudMessaging._RegistrationReadyCallback += OnGMCReady;
			PlayFabGoogleCloudMessaging._RegistrationCallback += OnGMCRegistration;
			PlayFabAndroidPlugin.Init(PROJECT_NUMBER);
		}
		else
		{
			Debug.Log("Android device is already enabled for push notifications");
		}
	}
	
	private static void OnGMCReady(bool status)
	{
		PlayFabGoogleCloudMessaging._RegistrationReadyCallback -= OnGMCReady;

		if (status)
		{
			PlayFabGoogleCloudMessaging.GetToken();
		}
		else
		{
			Debug.LogWarning("An error occured and GCM is unavailable.");
		}
	}

	private static void OnGMCRegistration(string token, string error)
	{
		PlayFabGoogleCloudMessaging._RegistrationCallback -= OnGMCRegistration;
		if(!string.IsNullOrEmpty(error))
		{
			Debug.Log(string.Format("GCM Error: {0}", error));
			return;
		}
		
		if (token != null)
		{
			_token = token;
			RegisterForPushNotifications();
		}
	}
	
	private static void OnPlayFabError(PlayFabError error)
	{
		Debug.LogWarning("Error while trying to register the device for push notifications: " + error.ErrorMessage);
	}

	private static void RegisterForPushNotifications()
	{
		if (!string.IsNullOrEmpty(_token))
		{
			AndroidDevicePushNotificationRegistrationRequest request = new AndroidDevicePushNotificationRegistrationRequest { DeviceToken = _token, SendPushNotificationConfirmation = false };
			PlayFabClientAPI.AndroidDevicePushNotificationRegistration(request, (AndroidDevicePushNotificationRegistrationResult result) => { }, OnPlayFabError);
			// The flag is set as soon as the request is sent, so later runs skip GCM setup.
			_pushEnabled.Value = true;
		}
		else
		{
			Debug.LogWarning("Push Token was null or empty: ");
		}
	}

#endregion
}
