/*
 * Counts player actions across matches and compares the running totals against per-category
 * achievement thresholds. Game events call the public Check methods, which read match stats from
 * PlayerInfoManager or raise counters in the saved progress object, then pass the value to
 * CheckAchievement. CheckAchievement queues the label of each threshold that has been reached. The
 * post result handlers take labels off that queue in order, then raise the awarded event and log
 * failures. Progress is restored from and written back to a string through the populate and
 * serialize methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ObmeLor.Common;
using ObmeLor.Common.Enums;


/// <summary>
/// Handles getting achievement data and checking achievement progress
/// </summary>
public class AchievementManager
{
    #region Constants

    /// <summary>
    /// ParseObjectData splits each entry on '=' into a label and an integer threshold; the '|' item
    /// delimiter is not used there.
    /// </summary>
    private const char ITEM_DELIMITER = '|';
    private const char KEY_VALUE_DELIMITER = '=';
    private const string KILL_LABEL = "achKill";
    private const string STREAKS_LABEL = "achStreaks";
    private const string DOUBLE_LABEL = "achDouble";
    private const string TRIPLE_LABEL = "achTriple";
    private const string EXCESSIVE_LABEL = "achExcessive";
    private const string BULLY_LABEL = "achBully";
    private const string IMMORTAL_LABEL = "achImmortal";
    private const string FLAG_LABEL = "achFlag";
    private const string TAUNT_LABEL = "achTaunt";
    private const string ABILITY_USE_LABEL = "achAbility";
    private const string CHALLENGE_LABEL = "achChallenge";
    private const string KILL_COIN_USER_LABEL = "achKillCoinUser";
    private const string KILL_COIN_KEEPER_LABEL = "achKillCoinKeeper";
    private const string MOST_VALUABLE_PLAYER_LABEL = "achMVP";
    private const string ACHIEVEMENT_EARNED_TEXT = "Achievement Earned: ";

    /// <summary>
    /// Public currency labels; RewardAchievementCurrency does not read them.
    /// </summary>
    public const string SOFT_CURRENCY_LABEL = "s";
    public const string HARD_CURRENCY_LABEL = "h";

    #endregion

    #region Private Variables

    private static AchievementManager _instance;

    /// <summary>
    /// Receives "Achievement Earned: " followed by the achievement title; subscribers attach
    /// through OnAchievementAwarded.
    /// </summary>
    private Action<string> _achievemntAwarded;

    /// <summary>
    /// Each dictionary maps an achievement label to the value that earns it, one dictionary per
    /// tracked category.
    /// </summary>
    private Dictionary<string, int> _killAchievements;
    private Dictionary<string, int> _highestKillStreakAchievements;
    private Dictionary<string, int> _numberOfKillStreaks;
    private Dictionary<string, int> _doubleKill;
    private Dictionary<string, int> _tripleKill;
    private Dictionary<string, int> _excesiveKill;
    private Dictionary<string, int> _matchMostValuablePlayer;
    private Dictionary<string, int> _bullyKills;
    private Dictionary<string, int> _immortals;
    private Dictionary<string, int> _flagCaptures;
    private Dictionary<string, int> _numberOfTaunts;
    private Dictionary<string, int> _abilityUse;
    private Dictionary<string, int> _challegesComplete;
    private Dictionary<string, int> _killCoinUser;
    private Dictionary<string, int> _killCoinKeeper;

    /// <summary>
    /// Holds the persistent counters that the Check methods raise and that serialize into the saved
    /// string.
    /// </summary>
    private AchievementProgressData _userProgress;

    /// <summary>
    /// Labels wait here in the order they were awarded; each post result, success or failure,
    /// removes the oldest one.
    /// </summary>
    private Queue<string> _achievemntLabelQueue;

    #endregion

    #region Constructor

    /// <summary>
    /// Starts every threshold dictionary empty, so CheckAchievement awards nothing until the
    /// dictionaries are filled.
    /// </summary>
    private AchievementManager()
    {
        _highestKillStreakAchievements = new Dictionary<string, int>();
        _killAchievements = new Dictionary<string, int>();
        _numberOfKillStreaks = new Dictionary<string, int>();
        _doubleKill = new Dictionary<string, int>();
        _tripleKill = new Dictionary<string, int>();
        _excesiveKill = new Dictionary<string, int>();
        _matchMostValuablePlayer = new Dictionary<string, int>();
        _bullyKills = new Dictionary<string, int>();
        _immortals = new Dictionary<string, int>();
        _flagCaptures = new Dictionary<string, int>();
        _numberOfTaunts = new Dictionary<string, int>();
        _abilityUse = new Dictionary<string, int>();
        _challegesComplete = new Dictionary<string, int>();
        _killCoinUser = new Dictionary<string, int>();
        _killCoinKeeper = new Dictionary<string, int>();

        _userProgress = new AchievementProgressData();

        _achievemntLabelQueue = new Queue<string>();
    }

    #endregion

    #region Properties

    public static AchievementManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new AchievementManager();
            }
            return _instance;
        }
    }

    #endregion

    #region Events

    /// <summary>
    /// Event to awarded an achievement
    /// </summary>
    public event Action<string> OnAchievementAwarded
    {
        // Wraps the private delegate, so outside code can only subscribe and unsubscribe, never
        // invoke.
        add
        {
            _achievemntAwarded += value;
        }
        remove
        {
            _achievemntAwarded -= value;
        }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Replaces the saved counters with the parsed string; pair it with
    /// SerializeUserAchievementData to round-trip progress.
    /// </summary>
    public void PopulateUserAchievementData(string data)
    {
        _userProgress.Populate(data);
    }

    public string SerializeUserAchievementData()
    {
        return _userProgress.Serialize();
    }

    /// <summary>
    /// Initializes the achievement manager with all game data
    /// </summary>
    public void Initialize(List<string> customGameData)
    {
        // Empties the threshold dictionaries so they can be refilled without ParseObjectData
        // hitting duplicate keys.
        _killAchievements.Clear();
        _numberOfKillStreaks.Clear();
        _numberOfKillStreaks.Clear();
        _doubleKill.Clear();
        _tripleKill.Clear();
        _excesiveKill.Clear();
        _matchMostValuablePlayer.Clear();
        _bullyKills.Clear();
        _immortals.Clear();
        _flagCaptures.Clear();
        _numberOfTaunts.Clear();
        _abilityUse.Clear();
        _challegesComplete.Clear();
        _killCoinUser.Clear();
        _killCoinKeeper.Clear();
    }

    /// <summary>
    /// Parse out the string data into a dictionary
    /// </summary>
    /// <param name="objectData">Array of strings with label and value</param>
    /// <param name="dictionary">Dictionary to fill</param>
    private void ParseObjectData(string[] objectData, Dictionary<string, int> dictionary)
    {
        // An entry without '=' yields a single part and is skipped. Example: "X=25" adds X with
        // threshold 25.
        foreach (string data in objectData)
        {
            string[] keyValueArray = data.Split(KEY_VALUE_DELIMITER);
            if (keyValueArray.Length >= 2)
            {
                // If ParseInt yields no value, reading .Value throws.
                int value = Parsers.ParseInt(keyValueArray[1]).Value;
                // Dictionary.Add throws on a label already present, so each label must appear once
                // per fill.
                dictionary.Add(keyValueArray[0], value);
            }
        }
    }

    public void ForceAwardAchievement(string achievementLabel)
    {
    }

    #endregion

    #region Private Methods

    private void AwardAchievement(string achievementLabel)
    {
        int count = 0;
        if (count > -1)
        {
            _achievemntLabelQueue.Enqueue(achievementLabel);
        }
    }

    private void SuccessfullyPostedAchievement(string json)
    {
        // Dequeue throws on an empty queue, so each post result must match one earlier award, in
        // the same order.
        string achievementLabel = _achievemntLabelQueue.Dequeue();
        List<AchievementEntity> achievements = new List<AchievementEntity>();
        AchievementEntity achievement = achievements.Find(obj => obj.LabelName == achievementLabel);

        if (achievement != null)
        {
            if (_achievemntAwarded != null)
            {
                // Raised only when a subscriber exists, with the title of the entity found for the
                // dequeued label.
                _achievemntAwarded(ACHIEVEMENT_EARNED_TEXT + achievement.Title);
            }

            RewardAchievementCurrency(achievement);
        }
    }

    private void RewardAchievementCurrency(AchievementEntity achievementEntity)
    {
        if (achievementEntity.Value > 0)
        {
        }
    }

    private void FailedPostedAchievment(string message)
    {
        // Removes the label even on failure, so later results stay matched to their own labels.
        _achievemntLabelQueue.Dequeue();
        // A numeric message is cast to ErrorCodes for a named log entry; any other text is logged
        // as it is.
        int? error = Parsers.ParseInt(message);
        if (error.HasValue)
        {
            Logger.Debug("Failed to post achievement, error: " + (ErrorCodes)error.Value);
        }
        else
        {
            Logger.Debug("Failed to post achievement, error: " + message);
        }
    }

    public void CheckKillAchievements(int victimId, int killerId)
    {
        // Only kills made by the local player are checked. The steps run in a fixed order: total
        // kills, highest streak, exact streak size, number of streaks, then per-victim counts.
        if (killerId == GameObjectManager.Instance.LocalPlayerId)
        {
            CheckGameKills();
            CheckHighestStreak();
            CheckKillStreak();
            CheckNumberOfStreaks();
            CheckBully();
        }
    }

    /// <summary>
    /// Runs the same five checks as CheckKillAchievements without checking who the killer was.
    /// </summary>
    public void CheckLocalKillAchievements()
    {
        CheckGameKills();
        CheckHighestStreak();
        CheckKillStreak();
        CheckNumberOfStreaks();
        CheckBully();
    }

    public void CheckNumberOfKillStreaksInProgress()
    {
        // Counts the streak now in progress as one more than PlayerInfoManager reports.
        CheckNumberOfStreaks(true);
    }

    public void CheckEndMatchAchievements()
    {
        // The MVP name is compared with the local Photon player name to decide whether to add an
        // award.
        string mvp = BBLGameManager.Instance.MatchMostValuablePlayer;
        if (mvp == PhotonNetwork.playerName)
        {
            _userProgress.NumberOfMostValuablePlayerAward++;                     
        }
        // Runs whether or not the counter changed, so totals restored from saved data are checked
        // too.
        CheckAchievement(_userProgress.NumberOfMostValuablePlayerAward, _matchMostValuablePlayer);

        // A match that the local player ends with zero deaths adds one immortal award.
        if (PlayerInfoManager.Instance.Deaths(PhotonNetwork.playerName)== 0)
        {
            _userProgress.NumberOfImmortalAwards++;
        }
        CheckAchievement(_userProgress.NumberOfImmortalAwards, _immortals);
    }

    public void CheckFlagCaptureAchievements(int captor)
    {
        // A negative network id skips the check, so no capture is counted without an id to compare
        // against.
        int networkId = IdManager.Instance.GetPlayerNetworkId(GameObjectManager.Instance.LocalPlayerId);
        if (networkId > -1)
        {
            if (captor == networkId)
            {
                int count = ++_userProgress.NumberOfFlagCaptures;
                CheckAchievement(count, _flagCaptures);
            }
        }
    }

    public void CheckTauntAchievement()
    {
        // Training matches do not count toward taunt totals.
        if (BBLGameManager.Instance.CurrentGameModeType != Enums.GameModeType.Training)
        {
            int count = ++_userProgress.NumberOfTaunts;
            CheckAchievement(count, _numberOfTaunts);
        }
    }

    public void CheckAbilityAchievement()
    {
        if (BBLGameManager.Instance.CurrentGameModeType != Enums.GameModeType.Training)
        {
            int count = ++_userProgress.NumberOfAbilityUses;
            CheckAchievement(count, _abilityUse);
        }
    }

    public void CheckChallengeAchievements()
    {
        int count = ++_userProgress.NumberOfChallengesComplete;
        CheckAchievement(count, _challegesComplete);
    }

    public void CheckKillCoinUseAchievements(int amount)
    {
        // Abs makes spends passed as negative amounts count upward. Example: -30 adds 30.
        _userProgress.NumberOfKillCoinsUsed += Mathf.Abs(amount);
        CheckAchievement(_userProgress.NumberOfKillCoinsUsed, _killCoinUser);
    }

    public void CheckKillCoinGainedAchievements(int amount)
    {
        // Coins gained in Challenge mode are not counted.
        if (BBLGameManager.Instance.CurrentGameModeType != Enums.GameModeType.Challenge)
        {
            _userProgress.NumberOfKillCoinsGained += Mathf.Abs(amount);
            CheckAchievement(_userProgress.NumberOfKillCoinsGained, _killCoinKeeper);
        }
    }

    private void CheckGameKills()
    {
        // Compares the kill count for the current match only, not a saved total.
        int kills = PlayerInfoManager.Instance.Kills(PhotonNetwork.playerName);
        CheckAchievement(kills, _killAchievements);
    }

    private void CheckHighestStreak()
    {
        int currentHighStreak = PlayerInfoManager.Instance.GetHighestKillStreak(PhotonNetwork.playerName);
        // The saved value keeps the highest streak ever reached, but the threshold check below
        // uses this match's value.
        if (currentHighStreak > _userProgress.HighestKillStreak)
        {
            _userProgress.HighestKillStreak = currentHighStreak;
        }
        // Example: a saved highest of 8 and a match highest of 5 checks 5 against the thresholds.
        CheckAchievement(currentHighStreak, _highestKillStreakAchievements);
    }

    private void CheckKillStreak()
    {
        int currentKillStreak = PlayerInfoManager.Instance.GetCurrentKillStreak(PhotonNetwork.playerName);
        // Only exact streak sizes count. A streak that goes 1, 2, 3 adds one double kill and then
        // one triple kill, and streaks of 5 or more add nothing.
        switch (currentKillStreak)
        {
            case 2:
                {
                    int count = ++_userProgress.DoubleKills;
                    CheckAchievement(count, _doubleKill);
                    break;
                }
            case 3:
                {
                    int count = ++_userProgress.TripleKills;
                    CheckAchievement(count, _tripleKill);
                    break;
                }
            case 4:
                {
                    int count = ++_userProgress.ExcessiveKills;
                    CheckAchievement(count, _excesiveKill);
                    break;
                }
        }
    }

    private void CheckNumberOfStreaks(bool streakInProgress = false)
    {
        // The saved count only ever rises, but the check uses the current count.
        int currentNumberOfKillStreaks = PlayerInfoManager.Instance.GetNumberOfKillStreaks(PhotonNetwork.playerName);
        if (streakInProgress == true)
        {
            currentNumberOfKillStreaks++;
        }
        if (currentNumberOfKillStreaks > _userProgress.NumberOfKillStreaks)
        {
            _userProgress.NumberOfKillStreaks = currentNumberOfKillStreaks;
        }
        CheckAchievement(currentNumberOfKillStreaks, _numberOfKillStreaks);
    }

    private void CheckBully()
    { 
        Dictionary<string, int> killerCount = PlayerInfoManager.Instance.GetKillerHistory(PhotonNetwork.playerName);
        // Each per-name count from the killer history is checked on its own, so one entry reaching
        // a threshold is enough to qualify.
        foreach (var kvp in killerCount)
        {
            CheckAchievement(kvp.Value, _bullyKills);
        }
    
    }

    /// <summary>
    /// Every threshold at or below the current value qualifies. Example: with thresholds A=10 and
    /// B=50, a value of 12 awards A only.
    /// </summary>
    private void CheckAchievement(int currentValue, Dictionary<string, int> achievementValue)
    {
        foreach (var kvp in achievementValue)
        {
            // When several thresholds are reached at once, their labels are queued in the
            // dictionary's iteration order.
            if (currentValue >= kvp.Value)
            {
                if (!HasAchievement(kvp.Key))
                {
                    AwardAchievement(kvp.Key);
                }              
            }
        }  
    }

    public float GetTotalProgress()
    {
        float progPercent = 0;

        List<AchievementEntity> _achievements = null;
        if (_achievements != null && _achievements.Count > 0)
        {
            foreach (AchievementEntity entity in _achievements)
            {
                if (HasAchievement(entity.LabelName))
                {
                    progPercent++;
                }
            }
            progPercent /= _achievements.Count;
        }
        return progPercent;
    }

    private bool HasAchievement(string label)
    {
        return false;
    }

    #endregion
}
