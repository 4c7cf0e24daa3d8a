/*
 * Parses a comma-separated challenge record by position into a challenge type, duration, warning
 * time and entrance and exit indices. A field missing from the end of the record leaves its
 * property at the default. Other per-challenge values sit in a hashtable, and Description and
 * MysteryBoxLocation read their keys from it with fallbacks.
 */
using System;
using System.Collections;
using ObmeLor.Common;
using UnityEngine;

public class ChallengeProfile
{
    public const string REWARD_AMOUNT_LABEL = "dc0";    //Currency Bundle Key
    public const int DEFAULT_REWARD = 20;

    //Challenge Specific Keys
    public const string DESCRIPTION_KEY = "description";
    public const string MYSTERY_BOX_LOCATION_KEY = "mysteryboxlocation";

    private const string DEFAULT_CHALLENGE_DESCRIPTION = "Challenge.";
    private const string DEFAULT_LEVEL_NAME = "LP1";

    private const char CHALLENGE_DATA_SPLIT = ','; 

    public ChallengeProfile(string challengeDataText)
    {
        // The record carries no level name, so LevelName starts at the default and callers may
        // overwrite it through the setter.
        LevelName = DEFAULT_LEVEL_NAME;
        ChallengeSpecificProperties = new Hashtable();

        string[] challengeData = challengeDataText.Split(CHALLENGE_DATA_SPLIT);
        // Split returns at least one element, so this branch runs even for an empty string, which
        // yields a single empty field.
        if (challengeData.Length > 0)
        {
            // A null parse result becomes type 0, so a first field that gives null still produces
            // a profile.
            Type = (Enums.ChallengeType) (Parsers.ParseInt(challengeData[0]) ?? 0);
        }

        if (challengeData.Length > 1)
        {
            // Later fields take .Value directly, so a null parse result here throws
            // InvalidOperationException instead of falling back.
            Duration = Parsers.ParseFloat(challengeData[1]).Value;
        }

        if (challengeData.Length > 2)
        {
            TimeWarningAmount = Parsers.ParseFloat(challengeData[2]).Value;
        }

        if (challengeData.Length > 3)
        {
            EntranceIndex = Parsers.ParseInt(challengeData[3]).Value;
        }

        if (challengeData.Length > 4)
        {
            ExitIndex = Parsers.ParseInt(challengeData[4]).Value;
        }
    }

    public string LevelName { get; set; }
    public Enums.ChallengeType Type { get; set; }
    public float Duration { get; set; }
    public float TimeWarningAmount { get; set; }

    public int EntranceIndex { get; set; }

    public int ExitIndex { get; set; }

    public Hashtable ChallengeSpecificProperties { get; set; }

    public string Description
    {
        get
        {
            // Falls back when the table is null, lacks the key or holds null there; a stored value
            // that is not a string makes the cast throw.
            if (ChallengeSpecificProperties == null
                || !ChallengeSpecificProperties.ContainsKey(DESCRIPTION_KEY) 
                || ChallengeSpecificProperties[DESCRIPTION_KEY] == null)
            {
                return DEFAULT_CHALLENGE_DESCRIPTION;
            }

            return (string) ChallengeSpecificProperties[DESCRIPTION_KEY];
        }
    }

    public int MysteryBoxLocation
    {
        get
        {
            if (ChallengeSpecificProperties != null && ChallengeSpecificProperties.ContainsKey(MYSTERY_BOX_LOCATION_KEY)
                && ChallengeSpecificProperties[MYSTERY_BOX_LOCATION_KEY] != null)
            {
                // If the stored value parses to null, .Value throws InvalidOperationException.
                return Parsers.ParseInt(ChallengeSpecificProperties[MYSTERY_BOX_LOCATION_KEY]).Value;
            }

            //Note: By default challenges do not have a mystery box.
            return -1;
        }
    }
}//End of ChallengeProfile
