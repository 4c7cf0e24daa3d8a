namespace Enums
{
    /// <summary>
    /// Used in the LocalPlayer to determine which controller created for which type of input
    /// </summary>
    public enum InputStrategyType
    {
        /// <summary>
        /// The controller strategy created for each input type; RemotePlayer and AIPlayer are for
        /// players not driven by local input.
        /// </summary>
        WASD,
        Ouya,
        Touchscreen,
        Moga,
        RemotePlayer,
        AIPlayer
    }
}
