/*
 * Holds the key strings under which player preferences and account state are saved.
 */
namespace Constants
{
  	public class PlayerPrefConstants
  	{
		/// <summary>
		/// Saved values are found only by exact key. Changing a string here makes anything saved
		/// under the old key unreachable, and a new key must differ from every existing value or
		/// two settings would overwrite each other. Some values differ from their constant names
		/// (REMIND_RATE_APP_LAUNCHES is "RRAL"), so match by value when reading stored data.
		/// </summary>
		public const string LAST_LOGIN_METHOD		= "LastLoginMethod";
		public const string FIRE_BUTTON				= "FireButton";
		public const string DYNAMIC_MOVE			= "DynamicJoystick";
		public const string SENSITIVITY				= "Sensitivity";
		public const string MUSIC_VOLUME			= "MusicVolume";
		public const string SOUND_EFFECTS_VOLUME	= "SoundEffectsVolume";
		public const string OBMELOR_USER_NAME			= "ObmeLorUserName";
		public const string OBMELOR_USER_ID			= "ObmeLorUserId";
		public const string OBMELOR_USER_CATALOG		= "ObmeLorUserCat";
		public const string OBMELOR_USER_TOKEN 	  	= "ObmeLorServerCat";
		public const string NOTIFICATION_IDS 		= "NotificationIds";
		public const string INVERT_CONTROL			= "InvertControl";
		public const string FIRST_PERSON_MODE_ENABLED = "FirstPersonMode";
		public const string CLAN_NOTIFY				= "ClanNotifications";
		public const string FIRST_INSTALL			= "FirstInstall";
		public const string FILTER_SETTINGS			= "FilterSettings";
		public const string ANONYMOUS_USER			= "AnonymousUser";
		public const string SET_PASSWORD			= "SetPassword";
		public const string SET_GAMERTAG			= "SetGamertag";
		public const string SET_EMAIL				= "SetEmail";
		public const string RANKED_ROOM_DATA		= "RankedRoomData";
		public const string COMPLETED_PLAY_TUTORIAL	= "PlayTutorialCompletion";
		public const string EVERYPLAY_ENABLED		= "EveryplayEnabled";
		public const string MATCHES_PLAYED			= "MatchesPlayed";
		public const string HAS_PROMPT_RATE_APP		= "HasPromptRateApp";
		public const string REMIND_RATE_APP_LAUNCHES = "RRAL";
		public const string PATCHING_URL_INDEX		= "PatchingUrlIndex";
		public const string DEV_KEY					= "DevKey";
		public const string EMAIL 			= "Email";
		public const string PASSWORD 		= "PW";
	}
}
