using System;
using System.Collections.Generic;
using System.Linq;
using GameAnalyticsSDK;
using Prime31;
using ObmeLor.Common.JsonParser;
using UnityEngine;

public class ObmeLorFacebookManager
{
	#region Member Variables

	private const string FACEBOOK_INCENTIVE_SETTING = "fba";

	private string _facebookUserId = null;
	private string _facebookUserEmail = null;

	private static ObmeLorFacebookManager _instance;

	#endregion

	#region Constructor

	/// <summary>
	/// The first instance built becomes the singleton; any later one is a separate object that
	/// Instance never returns.
	/// </summary>
	public ObmeLorFacebookManager()
	{
		if (_instance == null)
		{
			_instance = this;
		}
	}

	#endregion

	#region Events

	public event Action<bool> FacebookIncentiveRewardCompletedEvent
	{
		add
		{
			_facebookIncentiveRewardCompletedEvent += value;
		}
		remove
		{
			_facebookIncentiveRewardCompletedEvent -= value;
		}
	}

	private event Action<bool> _facebookIncentiveRewardCompletedEvent;



	public event Action FacebookLoginSucceeded
	{
		add
		{
			_facebookLoginSucceeded += value;
		}
		remove
		{
			_facebookLoginSucceeded -= value;
		}
	}

	private event Action _facebookLoginSucceeded;



	public event Action<string> FacebookLoginFailed
	{
		add
		{
			_facebookLoginFailed += value;
		}
		remove
		{
			_facebookLoginFailed -= value;
		}
	}

	private event Action<string> _facebookLoginFailed;

	#endregion


	#region Properties

	/// <summary>
	/// Gets the ObmeLorFacebookManager singleton
	/// </summary>
	/// <value>The instance.</value>
	public static ObmeLorFacebookManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new ObmeLorFacebookManager();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Gets whether the facebook session is valid
	/// </summary>
	/// <value><c>true</c> if session is valid; otherwise, <c>false</c>.</value>
	public bool SessionIsValid
	{
		get { return FacebookAndroid.isSessionValid(); }
	}

	/// <summary>
	/// Gets the access token.
	/// </summary>
	/// <value>The access token.</value>
	public string AccessToken
	{
		get { return Facebook.instance.accessToken; }
	}

	/// <summary>
	/// Gets the facebook user identifier.
	/// </summary>
	/// <value>The facebook user id .</value>
	public string FacebookUserId
	{
		get { return _facebookUserId; }
	}

	#endregion

	#region Public Methods

	/// <summary>
	/// Inits the Facebook Android SDK and logs the user in if they were previously logged in
	/// </summary>
	public void Init()
	{
		_facebookUserId = null;
		// The email starts empty, not null, so readers can call string methods on it before the
		// user info arrives.
		_facebookUserEmail = string.Empty;
		// Handlers are removed before init and added after, so repeated Init calls leave exactly
		// one subscription each.
		FacebookManager.sessionOpenedEvent -= HandleFacebookSessionOpened;
		FacebookManager.loginFailedEvent -= HandleFacebookLoginFailed;

		FacebookAndroid.init(true);

		FacebookManager.loginFailedEvent += HandleFacebookLoginFailed;
		FacebookManager.sessionOpenedEvent += HandleFacebookSessionOpened;

		// If logged in, set the user id
		if (FacebookAndroid.isSessionValid())
		{
			GetFacebookUserInfo();

			if (_facebookLoginSucceeded != null)
			{
				_facebookLoginSucceeded();
			}
		}
	}

	#endregion



	#region Private Methods

	/// <summary>
	/// Handles the event where the facebook session was opened
	/// </summary>
	private void HandleFacebookSessionOpened()
	{
		// Success is raised before the user info request, so listeners may see FacebookUserId
		// still null or empty.
		if (_facebookLoginSucceeded != null)
		{
			_facebookLoginSucceeded();
		}

		GetFacebookUserInfo();
	}

	/// <summary>
	/// Handles the event where the facebook login failed
	/// </summary>
	/// <param name="error">Error.</param>
	private void HandleFacebookLoginFailed(P31Error error)
	{
		if (_facebookLoginFailed != null)
		{
			_facebookLoginFailed(error.message);
		}
	}

