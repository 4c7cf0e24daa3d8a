using System;

namespace GameAnalyticsSDK
{
    /// <summary>
    /// Has no None, so the default value is iOS.
    /// </summary>
    [Serializable]
    public enum GAPlatformSignUp
    {
        /// <summary>
        /// iOS
        /// </summary>
        iOS,

        /// <summary>
        /// Android
        /// </summary>
        Android
    }
}
