/*
 * Runs a SplitForce A/B test with a single boolean field, "Show Large Key Button", and a single
 * goal that fires when the key button is pressed. CreateInstance supplies these names, and the
 * constructor keeps them as given. GetTestValues returns the variation's boolean, or false when no
 * variation exists.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using UnitySplitForce;
 
namespace LanvaVia 
{
	public class KeyMenuTest : ISplitForceTest
	{
		/// <summary>
		/// Never assigned, so the fallback value is false.
		/// </summary>
		private readonly bool _defaultValue;

		private string _testName;
		private List<string> _fieldNames;
		private List<string> _goalNames;
		private List<SplitForceVariationType> _goalTypes;

		private bool _variationStart;

		public KeyMenuTest (string testName, List<string> fieldNames, List<string> goalNames, List<SplitForceVariationType> goalTypes)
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
			bool dataValue = _defaultValue;
			SFVariation testVariation = SplitForceTestingManager.GetVariation (_testName, true);
			if (testVariation != null) 
			{
			    // Only _fieldNames[0] is read, so the value must be the first field in the list.
			    dataValue = testVariation.VariationData (_fieldNames[0]).DataToBool ();
			}
			return dataValue;
		}

		public void TrackAllGoals() 
		{
			// Each goal name is paired with the type at the same index in _goalTypes.
			for(int i = 0; i < _goalNames.Count; i++)
			{
				TrackSingleGoal (_goalNames[i], _goalTypes[i]);
			}
		}

		public void TrackSingleGoal(string goalName, SplitForceVariationType type) 
		{
			// Names other than KEY_BUTTON_PRESSED are ignored, and the goal is always reported
			// with a quantity of 0.
			switch(goalName)
			{
				case SplitForceConstants.GoalNames.KEY_BUTTON_PRESSED:
					SplitForceTestingManager.TrackVariation(_testName, type, goalName, 0);
					break;
			}
		}
			
		public void EndVariation()
		{
			_variationStart = false;

			SplitForceTestingManager.EndVariation (_testName);
		}

		public static KeyMenuTest CreateInstance()
		{
			List<string> tempFieldNames = new List<string>
			{
				"Show Large Key Button"
			};
			List<string> tempGoalNames = new List<string>
			{	
				SplitForceConstants.GoalNames.KEY_BUTTON_PRESSED
			};
			List<SplitForceVariationType> tempGoalTypes = new List<SplitForceVariationType>
			{ 
				SplitForceVariationType.Goal
			};
			
			KeyMenuTest newTest = new KeyMenuTest (SplitForceConstants.TestNames.KEY_MENU, tempFieldNames, tempGoalNames, tempGoalTypes);
			return newTest;
		}
	}
}
