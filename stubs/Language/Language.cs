// Stand-in for the localisation plug-in's Language class: CurrentLanguage() gives the device's language, the
// two-letter ISO code of the current culture in capitals (e.g. "EN").
using System.Globalization;

public static class Language
{
    public static string CurrentLanguage()
    {
        return CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToUpperInvariant();
    }
}
