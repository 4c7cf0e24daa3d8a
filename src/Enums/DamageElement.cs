namespace Enums
{
    /// <summary>
    /// Type of damage type the player took the damage as
    /// </summary>
    public enum DamageElement
    {
        /// <summary>
        /// Element of damage taken; Physical is the default.
        /// </summary>
        Physical, 
        Fire, 
        Cold, 
        Electric,
        Poison,
        Smash,
        Explosion
    }
}
