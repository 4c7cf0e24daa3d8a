using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Daily reward popup holding one icon and one list of data for each of five days.
/// </summary>
public class DailyRewardPopup : MonoBehaviour 
{
	#region Const
	
	private const string PREFAB_NAME = "33.x_Popup_DailyReward";
	
	private const string REWARD_LABEL = "rewards";
	
	/// <summary>
	/// Used to seperate item types an their data
	/// </summary>
	private const string OBJECT_DELIMITER = "|";
	/// <summary>
	/// Used to seperate Type and Id
	/// </summary>
	private const string PAIR_DELIMITER = "=";
	/// <summary>
	/// Used to seperate Quantity and Prestige Level
	/// </summary>
	private const string DATA_DELIMITER = ";";
	
	#endregion

	#region Fields
	[SerializeField]
	DailyRewardIcon _dayOne;
	[SerializeField]
	DailyRewardIcon _dayTwo;
	[SerializeField]
	DailyRewardIcon _dayThree;
	[SerializeField]
	DailyRewardIcon _dayFour;
	[SerializeField]
	DailyRewardIcon _dayFive;

	private List<string> _dayOneData;
	private List<string> _dayTwoData;
	private List<string> _dayThreeData;
	private List<string> _dayFourData;
	private List<string> _dayFiveData;
	#endregion
}
