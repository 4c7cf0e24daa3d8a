namespace ObmeLor.Common.JsonParser
{
    /// <summary>
    /// Reads a JSON text token by token; the parsing is LitJson's.
    /// </summary>
    public class JsonReader
    {
        private readonly LitJson.JsonReader _reader;

        public JsonReader(string json)
        {
            _reader = new LitJson.JsonReader(json);
        }

        /// <summary>
        /// Moves to the next token; false once the text is used up.
        /// </summary>
        public bool Read()
        {
            return _reader.Read();
        }

        public JsonToken Token
        {
            get { return (JsonToken)_reader.Token; }
        }

        /// <summary>
        /// The property name or value at the current token (string, int, long, double or bool);
        /// null on structural tokens.
        /// </summary>
        public object Value
        {
            get { return _reader.Value; }
        }

        public bool EndOfJson
        {
            get { return _reader.EndOfJson; }
        }
    }
}
