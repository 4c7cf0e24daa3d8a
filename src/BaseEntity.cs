/// <summary>
/// <si>
/// A row of a user table: whose row it is, from which catalog, and, for tables that need it, on
/// which device it was made.
/// </si>
/// </summary>
public class BaseEntity
{
    /// <summary>
    /// Set by tables whose rows are only complete with the device serial.
    /// </summary>
    protected bool _isSerialRequired;

    public string UserId { get; set; }

    public string Catalog { get; set; }

    public string DeviceSerial { get; set; }

    /// <summary>
    /// Set once the row has been filled from the server.
    /// </summary>
    public bool IsPopulated { get; set; }

    /// <summary>
    /// The base data is complete when the user and catalog are known, and the device serial too
    /// where it is required.
    /// </summary>
    public virtual bool HasPopulated(bool checkBaseData)
    {
        return !string.IsNullOrEmpty(UserId)
            && !string.IsNullOrEmpty(Catalog)
            && (!_isSerialRequired || !string.IsNullOrEmpty(DeviceSerial));
    }
}
