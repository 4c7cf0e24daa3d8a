namespace ObmeLor.Common.Enums
{
    /// <summary>
    /// Error numbers returned by the company's game server. The client only casts a returned number
    /// to this type to log it, and it names no code, so a code prints as its number.
    /// </summary>
    public enum ErrorCodes
    {
    }
}
