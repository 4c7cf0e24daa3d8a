using System.Collections.Generic;

/// <summary>
/// One catalog entry as the server describes it: its id and catalog, its class, display texts,
/// prices, what it bundles, and its attributes. The profiles are built from it.
/// </summary>
public class GameItem
{
    public string GameItemId { get; set; }

    public string CatalogName { get; set; }

    public string ItemType { get; set; }

    public string Title { get; set; }

    public string Description { get; set; }

    public Dictionary<Enums.CurrencyType, uint> Cost { get; set; }

    public Dictionary<Enums.CurrencyType, uint> CurrencyBundle { get; set; }

    public List<string> BundledItemIds { get; set; }

    public List<GameItemAttribute> Attributes { get; set; }
}
