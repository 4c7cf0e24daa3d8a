using System;
using System.Globalization;
using System.Text.RegularExpressions;

/// <summary>
/// String helpers shared by the game.
/// </summary>
public static class ObmeLorStringUtils
{
    /// <summary>
    /// True for a null or empty string; callable on a string as well, as value.IsNullOrEmpty().
    /// </summary>
    public static bool IsNullOrEmpty(this string value)
    {
        return string.IsNullOrEmpty(value);
    }

    /// <summary>
    /// The text with every space taken out, e.g. "Red Team" gives "RedTeam".
    /// </summary>
    public static string RemoveSpaces(string value)
    {
        return value.Replace(" ", string.Empty);
    }

    /// <summary>
    /// The text escaped for use inside a URL, so that spaces, line breaks, '&amp;' and the like
    /// survive in a query value.
    /// </summary>
    public static string EscapeURL(string value)
    {
        return Uri.EscapeDataString(value);
    }

    /// <summary>
    /// How an augment's stat reads on screen. Multiplier stats show as a percentage change
    /// (StatIncrease 1.2 reads "+20%", 0.9 reads "-10%"); flat stats show the amount ("+5").
    /// </summary>
    public static class AugmentStats
    {
        public static string GetAugmentStatString(AugmentStat stat)
        {
            float amount = IsMultiplier(stat.AugmentType) ? (stat.StatIncrease - 1f) * 100f : stat.StatIncrease;
            string text = (amount >= 0 ? "+" : "-") + Math.Round(Math.Abs(amount), 1).ToString(CultureInfo.InvariantCulture);
            return IsMultiplier(stat.AugmentType) ? text + "%" : text;
        }

        /// <summary>
        /// The stat's name (e.g. "Fire Rate"), after its value unless includeValue is false.
        /// </summary>
        public static string GetAugmentStatStringWithDescription(AugmentStat stat, bool includeValue = true)
        {
            string description = Regex.Replace(stat.AugmentType.ToString(), "([a-z])([A-Z])", "$1 $2");
            return includeValue ? GetAugmentStatString(stat) + " " + description : description;
        }

        private static bool IsMultiplier(Enums.AugmentType type)
        {
            switch (type)
            {
                case Enums.AugmentType.Health:
                case Enums.AugmentType.Damage:
                case Enums.AugmentType.FireRate:
                case Enums.AugmentType.AmmoAmount:
                case Enums.AugmentType.CriticalStrike:
                case Enums.AugmentType.MoveSpeed:
                case Enums.AugmentType.AbilityCooldown:
                case Enums.AugmentType.ReloadSpeed:
                    return true;
                default:
                    return false;
            }
        }
    }
}
