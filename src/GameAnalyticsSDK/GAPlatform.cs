using System;

namespace GameAnalyticsSDK
{
    /// <summary>
    /// Serializable, so Unity stores the value by number; reordering changes saved choices.
    /// </summary>
    [Serializable]
    public enum GAPlatform
    {
        /// <summary>
        /// Default fallback
        /// </summary>
        None,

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
