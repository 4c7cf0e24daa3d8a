using System;
using System.Collections.Generic;

/// <summary>
/// One item instance the user owns: the catalog item it is, its own instance id, uses left,
/// expiry, and the data stored on it.
/// </summary>
public class InventoryItem
{
    public string GameItemId { get; set; }

    public string ItemInstanceId { get; set; }

    public string ItemType { get; set; }

    public int? RemainingUses { get; set; }

    public DateTime? Expiration { get; set; }

    public Dictionary<string, string> Data { get; set; }
}
