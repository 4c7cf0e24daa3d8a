// Stand-in for the Crosstales "Bad Word Filter" plug-in (Crosstales.BadWord): BadWordManager finds and masks
// whole words from a short English word list, case-insensitively; DomainManager masks anything that looks like
// a web domain (name.tld). Masking replaces each character with '*'.
using System.Text.RegularExpressions;

namespace Crosstales.BadWord
{
    public static class BadWordManager
    {
        private static readonly string[] _badWords =
        {
            "fuck", "fucker", "fucking", "motherfucker", "shit", "bullshit", "bitch", "cunt",
            "asshole", "bastard", "dick", "cock", "pussy", "whore", "slut"
        };

        private static readonly Regex _pattern = new Regex(@"\b(" + string.Join("|", _badWords) + @")\b", RegexOptions.IgnoreCase);

        /// <summary>Whether the text holds a word of the list; sources names word lists, none meaning all.</summary>
        public static bool Contains(string text, string[] sources = null)
        {
            return _pattern.IsMatch(text);
        }

        public static string ReplaceAll(string text)
        {
            return _pattern.Replace(text, match => new string('*', match.Length));
        }
    }

    public static class DomainManager
    {
        private static readonly Regex _pattern = new Regex(@"\b(https?://)?([a-z0-9-]+\.)+[a-z]{2,6}\b(/\S*)?", RegexOptions.IgnoreCase);

        public static string ReplaceAll(string text)
        {
            return _pattern.Replace(text, match => new string('*', match.Length));
        }
    }
}
