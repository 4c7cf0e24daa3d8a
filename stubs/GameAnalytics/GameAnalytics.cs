// Stand-in for the GameAnalytics Unity SDK (GameAnalyticsSDK.GameAnalytics, GA_Resource, GA_Progression):
// nothing is sent anywhere; each event is written to the log. The SDK's GAPlatform enums are in src/GameAnalyticsSDK.
using UnityEngine;

namespace GameAnalyticsSDK
{
    public class GA_Resource
    {
        public enum GAResourceFlowType
        {
            GAResourceFlowTypeSource,
            GAResourceFlowTypeSink
        }
    }

    public class GA_Progression
    {
        public enum GAProgressionStatus
        {
            GAProgressionStatusStart,
            GAProgressionStatusComplete
        }
    }

    public static class GameAnalytics
    {
        /// <summary>
        /// No check is made here, while the SDK drops a resource event whose currency or item type
        /// is not defined in its settings.
        /// </summary>
        public static void NewResourceEvent(GA_Resource.GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            Log("resource " + flowType + " " + currency + " " + amount + " " + itemType + " " + itemId);
        }

        public static void NewDesignEvent(string eventName)
        {
            Log("design " + eventName);
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Log("design " + eventName + " " + eventValue);
        }

        public static void NewProgressionEvent(GA_Progression.GAProgressionStatus progressionStatus, string progression01)
        {
            Log("progression " + progressionStatus + " " + progression01);
        }

        public static void NewProgressionEvent(GA_Progression.GAProgressionStatus progressionStatus, string progression01, int score)
        {
            Log("progression " + progressionStatus + " " + progression01 + " score " + score);
        }

        public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
        {
            // receipt and signature are ignored here; the SDK sends them with the event to
            // validate the purchase.
            Log("business " + currency + " " + amount + " " + itemType + " " + itemId + " " + cartType);
        }

        public static void SetFacebookId(string facebookId)
        {
            Log("facebook id " + facebookId);
        }

        private static void Log(string message)
        {
            Debug.Log("GameAnalytics: " + message);
        }
    }
}
