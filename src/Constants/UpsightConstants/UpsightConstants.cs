/*
 * Supplies fixed strings for building analytics events: category values in St1, event names,
 * metadata keys and values, and, in General, key names plus the JSON punctuation needed to
 * assemble payloads by concatenation. Because every value is const, it is copied into calling code
 * at compile time. The string value, not the field name, is what appears in any built text.
 */
using UnityEngine;

namespace Constants.UpsightConstants
{
	/// <summary>
	/// These are key names and single-character JSON tokens; e.g. OPENOBJECT + ESCAPEDQUOTE + VALUE
	/// + ESCAPEDQUOTE + COLON yields {"v": with the value still to follow.
	/// </summary>
	public static class General
	{
		public const string ST1 = "st1";
		public const string ST2 = "st2";
		public const string ST3 = "st3";
		public const string DATA = "data";
		public const string VALUE = "v";
		public const string LEVEL = "l";
		public const string COLON = ":";
		public const string COMMA = ",";
		/// <summary>
		/// Despite its name this is a single double-quote character, because \" inside a C# literal
		/// is an escape; no backslash ends up in the string.
		/// </summary>
		public const string ESCAPEDQUOTE = "\"";
		public const string OPENOBJECT = "{";
		public const string CLOSEOBJECT = "}";
		public const string USERID = "userid";
	}

	public static class St1
	{
		public const string TUTORIAL = "Tutorial";
		public const string PURCHASE = "Purchase";
		public const string GENERAL = "General";
		public const string GAME_PLAY = "GamePlay";
		public const string USER_DATA = "UserData";
	}

	/// <summary>
	/// Several values differ from their field names, e.g. CREATE_SN_ACCOUNT holds
	/// "CreatedSNAccount", and only the value appears in built text.
	/// </summary>
	public static class EventNames
	{
		public const string TOTAL_PATCHING_TIME = "TotalPatchingTime";
		public const string MOVEMENT_TUTORIAL_TIME = "MovementTutorialTime";
		public const string CAMERA_TUTORIAL_TIME = "CameraTutorialTime";
		public const string JUMP_TUTORIAL_TIME = "JumpTutorialTime";
		public const string FIRING_TUTORIAL_TIME = "FiringTutorialTime";
		public const string WEAPON_SWITCHING_TUTORIAL_TIME = "WeaponSwitchingTutorialTime";
		public const string ABILITY_TUTORIAL_TIME = "AbilityTutorialTime";
		public const string MELEE_TUTORIAL_TIME = "MeleeTutorialTime";
		public const string TOKEN_TUTORIAL_TIME = "TokenTutorialTime";
		public const string TOTAL_TUTORIAL_TIME = "TotalTutorialTime";
		public const string START_OF_PURCHASE_TUTORIAL = "StartOfPurchaseTutorial";
		public const string KEY_MENU_TUTORIAL = "KeyMenuTutorial"; 
		public const string UNLOCK_CHEST_TUTORIAL = "UnlockChestTutorial"; 
		public const string EQUIP_TUTORIAL = "EquipTuorial";
		public const string START_OF_PVP_TUTORIAL = "StartOfPVPTutorial";
		public const string BATTLE_MENU_TUTORIAL = "BattleMenuTutorial";
		public const string FIRST_MATCH_STARTED = "FirstMatchStarted";
		public const string CHESTS_UNLOCKED_IN_A_ROW = "ChestsUnlockedInARow";
		public const string BOOST_PURCHASE = "BoostPurchase";
		public const string KEY_PURCHASE = "KeyPurchase";
		public const string TEAM_WIN = "TeamWin";
		public const string MATCH_WON = "MatchWon";
		public const string MATCH_LOST = "MatchLost";
		public const string CUSTOMIZATION = "Customization";
		public const string LOADOUT = "Loadout";
		public const string EARNED_CURRENCY = "EarnedCurrency";
		public const string LOGGED_IN_WITH_FACEBOOK = "LoggedInWithFacebook";
		public const string CREATE_SN_ACCOUNT = "CreatedSNAccount";
		public const string CREATE_GUEST_ACCOUNT = "CreatedGuestAccount";
		public const string JOINED_CLAN = "JoinedClan";
		public const string LEFT_CLAN = "LeftClan";
		public const string CREATED_CLAN = "CreatedClan";
	}

	/// <summary>
	/// Besides the keys, YES and NO represent yes/no answers as the text "Yes" or "No", not as JSON
	/// booleans.
	/// </summary>
	public static class MetaData
	{
		public const string TIME_IN_SECONDS = "TimeInSeconds";
		public const string CONTINUED = "Continued";
		public const string MATCH_STARTED = "MatchStarted";
		public const string TOTAL_KILLS = "TotalKills";
		public const string PLAYER_KILLS = "PlayerKills";
		public const string PLAYER_CAPTURES = "PlayerCaptures";
		public const string TOTAL_CAPTURES = "TotalCaptures";
		public const string TIME_LIMIT = "TimeLimit";
		public const string POINT_LIMIT = "PointLimit";
		public const string RANKED_MATCH = "RankedMatch";
		public const string MATCH_LENGTH = "MatchLength";
		public const string YES = "Yes";
		public const string NO = "No";
		public const string WEAPONS = "Weapons";
		public const string GEAR = "Gear";
		public const string AUGMENTS = "Augments";
		public const string CHARACTER_AUGMENT = "CharacterAugments";
		public const string WEAPON_AUGMENT = "WeaponAugments";
	}

}
