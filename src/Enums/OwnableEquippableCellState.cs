namespace Enums
{
    /// <summary>
    /// Used by <see cref="InventoryCell"/>s. Describes the states the <see cref="InventoryCell"/> can be in.
    /// </summary>
    public enum OwnableEquippableCellState
    {
        /// <summary>
        /// Five states instead of all eight combinations: an unowned cell is never equipped, and a
        /// selected owned cell only appears equipped.
        /// </summary>
        UnownedUnselectedUnequipped = 0,
        UnownedSelectedUnequipped,
        OwnedUnselectedUnequipped,
        OwnedUnselectedEquipped,
        OwnedSelectedEquipped,
    }
}
