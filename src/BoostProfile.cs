/*
 * Builds a boost profile that holds gold and XP multipliers and optional hour and match limits,
 * either from a game item or from explicit values. The game item constructor runs the shared base
 * loading first, then walks each attribute, copies the five kinds it knows and ignores all others.
 */
using System.Globalization;
using UnityEngine;

public class BoostProfile : BaseProfile
{
    public BoostProfile(GameItem gameItem)
    {
        //File data is formatted by the order values will be listed in the JSON descriptor object
        LoadBaseProfile(gameItem);

        Type = Enums.EntityType.Boost;
        for (int i = 0; i < gameItem.Attributes.Count; i++)
        {
            switch (gameItem.Attributes[i].GameItemAttributeType)
            {
                case Enums.GameItemAttributeTypes.HourLimit:
                    // HasTimeLimit and HasMatchLimit turn true only when their attribute is
                    // present; otherwise they stay false, and Hours or Matches stay 0.
                    HasTimeLimit = true;
                    Hours = float.Parse(gameItem.Attributes[i].Value, CultureInfo.InvariantCulture);
                    break;
                case Enums.GameItemAttributeTypes.MatchLimit:
                    HasMatchLimit = true;
                    Matches = int.Parse(gameItem.Attributes[i].Value);
                    break;
                case Enums.GameItemAttributeTypes.SoftCurrencyMultiplier:
                    // The invariant culture makes "1.5" parse as 1.5 even on a locale that uses a
                    // decimal comma; text that is not a number throws FormatException.
                    GoldMultiplier = float.Parse(gameItem.Attributes[i].Value, CultureInfo.InvariantCulture);
                    break;
                case Enums.GameItemAttributeTypes.XPMultiplier:
                    XpMultiplier = float.Parse(gameItem.Attributes[i].Value, CultureInfo.InvariantCulture);
                    break;
                case Enums.GameItemAttributeTypes.PrefabName:
                    PrefabName = gameItem.Attributes[i].Value;
                    break;
            }
        }
    }

    /// <summary>
    /// This constructor leaves HasTimeLimit and HasMatchLimit false and PrefabName null, whatever
    /// hours and matches are passed.
    /// </summary>
    public BoostProfile(string label, float hours, int matches, float goldboost, float xpboost, float chestboost)
    {
        GameItemId = label;
        Hours = hours;
        Matches = matches;
        GoldMultiplier = goldboost;
        XpMultiplier = xpboost;
        Type = Enums.EntityType.Boost;
    }

    public float GoldMultiplier { get; private set; }

    public float XpMultiplier { get; private set; }

    public float Hours { get; private set; }

    public int Matches { get; private set; }

    public string PrefabName { get; private set; }

    public bool HasMatchLimit { get; private set; }

    public bool HasTimeLimit { get; private set; }
}//End of BoostProfile
