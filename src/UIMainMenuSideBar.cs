/*
 * Slide-out side bar with tabs, opened statically through the last instance to run Awake and
 * toggled by its open and close buttons. Opening slides the content to x 0, fades the dimmer in
 * and flips the arrow; closing reverses all three over the same duration. The profile tab shows
 * the local user's data directly. For another player it starts three fetches (stats, display name,
 * custom data), counts each success, and populates the page once all three report. Any failure
 * removes every fetch subscription and shows an error.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

using ObmeLor.Common;

public class UIMainMenuSideBar : UIBaseComponentController
{
    /// <summary>
    /// Matches the three items counted by the remote profile fetch; the display name counts even
    /// when it is already known and not fetched.
    /// </summary>
    private const int PROFILE_ITEMS_TO_LOAD = 3;
    private const string PLAYFAB_ID_KEY = "playfabId";
    private const string USER_STATS_KEY = "userStats";

    private static UIMainMenuSideBar _instance;

    [SerializeField]
    private UITabController _sideBarTabController;
    [SerializeField]
    private UIProfilePage _profilePage;
    [SerializeField]
    private Button _openButton;
    [SerializeField]
    private Button _closeButton;
    [SerializeField]
    private RectTransform _content;
    [SerializeField]
    private Image _dimmer;
    [SerializeField]
    private float _closedXOffset;
    [SerializeField]
    private float _openCloseDuration;
    [SerializeField]
    private UIFlippable _arrowFlip;

    /// <summary>
    /// The dimmer's prefab colour, captured in Awake before the dimmer is made clear and used as
    /// the faded-in target.
    /// </summary>
    private Color _dimmerColor;
    private int _profileItemsLoaded;
    private Dictionary<Enums.UserStat, int> _userStats;
    private string _displayName;
    private AccountIconProfile _accountIcon;
    private string _playfabId;
    /// <summary>
    /// Tracks whether the bar is open; the static Open methods set it directly, while
    /// ToggleOpenClosed flips it after acting.
    /// </summary>
    private bool _isOn;


    public static void Open(Enums.SideBarTab tabToOpen = Enums.SideBarTab.Profile)
    {
        if(_instance != null)
        {
            // Set before LocalOpen so the next button click closes the bar.
            _instance._isOn = true;
            _instance.LocalOpen(tabToOpen);
        }
    }

    public static void Open(string playfabId, string displayName = "")
    {
        if(_instance != null)
        {
            _instance._isOn = true;
            _instance.LocalOpen(Enums.SideBarTab.Profile, playfabId, displayName);
        }
    }

    private void Awake()
    {
        _instance = this;

        _dimmerColor = _dimmer.color;
        _dimmer.color = Color.clear;

        _openButton.onClick.AddListener(ToggleOpenClosed);
        _closeButton.onClick.AddListener(ToggleOpenClosed);
    }

    private void Start()
    {
        // Places the content at the closed offset so the bar begins closed.
        _content.UpdateX(_closedXOffset);
    }

    private void ToggleOpenClosed()
    {
        if(_isOn)
        {
            Close();
        }
        else
        {
            LocalOpen();
            EventTrackingManager.SendUIButtonEvent("SideBar");
        }

        // Flipped after the branch, so the branch reads the state from before the click.
        _isOn = !_isOn;
    }

    private void Close()
    {
        DisableRaycastBlocking();
        DisableUserInteraction();
        SlideContent(false);
        FadeDimmer(false);
        // FlipArrow toggles the arrow, so opening and closing each reverse it once.
        FlipArrow();
    }

    private void FadeDimmer(bool shouldDisplay)
    {
        // Opening fades from Color.clear to the stored colour, and closing fades back to clear.
        Color fromColor = shouldDisplay ? Color.clear : _dimmerColor;
        Color toColor = shouldDisplay ? _dimmerColor : Color.clear;

        StartCoroutine(_dimmer.LerpToColorFromColor(fromColor, toColor, _openCloseDuration));
    }

    private void SlideContent(bool shouldDisplay)
    {
        // X 0 is the open position, and _closedXOffset is the closed one.
        StartCoroutine(_content.LerpToX(shouldDisplay ? 0.0f : _closedXOffset, _openCloseDuration));
    }

    private void FlipArrow()
    {
        _arrowFlip.horizontal = !_arrowFlip.horizontal;
    }

    private void LocalOpen(Enums.SideBarTab tabToOpen = Enums.SideBarTab.Profile, string playfabId = "", string displayName = "")
    {
        EnableUserInteraction();
        EnableRaycastBlocking();
        SlideContent(true);
        FadeDimmer(true);
        FlipArrow();

        // Cached before the branch below so it compares against the resolved display name.
        CacheUserInfo(playfabId, displayName);
        _sideBarTabController.DisplayTabAtIndex((int)tabToOpen);

        switch(tabToOpen)
        {
            case Enums.SideBarTab.Profile:
                // The local user is recognised by gamer tag; a remote player keeps the display
                // name passed to Open, which may be empty, and is fetched remotely.
                if(_displayName == UserManager.CurrentUser.GamerTag)
                {
                    _profilePage.Populate(_displayName, UserStatisticsManager.UserStatistics, LoadoutManager.Instance.EquippedAccountIcon);
                }
                else
                {
                    FetchRemotePlayersProfileInformation();
                }
                break;
            default:
            break;
        }
    }

    private void CacheUserInfo(string playfabId, string displayName)
    {
        // An empty id or the local user's own id resolves to the local user, and the passed
        // display name is replaced with the gamer tag.
        if(string.IsNullOrEmpty(playfabId) || playfabId == UserManager.CurrentUser.UserId)
        {
            playfabId = UserManager.CurrentUser.UserId;
            displayName = UserManager.CurrentUser.GamerTag;
        }

        _profilePage.PlayfabId = playfabId;
        _displayName = displayName;
    }

    private void FetchRemotePlayersProfileInformation()
    {
        NetworkProgressIndicator.ShowIndicator(this, "Communicating with the server...");
        // Reset before the three fetches start, because any of them can complete and count up.
        _profileItemsLoaded = 0;
        FetchUserStats();
        TryFetchDisplayName();
        FetchUserData();
    }

    private void FetchUserStats()
    {
        CloudCodeManager.RunCloudScriptFailed += FetchUserProfileDataFailed;
        CloudCodeManager.RunCloudScriptSucceeded += HandleRunCloudScriptSucceeded;
        CloudCodeManager.FetchUserStatistics(_profilePage.PlayfabId);
    }

    private void HandleRunCloudScriptSucceeded(Enums.CloudCodeFunctionNames functionName, string results)
    {
        if(functionName == Enums.CloudCodeFunctionNames.FetchUserStatistics)
        {
            // Set only on full success; a missing key, a different id or a failed conversion falls
            // through to the failure path.
            bool stats = false;
            // This handler receives every cloud script success, so it only detaches once the
            // FetchUserStatistics name matches.
            CleanupUserStatsFetch();

            Dictionary<string, object> resultsAsDict = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>>(results);
            // The reply must carry the same player id as the page; otherwise it is treated as a
            // failure.
            if(resultsAsDict.ContainsKey(PLAYFAB_ID_KEY) && (string)resultsAsDict[PLAYFAB_ID_KEY] == _profilePage.PlayfabId &&
               resultsAsDict.ContainsKey(USER_STATS_KEY))
            {
                Dictionary<string, object> userStatsResults = resultsAsDict[USER_STATS_KEY] as Dictionary<string, object>;
                if(userStatsResults != null)
                {
                    Dictionary<Enums.UserStat, int> convertedStats = PlayFabUtils.MakePlayfabUserStatsDictionaryFriendly(userStatsResults);
                    if(convertedStats != null)
                    {
                        _userStats = convertedStats;
                        _profileItemsLoaded++;
                        stats = true;
                        CheckProfileItemsLoaded();
                    }
                }
            }

            if(!stats)
            {
                FetchUserProfileDataFailed("Player Stats Error");
            }
        }
    }

    private void TryFetchDisplayName()
    {
        // A display name passed to Open skips the fetch and counts as loaded at once.
        if(string.IsNullOrEmpty(_displayName))
        {
            UserManager.RemotePlayerDisplayNameFetchSucceeded += HandleDisplayNameFetchSucceeded;
            UserManager.DisplayNameFetchFailed += FetchUserProfileDataFailed;
            UserManager.FetchDisplayName(_profilePage.PlayfabId);
        }
        else
        {
            _profileItemsLoaded++;
            CheckProfileItemsLoaded();
        }
    }

    private void HandleDisplayNameFetchSucceeded(string displayName)
    {
        CleanupDisplayNameFetch();
        _displayName = displayName;
        _profileItemsLoaded++;
        CheckProfileItemsLoaded();
    }

    private void FetchUserData()
    {
        UserManager.CustomDataFetchSucceeded += HandleDataFetchSucceeded;
        UserManager.CustomDataFetchFailed += FetchUserProfileDataFailed;
        List<string> playerDataKeysToGet = new List<string>();
        playerDataKeysToGet.Add("equippedAccountIcon");
        UserManager.FetchUserCustomData(_profilePage.PlayfabId, playerDataKeysToGet);
    }

    private void HandleDataFetchSucceeded(Dictionary<string, string> playerData)
    {
        bool data = false;
        CleanupDataFetch();

        // As with stats, the data must carry a PFID equal to the page's id and an
        // equippedAccountIcon key; an icon id with no profile also counts as failure.
        if(playerData.ContainsKey("PFID") && playerData["PFID"] == _profilePage.PlayfabId &&
            playerData.ContainsKey("equippedAccountIcon"))
        {
            AccountIconProfile accountIconProfile = ProfileManager.Instance.GetAccountIconProfile(playerData["equippedAccountIcon"]);
            if(accountIconProfile != null)
            {
                _accountIcon = accountIconProfile;
                data = true;
                _profileItemsLoaded++;
                CheckProfileItemsLoaded();
            }
        }

        if(!data)
        {
            FetchUserProfileDataFailed("Player Custom Data Error");
        }
    }

    private void CheckProfileItemsLoaded()
    {
        // For example, stats and icon loaded with the name already known gives 3, which reaches
        // the target and populates the page.
        if(_profileItemsLoaded >= PROFILE_ITEMS_TO_LOAD)
        {
            NetworkProgressIndicator.DismissIndicator(this);
            _profilePage.Populate(_displayName, _userStats, _accountIcon);
        }
    }

    private void CleanupUserStatsFetch()
    {
        CloudCodeManager.RunCloudScriptFailed -= FetchUserProfileDataFailed;
        CloudCodeManager.RunCloudScriptSucceeded -= HandleRunCloudScriptSucceeded;
    }

    private void CleanupDisplayNameFetch()
    {
        UserManager.RemotePlayerDisplayNameFetchSucceeded -= HandleDisplayNameFetchSucceeded;
        UserManager.DisplayNameFetchFailed -= FetchUserProfileDataFailed;
    }

    private void CleanupDataFetch()
    {
        UserManager.CustomDataFetchSucceeded -= HandleDataFetchSucceeded;
        UserManager.CustomDataFetchFailed -= FetchUserProfileDataFailed;
    }

    private void FetchUserProfileDataFailed(string error)
    {
        NetworkProgressIndicator.DismissIndicator(this);
        // All three cleanups run, so no pending fetch can still count up or report another failure
        // after the error popup.
        CleanupUserStatsFetch();
        CleanupDisplayNameFetch();
        CleanupDataFetch();

        // Close is the popup's callback, so dismissing the error slides the bar shut.
        UIConfirmMenu.CreateErrorPopup("Failed to fetch profile for user. - " + error, Close, "Ok");
    }
}
