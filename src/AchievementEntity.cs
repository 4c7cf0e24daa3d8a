/// <summary>
/// An achievement as the server lists it: its id, label, title and currency reward.
/// </summary>
public class AchievementEntity
{
    public int AchievementId { get; set; }

    public string LabelName { get; set; }

    public string Title { get; set; }

    public int Value { get; set; }
}
