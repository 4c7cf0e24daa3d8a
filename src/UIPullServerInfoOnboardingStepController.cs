/*
 * Onboarding step that fills a loading bar as server and profile data arrive and moves on when
 * account setup decides the next step. Ten success events each add 0.1 to the bar, an empty
 * display name redirects to the username step, and a processed account version update loads the
 * main menu. Every subscription made in Awake is removed in OnDestroy.
 */
using UnityEngine;

public class UIPullServerInfoOnboardingStepController : UIOnboardingStepController
{
    [SerializeField]
    private UICutoffBar _loadingBar;

    /// <summary>
    /// Running total that is never reset; with each of the ten events firing once it reaches about
    /// 1.
    /// </summary>
    private float _loadingBarProgress;


    private void Awake()
    {
        LoginManager.UserLoginSucceeded += UpdateLoadingBar;
        ConfigDataManager.FetchConfigDataSucceeded += UpdateLoadingBar;
        UserManager.CustomDataFetchSucceeded += UpdateLoadingBar;
        UserManager.CustomReadOnlyDataFetchSucceeded += UpdateLoadingBar;
        UserManager.UserPropertiesFilled += UpdateLoadingBar;
        // This event carries the display name, so it has its own handler instead of the bar
        // update.
        UserManager.DisplayNameFetchSucceeded += HandleDisplayNameFetchSucceeded;
        GameItemManager.Instance.GameItemsPopulated += UpdateLoadingBar;
        UserInventoryManager.FetchInventorySucceeded += UpdateLoadingBar;
        ProfileManager.Instance.LoadProfilesCompleted += UpdateLoadingBar;
        CharacterManager.FetchUsersCharactersSucceeded += UpdateLoadingBar;
        NetworkVersionChecker.LocalVersionMatchesNetwork += UpdateLoadingBar;
        PlayerAccountUpdateManager.PlayerAccountVersionUpdateProcessed += LoadWelcomeScreen;
    }


    private void LoadWelcomeScreen()
    {
        SceneLoader.LoadMainMenu();
    }


    private void HandleDisplayNameFetchSucceeded(string displayName)
    {
        // A null or empty name sends onboarding to choosing a username; otherwise nothing happens
        // here.
        if (string.IsNullOrEmpty(displayName))
        {
            RaiseResolvedToStep(Enums.OnboardingStep.ChooseUsername);
        }
    }


    private void UpdateLoadingBar()
    {
        // The parameterless overload lets the same method name serve events with and without an
        // argument.
        UpdateLoadingBar(null);
    }

    private void UpdateLoadingBar(object notUsed = null)
    {
        _loadingBarProgress += 0.1f;
        _loadingBar.SetToPercent(_loadingBarProgress);
    }


    private void OnDestroy()
    {
        // These events are static or on singletons, so without these removals they would keep
        // calling into this component after it is destroyed.
        LoginManager.UserLoginSucceeded -= UpdateLoadingBar;
        ConfigDataManager.FetchConfigDataSucceeded -= UpdateLoadingBar;
        UserManager.CustomDataFetchSucceeded -= UpdateLoadingBar;
        UserManager.CustomReadOnlyDataFetchSucceeded -= UpdateLoadingBar;
        UserManager.UserPropertiesFilled -= UpdateLoadingBar;
        UserManager.DisplayNameFetchSucceeded -= HandleDisplayNameFetchSucceeded;
        GameItemManager.Instance.GameItemsPopulated -= UpdateLoadingBar;
        UserInventoryManager.FetchInventorySucceeded -= UpdateLoadingBar;
        ProfileManager.Instance.LoadProfilesCompleted -= UpdateLoadingBar;
        CharacterManager.FetchUsersCharactersSucceeded -= UpdateLoadingBar;
        NetworkVersionChecker.LocalVersionMatchesNetwork -= UpdateLoadingBar;
        PlayerAccountUpdateManager.PlayerAccountVersionUpdateProcessed -= LoadWelcomeScreen;
    }
}
