/*
 * Collects pending weekly-challenge rewards in static fields and shows them once in a rewards
 * popup. AwardWeeklyChallenge fills the pending state according to the player's position.
 * HandleWeeklyChallengeRewardSuccessful records the rewarded week on the local player stats and
 * calls ShowMainMenuPopup, which builds the popup and then clears the pending state.
 */
using System.Collections.Generic;

public static class AwardsManager
{
	private const string AWARD_POPUP_NAME = "33.10.1_Popup_ChestReward";

    private const string TITLE = "You have rewards waiting for you!";
    private const string GOLD_BOOST_LABEL = "bt001";
	private const string KEY_LABEL = "ky000";
	private const string COINS = "Coins";
	private const string KEYS = "Keys";
	private const string SOFT_CURRENCY_ICON = "softCurrency";
	private const string HARD_CURRENCY_ICON = "key";
	
	private const int WEEKLY_CHALLENGE_COINS = 100;
	private const int WEEKLY_CHALLENGE_KEYS = 1;
	
	private static Dictionary<string, int> _labelsAwarded = new Dictionary<string, int>();
    private static bool _hasAwardedCoins                  = false;
    private static int _coinsAwarded                      = 0;
    private static bool _hasAwardedKeys                   = false;
    private static int _keysAwarded                       = 0;
	
	private static int _previousWeekId = -1;
	
	public static void CheckForWeeklyChallengeAwards()
	{
		// we always want to check the previous week for awards
		_previousWeekId = TimeManager.Instance.GetWeeklyId() - 1;
		
		// Week ids wrap around: if the current id is 0, the previous week becomes 52 instead of
		// -1.
		_previousWeekId = _previousWeekId < 0 ? 52 : _previousWeekId;
		
	}
	
	private static void HandleWeeklyChallengeRewardSuccessful(string data = null)
	{
		Logger.Debug("Rewarded for weekly challenge");
        PlayerInfoManager.Instance.LocalPlayerStats.WeeklyId = _previousWeekId;

        ShowMainMenuPopup();
	}
	
	private static bool AwardWeeklyChallenge(int position)
	{

		// Positions up to 10 earn 1 key, 11 to 20 earn one gold boost label, and 21 to 30 earn 100
		// coins. Later positions earn nothing, but true is still returned.
		if (position <= 10)
		{
			_hasAwardedKeys = true;
            _keysAwarded = WEEKLY_CHALLENGE_KEYS;
		}
		else if (position <= 20)
		{
			// Dictionary.Add throws if this label is already pending, so a second award in this
			// tier needs a ResetRewards call in between.
			_labelsAwarded.Add(GOLD_BOOST_LABEL,1);
		}
		else if (position <= 30)
		{
			_hasAwardedCoins = true;
            _coinsAwarded = WEEKLY_CHALLENGE_COINS;
		}
		
        return true;
	}

    public static void ShowMainMenuPopup()
	{
        // With nothing pending, no popup is created and the state is left as it is.
        if (_labelsAwarded.Count > 0 || _hasAwardedKeys || _hasAwardedCoins)
        {
            GenericAwardsPopup rewardsPopup = GenericAwardsPopup.CreateAwardsPopup(TITLE, string.Empty, _labelsAwarded);
            
            if (_hasAwardedCoins)
                rewardsPopup.AddAward(COINS, "GUI/Icons/RewardIcons/" + SOFT_CURRENCY_ICON, _coinsAwarded);
            
            if (_hasAwardedKeys)
                rewardsPopup.AddAward(KEYS, "GUI/Icons/RewardIcons/" + HARD_CURRENCY_ICON, _keysAwarded);

            // ResetRewards assigns a new dictionary instead of clearing this one, so the
            // dictionary passed to the popup keeps its entries.
            ResetRewards();
        }

    }

    private static void ResetRewards()
    {
        _labelsAwarded = new Dictionary<string, int>();

        _hasAwardedCoins = false;
        _hasAwardedKeys = false;
        _coinsAwarded = 0;
        _keysAwarded = 0;
    }
}
