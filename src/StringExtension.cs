/*
 * String helpers for splitting on a multi-character separator, wrapping text in a rich-text color
 * tag and capitalizing the first letter.
 */
using UnityEngine;

public static class StringExtension
{
    public static string[] Split(this string toSplit, string separator, char replacedSeparator = '`')
    {
        // Each separator becomes one character that is split on, e.g. "a::b" with "::" gives
        // {"a","b"}; input already holding that character is split there too.
        toSplit = toSplit.Replace(separator, replacedSeparator.ToString());
        return toSplit.Split(replacedSeparator);
    }

    public static string Colorize(this string toColor, Color color)
    {
        return "<color=#" + color.ToHexString() + ">" + toColor + "</color>";
    }

    public static string UppercaseFirstLetter (this string toUpper)
    {
        // An empty string makes toUpper[0] throw.
        string upperString = char.ToUpper(toUpper[0]).ToString();
        if (toUpper.Length > 1)
        {
            upperString += toUpper.Substring(1);
        }

        return upperString;
    }
}
