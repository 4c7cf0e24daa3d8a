using System.IO;

namespace ObmeLor.Common.JsonParser
{
    /// <summary>
    /// Writes JSON token by token, to a string (ToString) or to a TextWriter; the writing is
    /// LitJson's.
    /// </summary>
    public class JsonWriter : LitJson.JsonWriter
    {
        public JsonWriter()
        {
        }

        public JsonWriter(TextWriter writer) : base(writer)
        {
        }
    }
}
