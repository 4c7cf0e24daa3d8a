// Stand-in for the SplitForce A/B-testing plug-in (UnitySplitForce): Init calls back at once as succeeded with no
// override data, every experiment runs with the default values its caller passes, and tracking calls are
// recorded in SFManager.Tracked instead of being sent.
using System.Collections;
using System.Collections.Generic;

namespace UnitySplitForce
{
    public enum SplitForceVariationType
    {
        Goal,
        Quantified,
        Timed
    }

    public class SFManager
    {
        public delegate void InitCompleted(bool isFailed, Hashtable additionalData);

        private static readonly SFManager _instance = new SFManager();
        public static SFManager Instance { get { return _instance; } }

        /// <summary>Every tracking call made, e.g. "Match Length: goal Matches Played".</summary>
        public static readonly List<string> Tracked = new List<string>();

        public InitCompleted initCallback;

        public static void Init(string appId, string appKey, Hashtable overrideData)
        {
            if (_instance.initCallback != null)
            {
                _instance.initCallback(false, new Hashtable());
            }
        }

        public SFVariation initExperiment(string experimentName)
        {
            return new SFVariation(experimentName);
        }
    }

    public class SFVariation
    {
        private readonly string _experimentName;

        public SFVariation(string experimentName)
        {
            _experimentName = experimentName;
        }

        public SFVariationData VariationData(string name)
        {
            return new SFVariationData();
        }

        public void endVariation()
        {
            SFManager.Tracked.Add(_experimentName + ": end");
        }

        public void trackGoal(string goalName)
        {
            SFManager.Tracked.Add(_experimentName + ": goal " + goalName);
        }

        public void trackQuantifiedGoal(string goalName, int quantity)
        {
            SFManager.Tracked.Add(_experimentName + ": goal " + goalName + " = " + quantity);
        }

        public void trackTime(string goalName, double time)
        {
            SFManager.Tracked.Add(_experimentName + ": time " + goalName + " = " + time);
        }
    }

    /// <summary>A variation field with no data: every read gives the caller's default.</summary>
    public class SFVariationData
    {
        public bool DataToBool(bool defaultValue = false)
        {
            return defaultValue;
        }

        public float DataToFloat(float defaultValue = 0f)
        {
            return defaultValue;
        }
    }
}
