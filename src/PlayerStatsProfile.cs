/*
 * Stores a player's lifetime stats and per-champion game counts, and converts them to and from a
 * Photon hashtable keyed by short codes. The hashtable constructor reads each key with the field's
 * current value as fallback, and GetHashtable writes the same keys back. A seeded constructor
 * fills random test values. Character usage shares come from the private counters, which
 * AddGameAsCharacterCount increments.
 */
using System;
using ExitGames.Client.Photon;
using ObmeLor;
using UnityEngine;
using Random = UnityEngine.Random;

public class PlayerStatsProfile : BaseProfile
{
    private const string ICON = "Ic";
    private const string GAMER_TAG = "Gt";
    private const string USER_ID = "UI";
    private const string TOTAL_DEATHS = "Td";
    private const string TOTAL_KILLS = "Tk";
    private const string PLAYER_LEVEL = "PL";
    private const string GAMES_WON = "GW";
    private const string GAMES_LOST = "GL";
    private const string HIGHEST_KILL_STREAK = "Hk";
    private const string AVERAGE_KILL_STREAK = "Ak";
    private const string NUMBER_OF_KILL_STREAKS = "Ns";
    private const string FLAGS_CAPTURED = "FC";
    private const string OLIVER_GAMES_COUNT = "OP";
    private const string RIGGS_GAMES_COUNT = "RP";
    private const string ASTORIA_GAMES_COUNT = "AP";
    private const string WIL_GAMES_COUNT = "WP";
    private const string TILLMAN_GAMES_COUNT = "TP";
    private const string TAUNTED_COUNT = "TC";
    private const string KILL_COINS_GATHERED = "Kg";
    private const string KILL_COINS_SPENT = "Ks";
    private const string ACHIEVEMENT_PERCENT = "AC";
    private const string DESCRIPTION = "ds";
    private const string WEEKLYID = "wk";

    private const char DATA_STRING_MEMBER_SPLIT = ';';
    private const char DATA_STRING_VALUE_SPLIT = '=';
    private int _gamesAsOliver;
    private int _gamesAsAstoria;
    private int _gamesAsRiggs;
    private int _gamesAsWil;
    private int _gamesAsTillman;
    /// <summary>
    /// Starts at -1. The hashtable constructor assigns this field directly, so a stored -1 or other
    /// negative value survives even though the WeeklyId setter stores 0 for those values.
    /// </summary>
    private int _weeklyId = -1;


    public PlayerStatsProfile() { }

    /// <summary>
    /// Reseeding Unity's global generator makes the same seed produce the same test profile, and it
    /// also changes the sequence that any later Random caller sees.
    /// </summary>
    public PlayerStatsProfile(int seed)
    {
        Random.seed = seed;
        GamerTag = "Test Name " + Random.Range(0, 100000);
        UserId = ObmeLor.Random.RandomString(100, "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789");
        TotalDeaths = Random.Range(0, 1000000);
        TotalKills = Random.Range(0, 100000000);
        GamesWon = Random.Range(0, 10000);
        GamesLost = Random.Range(0, 10000);
        HighestKillStreak = Random.Range(0, 1000);
        FlagCaptureTotal = Random.Range(0, 1000);
        TauntedCount = Random.Range(0, 1000);
        Description = "description of me, the gamer, playing the game.";
        // Random.value lies between 0 and 1, so the percentage is stored as a fraction.
        AchievementsEarnedPercent = Random.value;
    }

    public PlayerStatsProfile(Hashtable profileHash)
    {
        // Each field is passed as its own fallback, so a key missing from the hash leaves the
        // field at its initial value: 0 for counts, null for strings and -1 for the weekly id.
        Icon = ParseHash(profileHash, ICON, Icon);
        UserId = ParseHash(profileHash, USER_ID, UserId);
        TotalKills = ParseHash(profileHash, TOTAL_KILLS, TotalKills);
        TotalDeaths = ParseHash(profileHash, TOTAL_DEATHS, TotalDeaths);
        PlayerLevel = ParseHash(profileHash, PLAYER_LEVEL, PlayerLevel);
        GamesWon = ParseHash(profileHash, GAMES_WON, GamesWon);
        GamesLost = ParseHash(profileHash, GAMES_LOST, GamesLost);
        FlagCaptureTotal = ParseHash(profileHash, FLAGS_CAPTURED, FlagCaptureTotal);
        TauntedCount = ParseHash(profileHash, TAUNTED_COUNT, TauntedCount);
        HighestKillStreak = ParseHash(profileHash, HIGHEST_KILL_STREAK, HighestKillStreak);
        _gamesAsOliver = ParseHash(profileHash, OLIVER_GAMES_COUNT, _gamesAsOliver);
        _gamesAsRiggs = ParseHash(profileHash, RIGGS_GAMES_COUNT, _gamesAsRiggs);
        _gamesAsAstoria = ParseHash(profileHash, ASTORIA_GAMES_COUNT, _gamesAsAstoria);
        _gamesAsWil = ParseHash(profileHash, WIL_GAMES_COUNT, _gamesAsWil);
        _gamesAsTillman = ParseHash(profileHash, TILLMAN_GAMES_COUNT, _gamesAsTillman);
        _weeklyId = ParseHash(profileHash, WEEKLYID, _weeklyId);

        AchievementsEarnedPercent = ParseHash(profileHash, ACHIEVEMENT_PERCENT, AchievementsEarnedPercent);
        GamerTag = ParseHash(profileHash, GAMER_TAG, GamerTag);
        Description = ParseHash(profileHash, DESCRIPTION, Description);
    }

