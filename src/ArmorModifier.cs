using System.Globalization;

/// <summary>
/// A numeric stat change carried by a piece of armor, read from the attribute's value.
/// </summary>
public class ArmorModifier
{
    public ArmorModifier(GameItemAttribute attribute)
    {
        FloatValue = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
    }

    public float FloatValue { get; private set; }
}
