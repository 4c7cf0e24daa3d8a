/*
 * Defines event name strings, each at most five characters long (e.g. "fstIn"); recorded events
 * carry these values, not the constant names.
 */
using UnityEngine;

namespace Constants
{
	public class EventLabels
	{
		public const string FIRST_INSTALL 	= "fstIn";
		public const string SESSION 		= "sessn";
		public const string DEVICE_INFO 	= "hrdwr";
		public const string LEVEL 			= "level";
		public const string EQUIPMENT_USE	= "eqpmt";
		public const string EQUIP_MENU_FUNNEL	= "eqpF";
		public const string GAME_MENU_FUNNEL	= "gameF";
		public const string LOCALE 			= "local";
		public const string CARRIER_NAME	= "carri";
	}
}
