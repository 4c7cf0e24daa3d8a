/*
 * Shows the gold and experience earned after a match. CreatePopup spawns the popup, keeps it in a
 * static field and runs Setup, which hides it, wires the home button and stores the gold reward.
 * ShowPopup later reveals that stored instance and starts filling it. The XP bar animates within
 * the level the player held before the match, while coroutines count text labels up from a start
 * value to a target over _fillTime seconds. The home button leaves the game only once, guarded by
 * _leftGame.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UIMatchEndRewardsPopup : UIBaseComponentController {
    [SerializeField]
    private Button _home;
    [SerializeField]
    private Text _softCurrencyEarned;
    [SerializeField]
    private Text _experienceEarned;
    [SerializeField]
    private Text _xpBarAmount;
    [SerializeField]
    private Text _xpBarNextLevelAmount;
    [SerializeField]
    private Text _accountLevel;
    [SerializeField]
    private Text _gamerTag;
    [SerializeField]
    private UICutoffBar _xpBar;
    [SerializeField]
    private Text _adWarning;

    private bool _leftGame;
    private int _goldReward;
    /// <summary>
    /// Duration in seconds, shared by the bar interpolation and every count-up.
    /// </summary>
    private float _fillTime = 2f;
    /// <summary>
    /// Holds the popup from the last CreatePopup call; ShowPopup depends on it, and a later
    /// CreatePopup replaces it.
    /// </summary>
    private static UIMatchEndRewardsPopup _matchEndRewardPopup;
    private static ResourcesPrefab _matchEndRewardPrefab = new ResourcesPrefab("GUI/UI_MatchEndRewardsPopup", false);

    public static void CreatePopup(int rewardResults) {
        _matchEndRewardPopup = UIElementSpawner.CreateElementRenderedOnTop(_matchEndRewardPrefab.Prefab, UICanvasType.Popup, string.Empty).GetComponent<UIMatchEndRewardsPopup>();
        _matchEndRewardPopup.Setup(rewardResults);
    }

    public static void ShowPopup() {
        if (_matchEndRewardPopup != null) {
            _matchEndRewardPopup.ShowAndEnableInteractionAndRaycasts();
            _matchEndRewardPopup.FillRewardValues();
        } else {
            Debug.LogWarning("MatchEndRewardPopup is Null. Creating default popup");
            // The fallback popup shows zero gold.
            CreatePopup(0);
            _matchEndRewardPopup.ShowAndEnableInteractionAndRaycasts();
            _matchEndRewardPopup.FillRewardValues();
        }
    }

    private void Setup(int currencyReward) {
        // Starts hidden so it can be created early with the reward and revealed only by ShowPopup.
        HideAndDisableInteractionAndRaycasts();
        _home.onClick.AddListener(LeaveGameCleanly);
        _gamerTag.text = UserManager.CurrentUser.GamerTag;
        // The level shown comes from pre-match experience, so it stays the old level even after a
        // level-up.
        _accountLevel.text = ExperienceManager.LevelForExperience
            (ExperienceManager.PreviousPlayerExperience).ToString();
        _goldReward = currencyReward;

        if (AdManager.ShouldShowAd()) {
            // Enabled only here; otherwise the label keeps whatever state the prefab gives it.
            _adWarning.enabled = true;
        }
    }

    public void FillRewardValues() {
        // At or above LevelCap the bar is drawn full with MAX LEVEL text, and no next-level
        // threshold is computed.
        if (ExperienceManager.LevelForExperience(ExperienceManager.PreviousPlayerExperience) < ExperienceManager.LevelCap) {
            FillXPBar();
        }
        else {
            ShowMaxLevel();
        }

        FillNumberValues();
    }

    private void FillXPBar() {
        int previousLevelCap = ExperienceManager.ExperienceForLevel(ExperienceManager.LevelForExperience
            (ExperienceManager.PreviousPlayerExperience));
        int levelUpCap = ExperienceManager.ExperienceForLevel(ExperienceManager.LevelForExperience
            (ExperienceManager.PreviousPlayerExperience) + 1);
        int levelUpDifference = levelUpCap - previousLevelCap;
        int previousProgress = ExperienceManager.PreviousPlayerExperience - previousLevelCap;
        // Progress is measured from the start of the previous level and clamped to the level span.
        // Example: thresholds at 100 and 300, previous XP 150, current XP 350. That gives a span
        // of 200, previous progress 50, and current progress 250 clamped to 200, so the bar goes
        // from 0.25 to 1.0 and the label counts from 50 to 200.
        int currentProgress = Mathf.Clamp(ExperienceManager.PlayerExperience - previousLevelCap, 0, levelUpDifference);
        _xpBarNextLevelAmount.text = "/" + levelUpDifference;

        float previousLevel = (float)previousProgress / levelUpDifference;
        float currentLevel = (float)currentProgress / levelUpDifference;
        _xpBar.InterpolateBar(previousLevel, currentLevel, _fillTime);
        StartCoroutine(CountUp(_xpBarAmount, previousProgress, currentProgress));
    }

     private void ShowMaxLevel() {
        _xpBar.SetToPercent(1);
        _xpBarAmount.text = "MAX ";
        _xpBarNextLevelAmount.text = " LEVEL";
    }

    private void FillNumberValues() {
        StartCoroutine(CountUp(_softCurrencyEarned, 0, _goldReward));
        StartCoroutine(CountUp(_experienceEarned, 0, ExperienceManager.PlayerExperience - ExperienceManager.PreviousPlayerExperience));
    }

    private IEnumerator CountUp(Text textLabel, int start, int target) {
        int value = start;
        float timer = 0;

        while (timer < _fillTime) {
            float progress = timer / _fillTime;
            // The cast truncates the lerped value, so the label trails slightly and only lands
            // exactly after the loop.
            value = (int)Mathf.Lerp(start, target, progress);
            textLabel.text = value.ToString();
            // Yielding before advancing the timer means the first frame shows the start value.
            yield return null;
            timer += Time.deltaTime;
        }

        // The loop exits before progress reaches 1, so the exact target is written here.
        value = target;
        textLabel.text = value.ToString();
    }

    private void LeaveGameCleanly() {
        // Repeated home clicks leave only once, because the flag is set after the first leave.
        if (!_leftGame) {
            HideAndDisableInteractionAndRaycasts();
            BBLGameManager.Instance.SetGameState(ObmeLorEngine.Core.Enums.GameState.Spectate);
            BBLGameManager.Instance.LeaveGame(true);
            _leftGame = true;
        }
    }
}
