/*
 * Tracks, through PlayerPrefs flags, whether the player has set a password, gamertag and email,
 * and shows a warning popup that names the missing items. A single lazily created instance holds
 * the logout mode and the callback to run once the player moves on. CheckLoggedIn gates entry to a
 * menu and shows an error when no one is logged in. The setters mark each item as set, and the
 * clearing methods delete all the flags so every item reads as unset again.
 */
using UnityEngine;
using System;
using ObmeLor.Common.Enums;

public class AccountWarningManager 
{
    /// <summary>
    /// Chooses the logout wording and the three-option popup when true, or the purchase wording and
    /// the two-option popup when false.
    /// </summary>
    private bool _isLoggingOut = false;

    private const string PREFAB_NAME = "AccountCheck";
    private const string PERIOD = ".";
    private const string COMMA_SPACE = ", ";
    private const string AND_SPACE = " and ";
    private const string CREATE_ACCOUNT_PREFAB_NAME = "UpdateAccountMenu";

    /// <summary>
    /// Collects each callback passed to CreateWarningMessage, so UpdatedAccount can run them after
    /// the account is rechecked.
    /// </summary>
    private event Action _callback;

    private static AccountWarningManager _instance;

    /// <summary>
    /// Singleton instance for this object.
    /// </summary>
    public static AccountWarningManager Instance
    {
        get
        {
            // Created on first access, so every caller shares the same flags and callback.
            if (_instance == null)
            {
                _instance = new AccountWarningManager();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Private Constructor
    /// </summary>
    private AccountWarningManager()
    {
    }

    ~AccountWarningManager()
    {
    }

    public bool HasSetEmail
    {
        get
        {
            // The setters store 0 under this key, and a missing key returns the default of -1, so
            // any value of 0 or more means set. Deleting the key returns it to unset.
            return PlayerPrefs.GetInt("SetEmail", -1) >= 0;
        }
    }

    public bool HasSetGamertag
    {
        get
        {
            return PlayerPrefs.GetInt("SetGamertag", -1) >= 0;
        }
    }

    public bool HasSetPassword
    {
        get
        {
            return PlayerPrefs.GetInt("SetPassword", -1) >= 0;
        }
    }

    public void CheckForAnonymousAccount(Action proceedToMenuCallback, bool isLoggingOut = false)
    {
        proceedToMenuCallback();
    }

    /// <summary>
    /// Passes the callback on only when CheckLoggedIn succeeds; otherwise the callback never runs
    /// and only the login error is shown.
    /// </summary>
    public void CheckForAnonymousAccountIfLoggedIn(Action proceedToMenuCallback, GameObject loginErrorMenu = null, bool isLoggingOut = false)
    {
        if (CheckLoggedIn(loginErrorMenu) == true)
        {
            CheckForAnonymousAccount(proceedToMenuCallback, isLoggingOut);
        }
    }

    /// <summary>
    /// Shows the given menu on top of the main canvas, or a generic error popup when none is given,
    /// and returns the login state in both cases.
    /// </summary>
    public bool CheckLoggedIn(GameObject loginErrorMenu = null)
    {
        bool loggedIn = LoginManager.IsLoggedIn;
        if (loggedIn == false)
        {
            if (loginErrorMenu != null)
            {
                UIElementSpawner.CreateElementRenderedOnTop(loginErrorMenu, UICanvasType.Main);
            }
            else
            {
                UIConfirmMenu.CreateErrorPopup("You must login to access this menu");
            }
        }

        return loggedIn;
    }

    private void CreateWarningMessage(Action callback)
    {
        bool gamertag = HasSetGamertag;
        bool password = HasSetPassword;
        bool email = HasSetEmail;
        this._callback += callback;

        // With nothing set, a fixed recommendation replaces the list of missing items.
        if ((gamertag == false) && (password == false) && (email == false))
        {
            if (_isLoggingOut == true)
            {
                CreateWarningMessagePopup("We recommend you setup a user account before logging out or you will lose data.", callback);
            }
            else
            {
                CreateWarningMessagePopup("We recommend you setup your user account before making purchases or you may lose data", callback);
            }
        }
        else // Show whatever info they are missing
        {
            // Example: password and gamertag missing but email set gives "...please set your
            // Password and Gamertag." Password and email missing gives "...please set your
            // Password and Email."
            string message = "To ensure access to your account please set your";

            int Count = 0;

            if (password == false)
            {
                message += " Password";
                Count++;
            }

            if (gamertag == false)
            {
                if (Count == 0)
                {
                    message += " Gamertag";
                }
                else
                {
                    // The comma is used only when email is also missing, so that " and Email"
                    // closes the list, as in "Password, Gamertag and Email".
                    if (email == false)
                    {
                        message += ", Gamertag";
                    }
                    else
                    {
                        message += " and Gamertag";
                    }
                }
                Count++;
            }

            if (email == false)
            {
                if (Count == 0)
                {
                    message += " Email";
                }
                else
                {
                    message += " and Email";
                }
            }

            message += PERIOD;

            CreateWarningMessagePopup(message, callback);

        }
    }

    /// <summary>
    /// The "Edit Account" choice is paired with ShowUpdateAccountMenu. The callback goes either
    /// with the "Logout" choice or as the second choice of the two-option popup.
    /// </summary>
    private void CreateWarningMessagePopup(string message, Action callBack)
    {
        if (_isLoggingOut == true)
        {
            UIConfirmMenu.CreateThreeOptionsPopup(message, ShowUpdateAccountMenu, null,
                            "Edit Account", callBack,
                            "Logout");
        }
        else
        {

            UIConfirmMenu.CreateTwoOptionsPopup(message, ShowUpdateAccountMenu, callBack,
                             "Edit Account");
        }
    }

    private void ShowUpdateAccountMenu()
    {
    }

    /// <summary>
    /// Runs the collected callbacks when all three items are set. Otherwise it shows the warning
    /// again with the items that are still missing.
    /// </summary>
    private void UpdatedAccount()
    {
        //check account
        if (CheckAccount())
        {
            if (_callback != null)
            {
                _callback();             
            }
        }
        else
        {
            CreateWarningMessage(_callback);
        }
    }

    /// <summary>
    /// Cleras the account warning player preferences (called when user logs out)
    /// </summary>
    public void ClearAccountWarningPreferences()
    {
        PlayerPrefs.DeleteKey("SetEmail");
        PlayerPrefs.DeleteKey("SetPassword");
        PlayerPrefs.DeleteKey("SetGamertag");
        PlayerPrefs.DeleteKey("AnonymousUser");
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Sets the player pref that they have set a password
    /// </summary>
    public void PasswordSet()
    {
        // Any value of 0 or more counts as set for the Has properties; 0 is the value written.
        PlayerPrefs.SetInt("SetPassword", 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Sets the player pref that they have set a email
    /// </summary>
    public void EmailSet()
    {
        PlayerPrefs.SetInt("SetEmail", 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Sets the player pref that they have set a gamertag
    /// </summary>
    public void GamertagSet()
    {
        PlayerPrefs.SetInt("SetGamertag", 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Check account to see if we have set password, gamertag and email for this player.  If we have, call success callback.
    /// If not, show account warning again with missing data
    /// </summary>
    /// <returns>True/False</returns>
    public bool CheckAccount()
    {
        //if we have set eveything,
        if (HasSetGamertag == true && HasSetPassword == true && HasSetEmail == true)
        {
            // After this clear, all three Has properties read false again, so a second call to
            // CheckAccount returns false.
            ClearAccountWarningPreferences(); //need to clear so they dont get this screen again
            return true;
        }

        return false;
    }

    /// <summary>
    /// Deletes the same four keys as ClearAccountWarningPreferences, including the anonymous user
    /// key.
    /// </summary>
    private void HandlerUserLogout()
    {
        PlayerPrefs.DeleteKey("SetEmail");
        PlayerPrefs.DeleteKey("SetPassword");
        PlayerPrefs.DeleteKey("SetGamertag");
        PlayerPrefs.DeleteKey("AnonymousUser");
        PlayerPrefs.Save();
    }
}
