using UnityEngine;

/// <summary>
/// Colours used when showing characters.
/// </summary>
public static class ColorUtils
{
    /// <summary>
    /// The team tint for a champion shown outside a match, used when its skin material has no
    /// _TeamColor of its own. The game defines no tint per champion, so every champion gets white,
    /// which leaves the skin's colours as they are.
    /// </summary>
    public static Color GetCharacterNeutralColor(Enums.ChampionType champion)
    {
        return Color.white;
    }
}
