namespace Enums
{
    /// <summary>
    /// Used in the sfx status effect to decide which surface sound to play.
    /// </summary>
    public enum SurfaceType
    {
        /// <summary>
        /// Grass is the default surface sound.
        /// </summary>
        Grass,
        Metal,
        Dirt
    }
}
