namespace ObmeLorEngine.Core.Data
{
    /// <summary>
    /// A part of the game's saved data. It writes its values under its own keys into the writer,
    /// and reads back the value of one key from the reader; each returns false when it does not
    /// handle that type of data.
    /// </summary>
    public interface ILocalGameDataComponent
    {
        string LabelName { get; set; }

        bool SaveData(object writer, DataType dataType);

        bool LoadData(string key, object reader, DataType dataType);
    }
}
