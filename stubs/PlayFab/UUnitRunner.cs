// Stand-in for the PlayFab SDK's UUnit test framework: the pieces src/PlayFab/UUnit/UUnit.cs needs
// (UUnitTestSuite, UUnitTestCase, UUnitTestResult) as a tiny working runner. Test cases are
// subclasses of UUnitTestCase whose methods carry [UUnitTest]; one test runs per RunOneTest call.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace PlayFab.UUnit
{
    /// <summary>
    /// Runs one reflected test method per case instance. FindAndAddAllTestCases builds a separate
    /// case for each [UUnitTest] method. Each RunOneTest call runs SetUp, the method and TearDown
    /// on the next case in order. Every outcome is added to the single UUnitTestResult the suite
    /// owns.
    /// </summary>
    public class UUnitTestCase
    {
        private string _testMethodName;

        public void SetTest(string testMethodName)
        {
            _testMethodName = testMethodName;
        }

        public virtual void SetUp() { }

        public virtual void TearDown() { }

        public void Run(UUnitTestResult result)
        {
            string name = GetType().Name + "." + _testMethodName;
            try
            {
                SetUp();
                try
                {
                    GetType().GetMethod(_testMethodName).Invoke(this, null);
                }
                finally
                {
                    TearDown();
                }
                result.TestComplete(name, true, false, null);
            }
            catch (Exception e)
            {
                Exception cause = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                bool skipped = cause is UUnitSkipException;
                result.TestComplete(name, false, skipped, skipped ? null : cause.Message);
            }
        }
    }

    public class UUnitTestSuite
    {
        private readonly List<UUnitTestCase> _tests = new List<UUnitTestCase>();
        private readonly UUnitTestResult _result = new UUnitTestResult();
        private int _nextTest;

        public void Add(UUnitTestCase testCase)
        {
            _tests.Add(testCase);
        }

        /// <summary>Adds one case per [UUnitTest] method of every concrete subclass of testCaseType
        /// in its assembly.</summary>
        public void FindAndAddAllTestCases(Type testCaseType)
        {
            foreach (Type type in testCaseType.Assembly.GetTypes())
            {
                if (type.IsAbstract || !testCaseType.IsAssignableFrom(type))
                {
                    continue;
                }
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (method.GetCustomAttributes(typeof(UUnitTestAttribute), true).Length > 0)
                    {
                        var testCase = (UUnitTestCase)Activator.CreateInstance(type);
                        testCase.SetTest(method.Name);
                        Add(testCase);
                    }
                }
            }
        }

        /// <summary>Runs the next test; true once every test has run.</summary>
        public bool RunOneTest()
        {
            if (_nextTest < _tests.Count)
            {
                _tests[_nextTest++].Run(_result);
            }
            return _nextTest >= _tests.Count;
        }

        public UUnitTestResult GetResults()
        {
            return _result;
        }
    }

    public class UUnitTestResult
    {
        private int _run;
        private int _failed;
        private int _skipped;
        private readonly List<string> _failures = new List<string>();

        public void TestComplete(string testName, bool success, bool skipped, string message)
        {
            _run++;
            if (skipped)
            {
                _skipped++;
            }
            else if (!success)
            {
                _failed++;
                _failures.Add(testName + ": " + message);
            }
        }

        public string Summary()
        {
            string summary = _run + " run, " + _failed + " failed, " + _skipped + " skipped";
            foreach (string failure in _failures)
            {
                summary += "\n" + failure;
            }
            return summary;
        }
    }
}
