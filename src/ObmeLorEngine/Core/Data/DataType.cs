namespace ObmeLorEngine.Core.Data
{
    /// <summary>
    /// Which copy of game data is being saved or loaded: the one kept on the device, or the live one
    /// the server holds.
    /// </summary>
    public enum DataType
    {
        Local,
        Live
    }
}