	/// <summary>
	/// Gets user infomation from Facebook
	/// </summary>
	private void GetFacebookUserInfo()
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add("fields", "id, email, first_name");
		Facebook.instance.graphRequest("me", HTTPVerb.GET, dict, GetFacebookUserInfoComplete);
	}

	/// <summary>
	/// Callback for the Facebook request for user infoemation.
	/// </summary>
	/// <param name="error">Error.</param>
	/// <param name="data">Data.</param>
	private void GetFacebookUserInfoComplete(string error, object data)
	{
		// An empty error with null data is also treated as a failure and leaves the stored id and
		// email as they were.
		if (!string.IsNullOrEmpty(error) || data == null)
		{
			Logger.Error("Facebook Graph Request Error: " + error);
			return;
		}

		Dictionary<string, object> dict = data as Dictionary<string, object>;

		if (dict != null)
		{
			// Fields missing from the response keep their earlier values, so a partial reply does
			// not clear the id.
			if (dict.ContainsKey("id"))
			{
				_facebookUserId = dict["id"].ToString();
				// Analytics receives the Facebook id only when the graph reply includes it.
				GameAnalytics.SetFacebookId(_facebookUserId);
			}

			if (dict.ContainsKey("email"))
			{
				_facebookUserEmail = dict["email"].ToString();
			}
		}
	}

	/// <summary>
	/// Handles the return for getting friends from a Facebook request
	/// </summary>
	/// <param name="error">Error.</param>
	/// <param name="obj">Object.</param>
	private void GetFacebookFriendsComplete(string error, object obj)
	{
		if (!string.IsNullOrEmpty(error))
		{
			Logger.Error("Error getting facebook friends: " + error);
			return;
		}

		if (obj == null)
		{
			return;
		}

		Logger.Debug("Friend list: " + obj.ToString());
		JsonReader r = new JsonReader(obj.ToString());
		List<string> idList = new List<string>();

		// Scans every token, so an "id" property at any depth of the friend list JSON is
		// collected, not only top-level ones.
		while (r.Read())
		{
			if (r.Token == JsonToken.PropertyName)
			{
				if (r.Value.ToString() == "id")
				{
					// The value token after an "id" property name is read as the id itself.
					if (r.Read())
					{
						idList.Add(r.Value.ToString());
					}
				}
			}
		}
	}

	private void AwardFacebookIncentive()
	{
	}

	private void AwardFacebookIncentiveToExistingAccount(string userId)
	{
		// Unsubscribes itself, so it runs at most once per subscription to the login event.
		LoginManager.UserLoginSucceeded -= AwardFacebookIncentiveToExistingAccount;

		if (ProfileManager.Instance.HasPopulated)
		{
		}
	}

	private void GameItemUpdated(string label)
	{
		AwardFacebookIncentiveToExistingAccount(string.Empty);
	}

	/// <summary>
	/// Logs the player into facebook via android
	/// </summary>
	public void LogInFacebook()
	{
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			//Logs out the old session before logging in
			LogOutFacebook();
			FacebookAndroid.login();
		}
	}

	/// <summary>
	/// Logs the player out of facebook
	/// </summary>
	public void LogOutFacebook()
	{
		_facebookUserEmail = string.Empty;
		_facebookUserId = string.Empty;
		FacebookAndroid.logout();
	}

	/// <summary>
	/// Gets the facebook friends.
	/// </summary>
	public void GetFacebookFriends()
	{
		Facebook.instance.getFriends(GetFacebookFriendsComplete);
		// Unsubscribes after the request, so a handler hooked to UserPropertiesFilled fetches
		// friends only once.
		UserManager.UserPropertiesFilled -= GetFacebookFriends;
	}

	/// <summary>
	/// Creates a new user account with a Facebook ID.
	/// </summary>
	/// <param name="gamerTag">Gamer tag.</param>
	/// <param name="email">Email.</param>
	/// <param name="password">Password.</param>
	/// <param name="facebookUserId">Facebook user id.</param>
	public void CreateNewUserWithFacebookAccount(string gamerTag, string email, string password, string facebookUserId)
	{
		// Stores the given id before login; only the id is used and the other arguments are
		// ignored.
		_facebookUserId = facebookUserId;
		LoginManager.LoginWithFacebook();
	}

	public void WallPost()
	{
		Facebook.instance.postMessageWithLinkAndLinkToImage("link post from Unity: " + Time.deltaTime, "http://prime31.com", "Prime31 Studios", "http://prime31.com/assets/images/prime31logo.png", "Prime31 Logo", (string arg1, object arg2) => {
			Logger.Debug(arg1 + " " + arg2);
		});
	}
	#endregion
}
