/// <summary>
/// Whether an inbox message has been read.
/// </summary>
public enum MessageStatus
{
    New,
    Opened
}
