/*
 * Defines fixed string labels for event data fields. Many values are abbreviated or differ from
 * their constant names (HIGHEST_KILL_STREAK is "HighKS"), so match recorded data against the
 * value, not the name.
 */
using UnityEngine;

namespace Constants
{
	public class EventDataLabels
	{
		public const string START 			= "start";
		public const string END 			= "end";
		public const string DEVICE_OS 		= "OS";
		public const string DEVICE_MODEL 	= "Model";
		public const string LEVEL_NAME 		= "arena";
		public const string KILLS			= "Kills";
		public const string DEATHS			= "Deaths";
		public const string KILL_COINS		= "KillCoin";
		public const string HIGHEST_KILL_STREAK = "HighKS";
		public const string NUMBER_KILL_STREAK = "NumberKS";
		public const string NUMBER_DOUBLE_KILLS = "NumberDK";
		public const string DURATION		= "Duration";
		public const string PLAYER			= "PLAYER";
		public const string CONSUMABLE		= "Consm";
		public const string SKIN			= "Skin";
		public const string WALLET_POPUP	= "Wallet";
		public const string EXCHANGE		= "Exchange";
		public const string INFO			= "Info";
		public const string RANGE			= "Range";
		public const string EQUIP_MENU		= "Equip";
		public const string RESPAWN_MENU	= "Respn";
		/// <summary>
		/// REMOVE and EQUIP end in a space, so a word can be appended directly, e.g. EQUIP +
		/// "Rifle" gives "Equip Rifle"; EQUIP_MENU differs from EQUIP only by that space.
		/// </summary>
		public const string REMOVE			= "Remove ";
		public const string EQUIP			= "Equip ";
		public const string COUNTRY_CODE	= "country";
		public const string LANGUAGE_CODE	= "lang";
		public const string CARRIER_LABEL	= "carrier";
	}
}
