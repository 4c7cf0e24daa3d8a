// Stand-in for the NativeX ad SDK's Unity plug-in (NativeX.UnityPlugin; NativeXReward in the global
// namespace, where CloudCodeManager finds it). There is no ad network here: initializing raises SDKInitialized
// on the next frame and no ad is ever available. Only a test's own call (NativeXPlugin.TestWatchAd) has an ad
// watched: its reward waits to be collected and the ad is dismissed as converted.
using System;
using System.Collections.Generic;
using UnityEngine;

public class NativeXReward
{
    public string RewardId { get; set; }
    public string RewardName { get; set; }
    public double Amount { get; set; }
    public string ReceiptId { get; set; }
}

namespace NativeX.UnityPlugin
{
    public class NativeXAndroid
    {
        public NativeXAndroid(int appId, string publisherUserId)
        {
        }
    }

    public class NativeXiOS
    {
        public NativeXiOS(int appId, string publisherUserId)
        {
        }
    }

    public class NativeXAdInfo
    {
        public enum AdInfoState
        {
            Ad_Status_Not_Fetched,
            No_Ad_Available,
            Invalid_Int,
            Error_Fetching
        }
    }

    public static class NativeXPlugin
    {
        public static event Action SDKInitialized;
        public static event Action<NativeXAdInfo> AdConverted;
        public static event Action<string, bool> AdDismissed;

        private static readonly List<NativeXReward> _rewards = new List<NativeXReward>();

        public static void Initialize(NativeXAndroid android, NativeXiOS ios)
        {
            // The SDK answers asynchronously; the game subscribes right after this call.
            var answer = new GameObject("NativeXPlugin");
            UnityEngine.Object.DontDestroyOnLoad(answer);
            answer.AddComponent<NativeXInitializer>();
        }

        public static void FetchAdsAutomatically(string[] placements)
        {
        }

        public static void ShowAd(string placement, bool showLoadingScreen, Action<string, NativeXAdInfo.AdInfoState> callback = null)
        {
            if (callback != null)
            {
                callback(placement, NativeXAdInfo.AdInfoState.No_Ad_Available);
            }
        }

        public static bool IsRewardAvailable()
        {
            return _rewards.Count > 0;
        }

        /// <summary>The rewards earned since the last call; each is handed out once.</summary>
        public static List<NativeXReward> GetRewards()
        {
            var rewards = new List<NativeXReward>(_rewards);
            _rewards.Clear();
            return rewards;
        }

        /// <summary>Tests only: the player watched the placement's ad and earned the reward.</summary>
        public static void TestWatchAd(string placement, NativeXReward reward)
        {
            _rewards.Add(reward);
            if (AdDismissed != null)
            {
                AdDismissed(placement, true);
            }
        }

        internal static void RaiseSDKInitialized()
        {
            if (SDKInitialized != null)
            {
                SDKInitialized();
            }
        }
    }

    internal class NativeXInitializer : MonoBehaviour
    {
        private void Update()
        {
            Destroy(gameObject);
            NativeXPlugin.RaiseSDKInitialized();
        }
    }
}
