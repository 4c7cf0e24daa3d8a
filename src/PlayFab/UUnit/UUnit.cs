/*
 * Runs the UUnit test cases found by reflection from a Unity component, one test per frame, so a
 * long suite does not stall a single frame. When RunOneTest reports that it is done, the runner
 * logs the result summary and destroys its own GameObject, which stops Update.
 */
using System;
using System.Diagnostics;
using UnityEngine;

namespace PlayFab.UUnit
{
    public class UUnitSkipException : Exception { }

    /// <summary>
    /// The attribute can be placed only on methods.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class UUnitTestAttribute : Attribute { }

    public class UnityIncrementalTestRunner : MonoBehaviour
    {
        public UnityIncrementalTestRunner() { }

        private UUnitTestSuite suite = new UUnitTestSuite();

        // Use this for initialization
        public void Start()
        {
            // Collecting the tests in Start, before the first Update, means RunOneTest always has
            // a populated suite.
            suite.FindAndAddAllTestCases(typeof(UUnitTestCase));
        }

        // Update is called once per frame
        public void Update()
        {
            Boolean finished = suite.RunOneTest();

            if (finished)
            {
                UUnitTestResult result = suite.GetResults();
                UnityEngine.Debug.Log(result.Summary());
                Destroy(gameObject);
            }
        }

    }

}
