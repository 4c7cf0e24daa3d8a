namespace Enums
{
    /// <summary>
    /// Like <see cref="AffectPlayerType"/>, this is used in projectile behaviors to set player-filters
    /// </summary>
    public enum GeneralPlayerType
    {
        /// <summary>
        /// Player filter for projectile behaviours; Enemy is the default.
        /// </summary>
        Enemy,
        Friendly,
        Both
    }
}
