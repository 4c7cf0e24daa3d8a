/*
 * Runs one SplitForce A/B test: it reads a single boolean field, "ShowItems", from the assigned
 * variation and reports two goals, a visit to the mystery-box menu and the number of mystery boxes
 * opened. CreateInstance builds the standard setup, and the constructor stores the name, field and
 * goal lists unchanged. Goal names and goal types are matched by index.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using UnitySplitForce;
 
namespace LanvaVia 
{
	public class ItemCollectionTest : ISplitForceTest
	{
		/// <summary>
		/// Sent as the quantity when the MYSTERY_BOX_UNLOCKED goal is tracked.
		/// </summary>
		public int MysteryBoxesOpened { get; set; }

		public bool ShouldTrackGoals { get; set; }
		/// <summary>
		/// Never assigned, so it is false, and GetTestValues falls back to false when no variation
		/// is assigned.
		/// </summary>
		private readonly bool _defaultValue;

		private string _testName;
		private List<string> _fieldNames;
		private List<string> _goalNames;
		private List<SplitForceVariationType> _goalTypes;

		private bool _variationStart;

		public ItemCollectionTest (string testName, List<string> fieldNames, List<string> goalNames, List<SplitForceVariationType> goalTypes)
		{
			_testName = testName;
			_fieldNames = fieldNames;
			_goalNames = goalNames;
			_goalTypes = goalTypes;

			// A mismatch is only logged and the object is still built; TrackAllGoals then pairs
			// each goal name with the type at the same index.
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
				// Only the first field name is read; any extra fields are ignored.
				dataValue = testVariation.VariationData (_fieldNames [0]).DataToBool ();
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
			// A goal name other than the two cases is ignored without a message.
			switch (goalName) 
			{
				case(SplitForceConstants.GoalNames.MYSTERY_BOX_MENU_VISIT):					
					// The menu visit is reported with a quantity of 0; only the unlock goal sends
					// a count.
					SplitForceTestingManager.TrackVariation (_testName, type, goalName, 0);
					break;
				case(SplitForceConstants.GoalNames.MYSTERY_BOX_UNLOCKED):
					SplitForceTestingManager.TrackVariation (_testName, type, goalName, MysteryBoxesOpened);
					break;
			}
		}
			
		public void EndVariation()
		{
			_variationStart = false;

			SplitForceTestingManager.EndVariation (_testName);
		}

		public static ItemCollectionTest CreateInstance()
		{
			List<string> tempFieldNames = new List<string>
			{
				"ShowItems"
			};
			List<string> tempGoalNames = new List<string>
			{	
				SplitForceConstants.GoalNames.MYSTERY_BOX_MENU_VISIT,
				SplitForceConstants.GoalNames.MYSTERY_BOX_UNLOCKED
			};
			List<SplitForceVariationType> tempGoalTypes = new List<SplitForceVariationType>
			{ 
				SplitForceVariationType.Goal,
				SplitForceVariationType.Quantified
			};
			
			// Uses the ITEM_COLLECTION_TEST test name, so this keeps its own variation
			// apart from KeyMenuTest.
			ItemCollectionTest newTest = new ItemCollectionTest (SplitForceConstants.TestNames.ITEM_COLLECTION_TEST, tempFieldNames, tempGoalNames, tempGoalTypes);
			return newTest;
		}
	}
}
