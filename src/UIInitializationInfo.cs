/*
 * Shows a checklist of start-up loading steps, appending COMPLETE to each status label when the
 * matching manager raises its success event. Awake hides the panel and subscribes all nine
 * handlers. Each handler unsubscribes itself on its first call, so a label gets the suffix at most
 * once, and OnDestroy removes any handler that never fired. The panel becomes visible only when
 * user properties are filled, so steps that finish earlier update hidden labels that already show
 * as done when it appears.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIInitializationInfo : UIBaseComponentController
{
    /// <summary>
    /// Appended to the label's current text, so a label reading "Login" becomes "Login COMPLETE!".
    /// </summary>
    private const string COMPLETE = " COMPLETE!";
    private const string PREFAB_NAME = "UI_InitializationInfo";

    [SerializeField]
    private Text _loginStatus;
    [SerializeField]
    private Text _configDataStatus;
    [SerializeField]
    private Text _userCustomDataStatus;
    [SerializeField]
    private Text _userPropertiesStatus;
    [SerializeField]
    private Text _gameItemsStatus;
    [SerializeField]
    private Text _userInventoryStatus;
    [SerializeField]
    private Text _profilesStatus;
    [SerializeField]
    private Text _charactersStatus;
    [SerializeField]
    private Text _versionCheckStatus;


    private static ResourcesPrefab _initializationPrefab = new ResourcesPrefab("GUI/UI_InitializationInfo");
    public static void CreatePopup()
    {
        UIElementSpawner.CreateElementRenderedOnTop(_initializationPrefab.Prefab, UICanvasType.Main);
    }

    private void Awake()
    {
        // Hidden before subscribing; only UserPropertiesFilled shows it again.
        Hide();

        LoginManager.UserLoginSucceeded += UserLoginSucceeded;
        ConfigDataManager.FetchConfigDataSucceeded += FetchConfigDataSucceeded;
        UserManager.CustomDataFetchSucceeded += CustomDataFetchSucceeded;
        UserManager.UserPropertiesFilled += UserPropertiesFilled;
        // These two are instance events reached through the managers' Instance properties, and
        // OnDestroy reaches them the same way to unsubscribe.
        GameItemManager.Instance.GameItemsPopulated += GameItemsPopulated;
        UserInventoryManager.FetchInventorySucceeded += FetchInventorySucceeded;
        ProfileManager.Instance.LoadProfilesCompleted += LoadProfilesCompleted;
        CharacterManager.FetchUsersCharactersSucceeded += LoadCharactersCompleted;
        NetworkVersionChecker.LocalVersionMatchesNetwork += LocalVersionChecksOut;
    }

    private void UserLoginSucceeded(string obj)
    {
        // Unsubscribing first makes each handler one-shot; every handler below follows the same
        // pattern.
        LoginManager.UserLoginSucceeded -= UserLoginSucceeded;
        _loginStatus.text += COMPLETE;
    }

    private void FetchConfigDataSucceeded()
    {
        ConfigDataManager.FetchConfigDataSucceeded -= FetchConfigDataSucceeded;
        _configDataStatus.text += COMPLETE;
    }

    private void CustomDataFetchSucceeded(object notUsed)
    {
        UserManager.CustomDataFetchSucceeded -= CustomDataFetchSucceeded;
        _userCustomDataStatus.text += COMPLETE;
    }

    private void UserPropertiesFilled()
    {
        UserManager.UserPropertiesFilled -= UserPropertiesFilled;
        // The only place the panel is shown, so it stays hidden until this step completes even if
        // other steps finish first.
        Show();
        _userPropertiesStatus.text += COMPLETE;
    }

    private void GameItemsPopulated(System.Collections.Generic.List<GameItem> obj)
    {
        GameItemManager.Instance.GameItemsPopulated -= GameItemsPopulated;
        _gameItemsStatus.text += COMPLETE;
    }

    private void FetchInventorySucceeded()
    {
        UserInventoryManager.FetchInventorySucceeded -= FetchInventorySucceeded;
        _userInventoryStatus.text += COMPLETE;
    }

    private void LoadProfilesCompleted()
    {
        ProfileManager.Instance.LoadProfilesCompleted -= LoadProfilesCompleted;
        _profilesStatus.text += COMPLETE;
    }

    private void LoadCharactersCompleted()
    {
        CharacterManager.FetchUsersCharactersSucceeded -= LoadCharactersCompleted;
        _charactersStatus.text += COMPLETE;
    }

    private void LocalVersionChecksOut()
    {
        NetworkVersionChecker.LocalVersionMatchesNetwork -= LocalVersionChecksOut;
        _versionCheckStatus.text += COMPLETE;
    }

    private void OnDestroy()
    {
        // Removing a handler that already unsubscribed itself does nothing, so removing all nine
        // again here does no harm.
        LoginManager.UserLoginSucceeded -= UserLoginSucceeded;
        ConfigDataManager.FetchConfigDataSucceeded -= FetchConfigDataSucceeded;
        UserManager.CustomDataFetchSucceeded -= CustomDataFetchSucceeded;
        UserManager.UserPropertiesFilled -= UserPropertiesFilled;
        GameItemManager.Instance.GameItemsPopulated -= GameItemsPopulated;
        UserInventoryManager.FetchInventorySucceeded -= FetchInventorySucceeded;
        ProfileManager.Instance.LoadProfilesCompleted -= LoadProfilesCompleted;
        CharacterManager.FetchUsersCharactersSucceeded -= LoadCharactersCompleted;
        NetworkVersionChecker.LocalVersionMatchesNetwork -= LocalVersionChecksOut;
    }
}
