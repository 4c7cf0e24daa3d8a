using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Crosstales.BadWord;

public static class NameChecker
{
    private const string USERNAME_EMPTY = "Username cannot be empty.";
    private const string INAPPROPRIATE_USERNAME = "Inapproprate Username.";
    private const string USERNAME_TOO_SHORT = "Username too short";
    private const string USERNAME_TOO_LONG = "Username too long. Max characters allowed is ";
    private const string USERNAME_CONTAINS_RESTRICTED_CHARACTERS = "Username contains unsupported character: ";

    private const int MIN_BYTE_LENGTH = 2;
    private const int MAX_CHARACTER_LENGTH = 20;
    public const string USERNAME_UNAVAILABLE = "Username unavailable: ";

    /// <summary>
    /// Any one of these characters rejects a name. Spaces are allowed.
    /// </summary>
    private static readonly List<char> RESTRICTED_CHARACTERS = new List<char>("~`!@#$%^&*()-+={[}]|:;?/>.<,\\\"\'".ToCharArray());

    private static string _nameError;
    public static string NameError
    {
        get
        {
            return _nameError;
        }
    }

    public static string UsernameWithoutBadWhitespace(string username)
    {
        username = username.Trim();
        // Collapses inner runs of whitespace to a single space. For example, "  a \t b " becomes
        // "a b".
        username = Regex.Replace(username, @"\s+", " ");
        return username;
    }

    public static bool UsernameFailsChecks(string name, bool removeWhitespace = false)
    {
        if (removeWhitespace)
        {
            name = UsernameWithoutBadWhitespace(name);
        }

        // The checks short-circuit, so NameError reports the first failing check only: length,
        // then characters, then profanity.
        bool invalidName = FailsLengthCheck(name) || FailsCharacterCheck(name) || FailsProfanityFilter(name);
        _nameError = invalidName ? _nameError : string.Empty;
        return invalidName;
    }

    /// <summary>
    /// Validates username against being too short or long.
    /// </summary>
    /// <param name="name">the username to validate</param>
    /// <returns>True, if the username is too long or short, false otherwise</returns>
    private static bool FailsLengthCheck(string name)
    {
        // The minimum is measured in UTF-8 bytes and the maximum in UTF-16 chars. A single
        // non-ASCII letter such as "é" is 2 bytes, so it passes the minimum.
        Int32 byteLength = new UTF8Encoding().GetByteCount(name);
        var tooShort = (byteLength < MIN_BYTE_LENGTH);
        var tooLong = (name.Length > MAX_CHARACTER_LENGTH);

        if (tooShort)
        {
            _nameError = USERNAME_TOO_SHORT;
        }

        // When both limits fail, the too-long message overwrites the too-short one.
        if (tooLong)
        {
            _nameError = USERNAME_TOO_LONG + MAX_CHARACTER_LENGTH.ToString();
        }

        return (tooShort || tooLong);
    }

    /// <summary>
    /// Checks the character against restricted characters
    /// </summary>
    /// <param name="name">the username to validate</param>
    /// <returns>True if the username fails the check</returns>
    private static bool FailsCharacterCheck(string name)
    {
        char[] chars = name.ToCharArray();
        foreach (char c in chars)
        {
            if (RESTRICTED_CHARACTERS.Contains(c))
            {
                _nameError = USERNAME_CONTAINS_RESTRICTED_CHARACTERS + c;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Checks the name against the bad word filter.
    /// </summary>
    /// <param name="name">the name to check for inproprate content</param>
    /// <returns>True if the name fails the filter</returns>
    private static bool FailsProfanityFilter(string name)
    {
        if (BadWordManager.Contains(name, new string[0]))
        {
            _nameError = NameChecker.INAPPROPRIATE_USERNAME;
            return true;
        }
        return false;
    }
}
