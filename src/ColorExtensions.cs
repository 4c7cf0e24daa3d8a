/*
 * Turns a color into an RRGGBBAA hex string, or makes a random opaque or given-alpha color.
 */
using System;
using UnityEngine;

public static class ColorExtensions
{
    public static string ToHexString(this Color color)
    {
        var bytes = new byte[4];
        // Each 0..1 channel is rounded to 0..255; a channel outside 0..1 makes Convert.ToByte
        // throw an OverflowException.
        bytes[0] = Convert.ToByte(Mathf.RoundToInt(color.r * 255.0f));
        bytes[1] = Convert.ToByte(Mathf.RoundToInt(color.g * 255.0f));
        bytes[2] = Convert.ToByte(Mathf.RoundToInt(color.b * 255.0f));
        bytes[3] = Convert.ToByte(Mathf.RoundToInt(color.a * 255.0f));
        // Opaque orange gives "FF-80-00-FF" here, and removing the dashes leaves "FF8000FF".
        return BitConverter.ToString(bytes).Replace("-", string.Empty);
    }

    public static Color Random(this Color color, float alpha = 1)
    {
        // The receiver's own value is ignored; only alpha comes from the caller.
        return new Color(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), alpha);
    }
}
