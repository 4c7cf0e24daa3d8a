/*
 * Writes a player's profile stats into serialized text fields and switches between a loading label
 * and the stats grid. SetLoadingProfile hides the grid, SetName sets the heading, and Populate
 * shows the grid and fills the fields. A null profile leaves the display as it was. Subclasses can
 * override Populate and call it through base.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerStatsDisplay : MonoBehaviour 
{
    private const string RATIO_FORMAT = "{0}:{1}";
    /// <summary>
    /// A custom format with zero placeholders pads to seven digits and uses the current culture's
    /// group separator, so 1234 becomes 0,001,234.
    /// </summary>
    private const string TOTAL_KILLS_FORMAT = "0,000,000";
    private const string PERCENT_FORMAT = "{0}%";
    private const string DEFAULT_FORMAT = "{0}";
    private const string GAMERTAG_SUFFIX = " Profile";

    //---Serialized Private Variables---//
    [SerializeField]
    private Text _gamerTagText;
    [SerializeField]
    private Text _playerDescriptionText;
    [SerializeField]
    private Text _killDeathRationText;
    [SerializeField]
    private Text _totalKillsText;
    [SerializeField]
    private Text _levelText;
    [SerializeField]
    private Text _winRatioText;
    [SerializeField]
    private Text _highestKillStreakText;
    [SerializeField]
    private Text _averageKillStreakText;
    [SerializeField]
    private Text _flagCapturesText;
    [SerializeField]
    private Text _oliverPercentText;
    [SerializeField]
    private Image _oliverBar;
    [SerializeField]
    private Text _riggsPercentText;
    [SerializeField]
    private Image _riggsBar;
    [SerializeField]
    private Text _astoriaPercentText;
    [SerializeField]
    private Image _astoriaBar;
    [SerializeField]
    private Text _wilPercentText;
    [SerializeField]
    private Image _wilBar;
    [SerializeField]
    private Text _mostUsedAbilityText;
    [SerializeField]
    private Text _tauntedCountText;
    [SerializeField]
    private Text _mostUsedKillCoinConsumableText;
    [SerializeField]
    private Text _killCoinsGatheredText;
    [SerializeField]
    private Text _killCoinsSpentText;
    [SerializeField]
    private Text _bestWeaponText;
    [SerializeField]
    private Text _itemsOwnedPercentText;
    [SerializeField]
    private Image _itemsOwnedBar;
    [SerializeField]
    private Text _achievementsEarnedPercentText;
    [SerializeField]
    private Image _achievementsEarnedBar;
    [SerializeField]
    private Text _loadingText;
    [SerializeField]
    private GameObject _statsGridObject;


    //---PUBLIC METHODS---//
    public virtual void Populate(PlayerStatsProfile profile)
    {
        if (profile == null) { return; }

        _statsGridObject.TrySetActive(true);
        // Populate works without a loading label, but SetLoadingProfile calls it directly.
        if (_loadingText != null)
        {
            _loadingText.TrySetGameObjectActive(false);
        }

        // Uses the same heading format as SetName, so a name set earlier is replaced by the
        // profile's gamer tag.
        _gamerTagText.text = profile.GamerTag + GAMERTAG_SUFFIX;
        _playerDescriptionText.text = profile.Description;
        _killDeathRationText.text = (profile.TotalKills / profile.TotalDeaths).ToString();
        _totalKillsText.text = profile.TotalKills.ToString(TOTAL_KILLS_FORMAT);
        _levelText.text = profile.PlayerLevel.ToString();
        _winRatioText.text = (profile.GamesWon / profile.GamesLost).ToString();
        _highestKillStreakText.text = profile.HighestKillStreak.ToString(TOTAL_KILLS_FORMAT);
        _flagCapturesText.text = profile.FlagCaptureTotal.ToString();
        _tauntedCountText.text = profile.TauntedCount.ToString(TOTAL_KILLS_FORMAT);

        // These three fields always get fixed text rather than profile values.
        _mostUsedAbilityText.text = "N/A";
        _bestWeaponText.text = "N/A";
        _mostUsedKillCoinConsumableText.text = "N/A";
    }

    public void SetName(string name)
    {
        _gamerTagText.text = name + GAMERTAG_SUFFIX;
    }

    public void SetLoadingProfile()
    {
        // PlayerProfileMenu calls this before filling the stats. The grid stays hidden until
        // Populate receives a non-null profile.
        _statsGridObject.TrySetActive(false);
        _loadingText.TrySetGameObjectActive(true);
    }
}
