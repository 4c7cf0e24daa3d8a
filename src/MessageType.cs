/// <summary>
/// What an inbox message is: a plain message, or an invitation to join a clan.
/// </summary>
public enum MessageType
{
    Standard,
    ClanInvite
}
