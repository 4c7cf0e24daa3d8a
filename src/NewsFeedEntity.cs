/// <summary>
/// A news item: its text, creation date (as the server writes it), which game and kind of feed it
/// belongs to, whether it is shown, and its priority.
/// </summary>
public class NewsFeedEntity
{
    public string Title { get; set; }

    public string Body { get; set; }

    public string CreateDate { get; set; }

    public int GameId { get; set; }

    public bool IsActive { get; set; }

    public int NewsFeedTypeId { get; set; }

    public int Priority { get; set; }
}
