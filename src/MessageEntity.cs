/// <summary>
/// An inbox message: the sender's id and gamer tag, subject, text, whether it was read, and what
/// kind of message it is.
/// </summary>
public class MessageEntity
{
    public string From { get; set; }

    public string FromGamerTag { get; set; }

    public string Subject { get; set; }

    public string Message { get; set; }

    public MessageStatus MessageStatus { get; set; }

    public MessageType MessageType { get; set; }
}
