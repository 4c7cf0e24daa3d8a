// Stand-in for the SplitForce A/B-testing plug-in (UnitySplitForce): Init calls back at once as succeeded with no
// override data, every experiment runs with the default values its caller passes, and tracking calls are
// written to the log instead of being sent.
using System.Collections;
using UnityEngine;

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
            Debug.Log("SplitForce: " + _experimentName + ": end");
        }

        public void trackGoal(string goalName)
        {
            Debug.Log("SplitForce: " + _experimentName + ": goal " + goalName);
        }

        public void trackQuantifiedGoal(string goalName, int quantity)
        {
            Debug.Log("SplitForce: " + _experimentName + ": goal " + goalName + " = " + quantity);
        }

        public void trackTime(string goalName, double time)
        {
            Debug.Log("SplitForce: " + _experimentName + ": time " + goalName + " = " + time);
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
