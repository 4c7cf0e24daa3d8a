namespace ObmeLor.Common.JsonParser
{
    /// <summary>
    /// Raised for JSON that cannot be read; it is a LitJson exception, so one catch takes both the
    /// reader's own errors and the game's.
    /// </summary>
    public class JsonException : LitJson.JsonException
    {
        public JsonException(string message) : base(message)
        {
        }
    }
}
