/// <summary>
/// A clan, as named in a clan invite.
/// </summary>
public class ClanEntity
{
    public string Name { get; set; }
}
