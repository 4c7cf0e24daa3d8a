/// <summary>
/// A user's row on a leaderboard: the place, when the user is ranked, and the score.
/// </summary>
public class UserLeaderBoardEntity
{
    public int? Position { get; set; }

    public int Score { get; set; }
}
