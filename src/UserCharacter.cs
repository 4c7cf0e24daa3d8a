using System.Collections.Generic;

/// <summary>
/// A character the user owns on the server, one per champion, with its data and statistics.
/// </summary>
public class UserCharacter
{
    public string CharacterId { get; set; }

    public Enums.ChampionType CharacterType { get; set; }

    public Dictionary<string, string> Data { get; set; }

    public Dictionary<string, int> Stats { get; set; }
}
