/*
 * Turns an EventData into a nested dictionary by building a JSON string and then parsing it with
 * MiniJSON.
 */
using UnityEngine;
using System.Collections.Generic;

public class UpsightEventDataConverter
{
    const string LEFT_BRACKET = "{";
    const string RIGHT_BRACKET = "}";
    const string DOUBLE_QUOTE = "\"";
    const string COLON = ":";

    public UpsightEventDataConverter()
    { }

    public static Dictionary<string, object> ConvertEventDataToDictionary(EventTracking.EventData data)
    {
        string jsonString = JSONFormattedString(data);
        Debug.Log("JSON string for event is " + jsonString);

        // Yields null if the parsed result is not a string-keyed dictionary.
        return ObmeLor.MiniJSON.Json.Deserialize(jsonString) as Dictionary<string, object>;
    }

    static string JSONFormattedString(EventTracking.EventData data)
    {
        string jsonString = string.Empty;
        // Non-empty segments nest in this order. For example, subtypes "GamePlay", "Arena" and
        // null with name "MatchWon" and Value 3 give {"GamePlay":{"Arena":{"MatchWon":3}}}.
        string[] segments = new string[] { data.Subtype1,data.Subtype2,data.Subtype3,data.EventName};

        for (int i=0;i<segments.Length;i++)
        {
            jsonString += FormatStringAsJSONDictionaryKey(segments[i]);
        }

        jsonString += data.Value;
        // Closing braces are counted with the same empty checks used for the keys, so they always
        // balance. Subtype1 and EventName never read as empty, so there are at least two levels.
        jsonString += ClosingBrackets(NumberOfDictionaryLevels(segments));

        return jsonString;
    }

    static string FormatStringAsJSONDictionaryKey(string key)
    {
        if (string.IsNullOrEmpty(key))
            return string.Empty;

        return LEFT_BRACKET + DOUBLE_QUOTE + key + DOUBLE_QUOTE + COLON;
    }

    static int NumberOfDictionaryLevels(string[] keys)
    {
        int i = 0;

        for (int j=0;j<keys.Length;j++)
        {
            if (!string.IsNullOrEmpty(keys[j]))
                i++;
        }

        return i;
    }

    static string ClosingBrackets(int numLevels)
    {
        string bracketString = string.Empty;

        for (int i =0; i< numLevels; i++)
        {
            bracketString += RIGHT_BRACKET;
        }

        return bracketString;
    }

}
