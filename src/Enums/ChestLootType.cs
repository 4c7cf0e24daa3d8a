namespace Enums
{
    /// <summary>
    /// Used in the chest to determine which reward to give the player. The enum values match up to those 
    /// in the <see cref="ChestLootConstants"/>
    /// </summary>
    public enum ChestLootType
    {
        /// <summary>
        /// The values must match ChestLootConstants; reordering breaks that mapping.
        /// </summary>
        GoldBundle,
        Icon,
        ArmorPiece,
        TitaniumPiece,
        Armor
    }
}
