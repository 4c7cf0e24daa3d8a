/*
 * Runs a SplitForce A/B test on key purchases that returns a two-item list: whether soft-currency
 * purchases are allowed, and an integer exchange rate. Defaults of false and 2000 are used when no
 * variation exists or its data fails the checks. Goals are tracked one at a time, since
 * TrackAllGoals does nothing but warn.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using UnitySplitForce;
 
namespace LanvaVia 
{
	public class KeyPurchasingTest : ISplitForceTest
	{
		/// <summary>
		/// Item order is the contract for callers: index 0 is the bool flag and index 1 is the int
		/// rate.
		/// </summary>
		private readonly List<object> _defaultValue = new List<object>{ false, 2000 }; 
		
		private string _testName;
		private List<string> _fieldNames;
		private List<string> _goalNames;
		private List<SplitForceVariationType> _goalTypes;

		private bool _variationStart;

		public KeyPurchasingTest (string testName, List<string> fieldNames, List<string> goalNames, List<SplitForceVariationType> goalTypes)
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
			List<object> dataValue = _defaultValue;
			SFVariation testVariation = SplitForceTestingManager.GetVariation (_testName, true);
			if (testVariation != null) 
			{
				List<object> tempData = new List<object> ();
			
				//Check to ensure the minimum number of entries exist before attempting to parse
				bool dataGood = true;
				// Both fields must be configured; with fewer than two, an error is logged and the
				// defaults are returned.
				if(_fieldNames.Count >= 2)
				{
					tempData.Add( testVariation.VariationData (_fieldNames[0]).DataToBool () );
					// The float is cast to int, which truncates it, so 2499.9 becomes 2499. Any
					// negative rate rejects the whole variation.
					tempData.Add( (int)testVariation.VariationData (_fieldNames[1]).DataToFloat (-1f) );
					
					if( (int)tempData[1] < 0)
					{
						dataGood = false;
					}
					
					// Replaces the defaults only when the data passed the checks and has the same
					// item count as the default list.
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
			// Warns only, so SOFT_CURRENCY and HARD_CURRENCY must be passed to TrackSingleGoal one
			// by one.
			Logger.Warning ("This Test does not support this method");
		}

		public void TrackSingleGoal(string goalName, SplitForceVariationType type) 
		{
			switch(goalName)
			{
				case SplitForceConstants.GoalNames.SOFT_CURRENCY:
                    // Both currency goals report a quantity of 0; the goal name alone tells them
                    // apart.
                    SplitForceTestingManager.TrackVariation(_testName, type, goalName, 0); 
					break;
                case SplitForceConstants.GoalNames.HARD_CURRENCY:
                    SplitForceTestingManager.TrackVariation(_testName, type, goalName, 0); 
                    break;
			}

		}
			
		public void EndVariation()
		{
			_variationStart = false;
			
			SplitForceTestingManager.EndVariation (_testName);
		}

		public static KeyPurchasingTest CreateInstance()
		{
			List<string> tempFieldNames = new List<string>
			{
				"Allow Soft Currency Purchases", 
				"Exchange Rate"
			};
			List<string> tempGoalNames = new List<string>
			{	
                SplitForceConstants.GoalNames.SOFT_CURRENCY,
                SplitForceConstants.GoalNames.HARD_CURRENCY
			};
			List<SplitForceVariationType> tempGoalTypes = new List<SplitForceVariationType>
			{ 
				SplitForceVariationType.Goal, 
                SplitForceVariationType.Goal
			};
			
			KeyPurchasingTest newTest = new KeyPurchasingTest (SplitForceConstants.TestNames.KEY_PURCHASING_TEST, tempFieldNames, tempGoalNames, tempGoalTypes);
			return newTest;
		}
	}
}
