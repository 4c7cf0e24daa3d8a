/*
 * Wraps the SplitForce SDK for A/B tests. Initialize starts the SDK with the cache skipped and
 * creates a fixed set of test objects once. GetVariation starts an experiment on first request,
 * caches the returned variation in _activedTests and tells the matching test object it has
 * started. EndVariation and TrackVariation only act on variations already in that cache and never
 * start one. EndAllTests and TrackAllTests work on the test objects instead, limited to those
 * whose HasStart is true.
 */
using LanvaVia;
using System.Collections.Generic;
using UnitySplitForce;

public static class SplitForceTestingManager
{
    private const string APP_ID = "YOUR_SPLITFORCE_APP_ID"; 
    private const string APP_KEY = "YOUR_SPLITFORCE_APP_KEY";

    /// <summary>
    /// Test objects keyed by experiment name; null until the first Initialize call.
    /// </summary>
    private static Dictionary<string, ISplitForceTest> _tests;

    private static bool _hasInitialized = false;

    /// <summary>
    /// True from the Init call until SplitforceInitialized runs; it keeps a second Init from being
    /// issued while one is pending.
    /// </summary>
    private static bool _isInitializing = false;

    /// <summary>
    /// Variations handed out by SFManager, keyed by test name; an entry stays until EndVariation
    /// removes it.
    /// </summary>
    private static Dictionary<string, SFVariation> _activedTests = new Dictionary<string, SFVariation>();

    public static void Initialize()
    {
        // The flag is set only by SplitforceInitialized on success. Until then, a call made while
        // no Init is pending calls Init again; the test instances are created once.
        if (!_hasInitialized && !_isInitializing)
        {
            if (_tests == null)
            {
                CreateTestInstances();
            }
            _isInitializing = true;

            System.Collections.Hashtable overrideData = new System.Collections.Hashtable();
            overrideData.Add("skipCache", true);
            // Registered before Init so the result reaches SplitforceInitialized, which is what
            // clears _isInitializing.
            SFManager.Instance.initCallback = new SFManager.InitCompleted(SplitforceInitialized);
            SFManager.Init(APP_ID, APP_KEY, overrideData);
        }
    }

    /// <summary>
    /// Returns null both before the tests exist and for an unknown name; the match is an exact
    /// string key.
    /// </summary>
    public static ISplitForceTest GetTestByName(string testName)
    {
        if (_tests == null || !_tests.TryGetValue(testName, out ISplitForceTest test))
        {
            return null;
        }

        return test;
    }

    public static void EndAllTests()
    {
        if (_tests != null)
        {
            foreach (ISplitForceTest test in _tests.Values)
            {
                if (test.HasStart())
                {
                    test.EndVariation();
                }
            }
        }
    }

    public static void TrackAllTests()
    {
        if (_tests != null)
        {
            foreach (ISplitForceTest test in _tests.Values)
            {
                if (test.HasStart())
                {
                    test.TrackAllGoals();
                }
            }
        }
    }

    /// <summary>
    /// Passing false means ending a test that never started does nothing, rather than starting it
    /// only to end it.
    /// </summary>
    public static void EndVariation(string testName)
    {
        Initialize();
        SFVariation variation = GetVariation(testName, false);
        if (variation != null)
        {
            variation.endVariation();
            _activedTests.Remove(testName);
        }
    }

    /// <summary>
    /// Only Quantified and Timed use result: Quantified truncates it, so 2.9 is tracked as 2, and
    /// Timed passes it unchanged. Goal ignores it.
    /// </summary>
    public static void TrackVariation(string testName, SplitForceVariationType type, string goalName, double result = 0)
    {
        Initialize();
        SFVariation variation = GetVariation(testName, false);
        if (variation != null)
        {
            switch (type)
            {
                case SplitForceVariationType.Goal:
                {
                    variation.trackGoal(goalName);
                }
                break;
                case SplitForceVariationType.Quantified:
                {
                    variation.trackQuantifiedGoal(goalName, (int)result);
                }
                break;
                case SplitForceVariationType.Timed:
                {
                    variation.trackTime(goalName, result);
                }
                break;
            }
        }
    }

    /// <summary>
    /// A cached variation is returned whatever startIfNotActive is; a missing one yields null when
    /// it is false.
    /// </summary>
    public static SFVariation GetVariation(string testName, bool startIfNotActive = true)
    {
        if (!_activedTests.TryGetValue(testName, out SFVariation variation) && startIfNotActive)
        {
            variation = SFManager.Instance.initExperiment(testName);
            // A null from initExperiment is not cached, so the next call asks SFManager again.
            if (variation != null)
            {
                _activedTests.Add(testName, variation);
                if (_tests != null && _tests.ContainsKey(testName))
                {
                    // Runs only on the first successful start for this name, because later calls
                    // find the cached entry.
                    _tests[testName].StartVariation();
                }
            }
        }

        return variation;
    }

    private static void SplitforceInitialized(bool isFailed, System.Collections.Hashtable additionalData)
    {
        // Cleared on both outcomes, so after a failure the next Initialize call issues Init again.
        _isInitializing = false;
        if (isFailed)
        {
            _hasInitialized = false;
            if (additionalData.ContainsKey("errorMessage"))
            {
                Logger.Error(additionalData["errorMessage"].ToString());
            }

            Logger.Error("Splitforce failed");
        }
        else
        {
            _hasInitialized = true;
        }
    }

    /// <summary>
    /// These keys must equal the names passed to GetVariation for StartVariation to be called on
    /// them.
    /// </summary>
    private static void CreateTestInstances()
    {
        _tests = new Dictionary<string, ISplitForceTest>();
        _tests.Add("Match Length", MatchLengthTest.CreateInstance());
        _tests.Add("Key Menu", KeyMenuTest.CreateInstance());
        _tests.Add("Item Collection Test", ItemCollectionTest.CreateInstance());
    }
}
