namespace ObmeLor.Common.JsonParser
{
    /// <summary>
    /// The kind of token a JsonReader stands on. The members and their order are LitJson's, so a
    /// LitJson token converts by value; ObjectBegin is another name for ObjectStart.
    /// </summary>
    public enum JsonToken
    {
        None,
        ObjectStart,
        PropertyName,
        ObjectEnd,
        ArrayStart,
        ArrayEnd,
        Int,
        Long,
        Double,
        String,
        Boolean,
        Null,
        ObjectBegin = ObjectStart
    }
}
