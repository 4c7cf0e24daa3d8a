using System.Globalization;

namespace ObmeLor.Common
{
    /// <summary>
    /// Reads numbers and flags out of loosely typed values (network properties, JSON values,
    /// strings): the value's text is parsed, so 3, 3L and "3" all read as 3. A null or a text that
    /// does not parse gives null. Numbers are read with '.' as the decimal mark whatever the device
    /// language.
    /// </summary>
    public static class Parsers
    {
        public static int? ParseInt(object value)
        {
            int result;
            if (value != null && int.TryParse(ToText(value), NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }
            return null;
        }

        public static float? ParseFloat(object value)
        {
            float result;
            if (value != null && float.TryParse(ToText(value), NumberStyles.Float, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }
            return null;
        }

        public static bool? ParseBoolean(object value)
        {
            bool result;
            if (value != null && bool.TryParse(ToText(value), out result))
            {
                return result;
            }
            return null;
        }

        private static string ToText(object value)
        {
            return System.Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
