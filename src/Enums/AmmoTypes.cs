namespace Enums
{
    /// <summary>
    /// Used in death screen to determine what to display about the ammo regenerated on the killing blow
    /// </summary>
    public enum AmmoTypes
    {
        /// <summary>
        /// None is 0, the default when no currency ammo was regenerated.
        /// </summary>
        None,
        HardCurrency,
        SoftCurrency
    }
}