    /// <summary>
    /// Sums four of the five counters; Tillman games are not part of this total, so the four usage
    /// shares below add up to 1 whenever the total is positive.
    /// </summary>
    private int _totalRecordedGamesAsCharacters
    {
        get
        {
            return _gamesAsWil 
                + _gamesAsOliver 
                + _gamesAsRiggs
                + _gamesAsAstoria;
        }
    }

    public string GamerTag { get; set; }

    public int Icon { get; set; }

    public string UserId { get; set; }

    public int TotalDeaths { get; set; }

    public int TotalKills { get; set; }

    public int PlayerLevel { get; set; }

    public int GamesWon { get; set; }

    public int GamesLost { get; set; }

    public int HighestKillStreak { get; set; }

    public int MinutesPlayed { get; set; }

    public int FlagCaptureTotal { get; set; }

    public int TauntedCount { get; set; }

    public float AchievementsEarnedPercent { get; set; }

    public Enums.ChampionType BestCharacter { get; set; }

    public float OliverPercentUsage
    {
        get
        {
            // Mathf.Max keeps the divisor at least 1, so with no recorded games the share is 0
            // instead of a division by zero. The int counter divided by a float gives a fraction,
            // for example 3 Oliver games out of 4 gives 0.75.
            return _gamesAsOliver / Mathf.Max(1f, _totalRecordedGamesAsCharacters);
        }
    }

    public float AstoriaPercentUsage
    {
        get
        {
            return _gamesAsAstoria / Mathf.Max(1f, _totalRecordedGamesAsCharacters);
        }
    }

    public float RiggsPercentUsage
    {
        get
        {
            return _gamesAsRiggs / Mathf.Max(1f, _totalRecordedGamesAsCharacters);
        }
    }

    public float WilPercentUsage
    {
        get
        {
            return _gamesAsWil / Mathf.Max(1f, _totalRecordedGamesAsCharacters);
        }
    }

    /// <summary>
    /// Each share is rounded to a whole percent before it is subtracted, so the result matches what
    /// the displayed percentages leave over. For example, shares 0.333, 0.333, 0.334 and 0 round to
    /// 33, 33, 33 and 0 and leave 0.01. With no recorded games the result is 1.
    /// </summary>
    public float RemainingPercentage
    {
        get
        {
            return (100f
                - Mathf.Round(OliverPercentUsage * 100f)
                - Mathf.Round(AstoriaPercentUsage * 100f)
                - Mathf.Round(RiggsPercentUsage * 100f)
                - Mathf.Round(WilPercentUsage * 100f)) / 100f;
        }
    }

    public int WeeklyId
    {
        get { return _weeklyId; }
        // Zero and negative values are stored as 0, so setting -5 gives 0 and setting 7 keeps 7.
        set { _weeklyId = value > 0 ? value : 0; }
    }

    ///Support
    private T ParseHash<T>(Hashtable hash, string key, T defaultValue)
    {
        // The cast runs before the null check, so a stored value of another type, such as a double
        // read as float, throws InvalidCastException, and a null stored under a value-type key
        // throws when unboxed. For strings, a stored null falls back to the default.
        return hash.ContainsKey(key) && (T) hash[key] != null ? (T) hash[key] : defaultValue;
    }

    /// <summary>
    /// Writes every key that the hashtable constructor reads. WeeklyId returns the raw field, so an
    /// unset id goes out as -1; MinutesPlayed and BestCharacter are not written.
    /// </summary>
    public Hashtable GetHashtable()
    {
        Hashtable hash = new Hashtable();
        hash[ICON] = Icon;
        hash[GAMER_TAG] = GamerTag;
        hash[USER_ID] = UserId;
        hash[TOTAL_DEATHS] = TotalDeaths;
        hash[TOTAL_KILLS] = TotalKills;
        hash[PLAYER_LEVEL] = PlayerLevel;
        hash[GAMES_WON] = GamesWon;
        hash[GAMES_LOST] = GamesLost;
        hash[HIGHEST_KILL_STREAK] = HighestKillStreak;
        hash[FLAGS_CAPTURED] = FlagCaptureTotal;
        hash[OLIVER_GAMES_COUNT] = _gamesAsOliver;
        hash[RIGGS_GAMES_COUNT] = _gamesAsRiggs;
        hash[ASTORIA_GAMES_COUNT] = _gamesAsAstoria;
        hash[WIL_GAMES_COUNT] = _gamesAsWil;
        hash[TILLMAN_GAMES_COUNT] = _gamesAsTillman;
        hash[TAUNTED_COUNT] = TauntedCount;
        hash[ACHIEVEMENT_PERCENT] = AchievementsEarnedPercent;
        hash[DESCRIPTION] = Description;
        hash[WEEKLYID] = WeeklyId;

        return hash;
    }

    /// <summary>
    /// Adds one game per call to the matching counter; a champion type outside the five cases
    /// changes nothing.
    /// </summary>
    public void AddGameAsCharacterCount(Enums.ChampionType character)
    {
        switch (character)
        {
            case Enums.ChampionType.oliver:
                ++_gamesAsOliver;
                break;
            case Enums.ChampionType.astoria:
                ++_gamesAsAstoria;
                break;
            case Enums.ChampionType.riggs:
                ++_gamesAsRiggs;
                break;
            case Enums.ChampionType.wil:
                ++_gamesAsWil;
                break;
            case Enums.ChampionType.tillman:
                ++_gamesAsTillman;
                break;
        }
    }
}//End of PlayerStatsProfile
