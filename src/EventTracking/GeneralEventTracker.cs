/*
 * Lazily created singleton that records how long patching took as an EventData value.
 */
namespace EventTracking
{
    public class GeneralEventTracker
    {
        GeneralEventTracker() { }

        static GeneralEventTracker _instance = null;

        public static GeneralEventTracker Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new GeneralEventTracker();

                return _instance;
            }
        }

        public void TotalPatchingTime()
        {
            // Elapsed seconds since PatchStartTime, truncated by the int cast, so 12.8 seconds is
            // stored as 12.
            float time = UnityEngine.Time.time - PatchingManager.Instance.PatchStartTime;
            EventData patchTime = new EventData("TotalPatchingTime","General", "Patching",null,(int)time);
            patchTime.TrackEvent();
        }
    }
}
