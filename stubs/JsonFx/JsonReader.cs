// Stand-in for the JsonFx JSON library (JsonFx.Json.JsonReader): the parsing is handed to System.Text.Json,
// and the result comes back in JsonFx's shapes: Dictionary<string, object> for objects, object[] for arrays
// (typed arrays when the requested type asks for them), numbers as int when they fit, else long, else double,
// strings, bools and null; Dictionary<string, string> when that is the requested type.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace JsonFx.Json
{
    public class JsonReader
    {
        public static T Deserialize<T>(string value)
        {
            return (T)Deserialize(value, typeof(T));
        }

        public static object Deserialize(string value, Type type)
        {
            // Malformed text throws System.Text.Json's JsonException, not JsonFx's
            // JsonDeserializationException.
            using (JsonDocument document = JsonDocument.Parse(value))
            {
                return Convert(Read(document.RootElement), type);
            }
        }

        private static object Read(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var dictionary = new Dictionary<string, object>();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        dictionary[property.Name] = Read(property.Value);
                    }
                    return dictionary;
                case JsonValueKind.Array:
                    var items = new List<object>();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        items.Add(Read(item));
                    }
                    return items.ToArray();
                case JsonValueKind.Number:
                    int intValue;
                    long longValue;
                    if (element.TryGetInt32(out intValue)) return intValue;
                    if (element.TryGetInt64(out longValue)) return longValue;
                    return element.GetDouble();
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        private static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }

            object[] items = value as object[];
            if (items != null && type.IsArray)
            {
                Type elementType = type.GetElementType();
                Array array = Array.CreateInstance(elementType, items.Length);
                for (int i = 0; i < items.Length; i++)
                {
                    array.SetValue(Convert(items[i], elementType), i);
                }
                return array;
            }

            var dictionary = value as Dictionary<string, object>;
            if (dictionary != null && type == typeof(Dictionary<string, string>))
            {
                var strings = new Dictionary<string, string>();
                foreach (KeyValuePair<string, object> pair in dictionary)
                {
                    strings[pair.Key] = pair.Value == null ? null : System.Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                }
                return strings;
            }

            // Any other target goes to Convert.ChangeType, which throws InvalidCastException for a
            // parsed object or array. This includes a class whose fields and properties JsonFx
            // would fill from a JSON object.
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
