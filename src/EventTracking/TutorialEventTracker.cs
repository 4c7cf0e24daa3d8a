/*
 * Lazily created singleton that records tutorial milestones as EventData under subtype1
 * "Tutorial", storing elapsed times as whole seconds.
 */
namespace EventTracking
{
    public class TutorialEventTracker
    {
        TutorialEventTracker() { }

        static TutorialEventTracker _instance = null;

        public static TutorialEventTracker Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new TutorialEventTracker();

                return _instance;
            }
        }

        public void TrackTimedTutorialEvent(string eventName, string tutorialType, float timeInSeconds)
        {
            // The int cast truncates, so 9.9 seconds is stored as 9.
            EventData tutorial = new EventData(eventName, "Tutorial", tutorialType, null, (int)timeInSeconds);
            tutorial.TrackEvent();
        }

        public void TrackMatchMakingTutorialStart(float timeInSeconds, bool didContinue)
        {
            // Elapsed time is stored the same truncated way, under the fixed name
            // StartOfPVPTutorial.
            EventData matchMakingTutorial = new EventData("StartOfPVPTutorial", "Tutorial", "MatchMakingTutorial", null, (int)timeInSeconds);
            matchMakingTutorial.TrackEvent();
        }

        public void TrackFirstMatchStart(bool matchStarted)
        {
            EventData tutorial = new EventData("FirstMatchStarted", "Tutorial", "MatchMakingTutorial", null, 0);
            tutorial.TrackEvent();
        }
    }
}
