/*
 * Keeps thirteen named counts in a dictionary and moves them to and from one line of text. Each
 * property reads through Get, so a count never set reads as 0, and each setter writes straight
 * into the dictionary. Populate replaces the whole state from text, while Serialize writes every
 * name in COUNT_NAMES order whether or not it was set. Output from Serialize fed back to Populate
 * gives back the same counts.
 */
using System.Collections.Generic;
using System.Text;
using ObmeLor.Common;

/// <summary>
/// The user's running counts toward achievements. It is kept as text of name=value pairs joined
/// by '|' (for example "DoubleKills=2|TripleKills=0|..."): Serialize writes every count, and
/// Populate sets every count from such a text, a count the text does not hold being 0.
/// </summary>
public class AchievementProgressData
{
    private const char ITEM_DELIMITER = '|';
    private const char KEY_VALUE_DELIMITER = '=';

    /// <summary>
    /// Serves as both the list of names Populate accepts and the order Serialize writes; a new
    /// count property must be added here too, or it is neither saved nor loaded.
    /// </summary>
    private static readonly string[] COUNT_NAMES =
    {
        nameof(DoubleKills),
        nameof(TripleKills),
        nameof(ExcessiveKills),
        nameof(HighestKillStreak),
        nameof(NumberOfAbilityUses),
        nameof(NumberOfChallengesComplete),
        nameof(NumberOfFlagCaptures),
        nameof(NumberOfImmortalAwards),
        nameof(NumberOfKillCoinsGained),
        nameof(NumberOfKillCoinsUsed),
        nameof(NumberOfKillStreaks),
        nameof(NumberOfMostValuablePlayerAward),
        nameof(NumberOfTaunts)
    };

    /// <summary>
    /// Holds only counts that were set or parsed; Get supplies 0 for any name missing from it.
    /// </summary>
    private Dictionary<string, int> _counts = new Dictionary<string, int>();

    public int DoubleKills { get { return Get(nameof(DoubleKills)); } set { _counts[nameof(DoubleKills)] = value; } }
    public int TripleKills { get { return Get(nameof(TripleKills)); } set { _counts[nameof(TripleKills)] = value; } }
    public int ExcessiveKills { get { return Get(nameof(ExcessiveKills)); } set { _counts[nameof(ExcessiveKills)] = value; } }
    public int HighestKillStreak { get { return Get(nameof(HighestKillStreak)); } set { _counts[nameof(HighestKillStreak)] = value; } }
    public int NumberOfAbilityUses { get { return Get(nameof(NumberOfAbilityUses)); } set { _counts[nameof(NumberOfAbilityUses)] = value; } }
    public int NumberOfChallengesComplete { get { return Get(nameof(NumberOfChallengesComplete)); } set { _counts[nameof(NumberOfChallengesComplete)] = value; } }
    public int NumberOfFlagCaptures { get { return Get(nameof(NumberOfFlagCaptures)); } set { _counts[nameof(NumberOfFlagCaptures)] = value; } }
    public int NumberOfImmortalAwards { get { return Get(nameof(NumberOfImmortalAwards)); } set { _counts[nameof(NumberOfImmortalAwards)] = value; } }
    public int NumberOfKillCoinsGained { get { return Get(nameof(NumberOfKillCoinsGained)); } set { _counts[nameof(NumberOfKillCoinsGained)] = value; } }
    public int NumberOfKillCoinsUsed { get { return Get(nameof(NumberOfKillCoinsUsed)); } set { _counts[nameof(NumberOfKillCoinsUsed)] = value; } }
    public int NumberOfKillStreaks { get { return Get(nameof(NumberOfKillStreaks)); } set { _counts[nameof(NumberOfKillStreaks)] = value; } }
    public int NumberOfMostValuablePlayerAward { get { return Get(nameof(NumberOfMostValuablePlayerAward)); } set { _counts[nameof(NumberOfMostValuablePlayerAward)] = value; } }
    public int NumberOfTaunts { get { return Get(nameof(NumberOfTaunts)); } set { _counts[nameof(NumberOfTaunts)] = value; } }

    /// <summary>
    /// Unknown names and values that are not whole numbers are skipped.
    /// </summary>
    public void Populate(string data)
    {
        // Clearing first makes counts that are absent from the new text go back to 0 instead of
        // keeping earlier values; null or empty text therefore leaves every count at 0.
        _counts.Clear();

        if (string.IsNullOrEmpty(data))
        {
            return;
        }

        foreach (string item in data.Split(ITEM_DELIMITER))
        {
            string[] keyValue = item.Split(KEY_VALUE_DELIMITER);
            // An item with a second '=' (such as "TripleKills=1=2") splits into three parts and is
            // skipped; names must match exactly, case included. If a name appears twice, its last
            // valid value wins.
            if (keyValue.Length == 2 && System.Array.IndexOf(COUNT_NAMES, keyValue[0]) >= 0)
            {
                int? value = Parsers.ParseInt(keyValue[1]);
                if (value.HasValue)
                {
                    _counts[keyValue[0]] = value.Value;
                }
            }
        }
    }

    public string Serialize()
    {
        StringBuilder data = new StringBuilder();
        foreach (string name in COUNT_NAMES)
        {
            // The separator goes only before the second and later items, so the text has no
            // leading or trailing '|'.
            if (data.Length > 0)
            {
                data.Append(ITEM_DELIMITER);
            }
            data.Append(name).Append(KEY_VALUE_DELIMITER).Append(Get(name));
        }
        return data.ToString();
    }

    private int Get(string name)
    {
        int value;
        return _counts.TryGetValue(name, out value) ? value : 0;
    }
}
