/*
 * Runs a SplitForce A/B test that returns a low and a high match limit as two integers, falling
 * back to 5 and 10 when no variation exists or its data is invalid. It reports two quantified
 * goals: matches played since the last report, and time since the application started.
 * CreateInstance builds the standard field and goal lists, which are paired by index.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using UnitySplitForce;
 
namespace LanvaVia 
{
	public class MatchLengthTest : ISplitForceTest
	{
		/// <summary>
		/// Index 0 is the low limit and index 1 the high limit, in the same order as the field
		/// names in CreateInstance.
		/// </summary>
		private readonly List<int> _defaultValue = new List<int>{ 5, 10 }; 
		
		private string _testName;
		private List<string> _fieldNames;
		private List<string> _goalNames;
		private List<SplitForceVariationType> _goalTypes;

		private bool _variationStart;

		public MatchLengthTest (string testName, List<string> fieldNames, List<string> goalNames, List<SplitForceVariationType> goalTypes)
		{
			_testName = testName;
			_fieldNames = fieldNames;
			_goalNames = goalNames;
			_goalTypes = goalTypes;

			if (_goalNames.Count != _goalTypes.Count) 
			{
				Logger.Error ("Test not setup correctly");
			}
		}

		public void StartVariation()
		{
			_variationStart = true;
		}

		public bool HasStart()
		{
			return _variationStart;
		}

		public string GetName()
		{
			return _testName;
		}

		public object GetTestValues()
		{
			List<int> dataValue = _defaultValue;
			SFVariation testVariation = SplitForceTestingManager.GetVariation (_testName, true);
			if (testVariation != null) 
			{
				List<int> tempData = new List<int> ();

				//Check to ensure the minimum number of entries exist before attempting to parse
				bool dataGood = true;
				if(_fieldNames.Count >= 2)
				{
					// Each value is truncated to an int, so 7.8 becomes 7.
					tempData.Add( (int)testVariation.VariationData (_fieldNames[0]).DataToFloat (-1f) );
					tempData.Add( (int)testVariation.VariationData (_fieldNames[1]).DataToFloat (-1f) );
					
					// One negative value rejects both; for example, {6, -1} gives the defaults {5,
					// 10} and logs an error.
					if( tempData[0] < 0 ||
						tempData[1] < 0)
					{
						dataGood = false;
					}
					
					if( dataGood && 
						tempData.Count == _defaultValue.Count)
					{
						dataValue = tempData;
					}
					else
					{
						Logger.Error ("Data was not setup correctly");
					}
				}
				else
				{
					Logger.Error ("Data was not setup correctly");
				}
			}
			return dataValue;
		}

		public void TrackAllGoals() 
		{
			for(int i = 0; i < _goalNames.Count; i++)
			{
				TrackSingleGoal (_goalNames[i], _goalTypes[i]);
			}
		}

		public void TrackSingleGoal(string goalName, SplitForceVariationType type) 
		{
			switch(goalName)
			{
				case SplitForceConstants.GoalNames.MATCHES_PLAYED:
					// The counter is cleared after it is sent, so each report covers only the
					// matches played since the previous report.
					SplitForceTestingManager.TrackVariation(_testName, type, goalName, BBLGameManager.Instance.MatchesPlayedThisSession);
					BBLGameManager.Instance.MatchesPlayedThisSession = 0;
					break;
				case SplitForceConstants.GoalNames.TIME_PLAYED_SINCE_STARTUP:
					// Sends the seconds elapsed since the application started, as a float.
					SplitForceTestingManager.TrackVariation(_testName, type, goalName, Time.realtimeSinceStartup);
					break;
			}
		}
			
		public void EndVariation()
		{
			_variationStart = false;
			SplitForceTestingManager.EndVariation (_testName);
		}

		public static MatchLengthTest CreateInstance()
		{
			List<string> tempFieldNames = new List<string>
			{
				"LimitLow",
				"LimitHigh"
			};
			List<string> tempGoalNames = new List<string>
			{	
				SplitForceConstants.GoalNames.MATCHES_PLAYED,
				SplitForceConstants.GoalNames.TIME_PLAYED_SINCE_STARTUP
			};
			List<SplitForceVariationType> tempGoalTypes = new List<SplitForceVariationType>
			{ 
				SplitForceVariationType.Quantified, 
				SplitForceVariationType.Quantified
			};
			
			MatchLengthTest newTest = new MatchLengthTest (SplitForceConstants.TestNames.MATCH_LENGTH, tempFieldNames, tempGoalNames, tempGoalTypes);
			return newTest;
		}
	}
}
