/*
 * Static front for the login proxy. Each login or account-creation method records which
 * LoginMethod it uses, shows a progress indicator keyed to the proxy, and forwards the request.
 * The proxy's result events come back through the handlers here, which dismiss indicators and
 * re-raise them as this class's events. Init must run before any successful login, because the
 * success handler writes to the PersistentString that Init creates.
 */
using System;
using UnityEngine;

public static class LoginManager
{
	#region Proxy, Events, and Properties
	private static OwrNetworkLogin _loginProxy = new PlayFabLogin();

	private static LoginMethod _lastLoginMethodType;
	private static PersistentString _lastLoginMethodName;

	public static event Action<string> UserLoginSucceeded;
	public static event Action<string> UserLoginFailed;

	public static event Action UserAccountCreationSucceeded;
	public static event Action<string> UserAccountCreationFailed;

	public static bool IsLoggedIn { get { return _loginProxy.IsLoggedIn; } }
	#endregion



	#region Init and Event Methods
	/// <summary>
	/// Handlers are removed before being added, so a repeated Init does not subscribe them twice.
	/// </summary>
	public static void Init()
	{
		_loginProxy.UserLoginSucceeded -= RaiseLoginSucceeded;
		_loginProxy.UserLoginFailed -= RaiseLoginFailed;
		_loginProxy.UserAccountCreationSucceeded -= HandleAccountCreationSucceeded;
		_loginProxy.UserAccountCreationFailed -= RaiseAccountCreationFailed;

		_lastLoginMethodName = new PersistentString("LastLoginMethod", string.Empty);

		_loginProxy.UserLoginSucceeded += RaiseLoginSucceeded;
		_loginProxy.UserLoginFailed += RaiseLoginFailed;
		_loginProxy.UserAccountCreationSucceeded += HandleAccountCreationSucceeded;
		_loginProxy.UserAccountCreationFailed += RaiseAccountCreationFailed;
	}

	/// <summary>
	/// Persists the method name and sends an onboarding event named "LoginWith" plus that method,
	/// for example "LoginWithEmail" after LoginWithEmail.
	/// </summary>
	private static void RaiseLoginSucceeded(string userId)
	{
		_lastLoginMethodName.Value = _lastLoginMethodType.ToString();
		NetworkProgressIndicator.DismissIndicator(_loginProxy);
		if (UserLoginSucceeded != null)
		{
			UserLoginSucceeded(userId);
		}

		EventTrackingManager.SendDesignEvent("Onboarding", "LoginWith" + _lastLoginMethodType.ToString(), string.Empty, string.Empty, string.Empty);
	}

	/// <summary>
	/// Also subscribed to Facebook login failure, so it detaches from that event first. It
	/// dismisses every indicator, not only the proxy's.
	/// </summary>
	private static void RaiseLoginFailed(string error)
	{
		ObmeLorFacebookManager.Instance.FacebookLoginFailed -= RaiseLoginFailed;
		NetworkProgressIndicator.DismissAll(); // do not confuse the user when a login fails
		if (UserLoginFailed != null)
		{
			UserLoginFailed(error);
		}
	}

	private static void HandleAccountCreationSucceeded()
	{
		NetworkProgressIndicator.DismissIndicator(_loginProxy);
		if (UserAccountCreationSucceeded != null)
		{
			UserAccountCreationSucceeded();
		}
	}

	private static void RaiseAccountCreationFailed(string error)
	{
		if (UserAccountCreationFailed != null)
		{
			UserAccountCreationFailed(error);
		}
	}
	#endregion



	#region Login and Account Creation Methods
	/// <summary>
	/// Each entry point sets _lastLoginMethodType before sending the request, because
	/// RaiseLoginSucceeded reads it when the proxy reports back.
	/// </summary>
	public static void LoginSeamlessly()
	{
		_lastLoginMethodType = LoginMethod.DeviceID;
		NetworkProgressIndicator.ShowIndicator(_loginProxy, "Communicating with the server...", true, 15f);
		_loginProxy.LoginSeamlessly();
	}

	public static void Login(string username, string password)
	{
		_lastLoginMethodType = LoginMethod.Playfab;
		NetworkProgressIndicator.ShowIndicator(_loginProxy, "Communicating with the server...", true, 15f);
		_loginProxy.Login(username, password);
	}
	
	public static void LoginWithEmail(string email, string password)
	{
		_lastLoginMethodType = LoginMethod.Email;
		NetworkProgressIndicator.ShowIndicator(_loginProxy, "Communicating with the server...", true, 15f);
		_loginProxy.LoginWithEmail(email, password);
	}

	/// <summary>
	/// Without a valid Facebook session, it subscribes itself to Facebook login success and starts
	/// that login, so it runs again once a session exists. On the valid path it unsubscribes first,
	/// so that retry happens only once.
	/// </summary>
	public static void LoginWithFacebook()
	{
		_lastLoginMethodType = LoginMethod.Facebook;
		NetworkProgressIndicator.ShowIndicator(_loginProxy, "Communicating with the server...", true, 15f);
		if (ObmeLorFacebookManager.Instance.SessionIsValid)
		{
			ObmeLorFacebookManager.Instance.FacebookLoginSucceeded -= LoginWithFacebook;
			_loginProxy.LoginWithFacebook();
		}
		else
		{
			ObmeLorFacebookManager.Instance.FacebookLoginSucceeded += LoginWithFacebook; // retry the function when Facebook login succeeds
			ObmeLorFacebookManager.Instance.FacebookLoginFailed += RaiseLoginFailed;
			ObmeLorFacebookManager.Instance.LogInFacebook();
		}
	}

	public static void CreateAccountSeamlessly()
	{
		_lastLoginMethodType = LoginMethod.DeviceID;
		NetworkProgressIndicator.ShowIndicator(_loginProxy, "Communicating with the server...", true, 15f);
		_loginProxy.CreateAccountSeamlessly();
	}

	public static void CreateFacebookAccount(string facebookId)
	{
		_lastLoginMethodType = LoginMethod.Facebook;
		NetworkProgressIndicator.ShowIndicator(_loginProxy, "Communicating with the server...", true, 15f);
		_loginProxy.CreateFacebookAccount(facebookId);
	}

	/// <summary>
	/// A non-empty username records the Playfab method; otherwise the account is recorded as Email.
	/// </summary>
	public static void CreateAccount(string password, string email, string username = "")
	{
		if (!String.IsNullOrEmpty(username))
		{
			_lastLoginMethodType = LoginMethod.Playfab;
		}
		else
		{
			_lastLoginMethodType = LoginMethod.Email;
		}
		NetworkProgressIndicator.ShowIndicator(_loginProxy, "Communicating with the server...", true, 15f);
		_loginProxy.CreateAccount(password, email, username);
	}
	#endregion
}
