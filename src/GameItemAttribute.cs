/// <summary>
/// One attribute of a catalog item: which attribute it is and its value as text.
/// </summary>
public class GameItemAttribute
{
    public Enums.GameItemAttributeTypes GameItemAttributeType { get; set; }

    public string Value { get; set; }
}
