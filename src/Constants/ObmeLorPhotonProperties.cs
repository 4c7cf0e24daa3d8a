/*
 * Groups fixed strings under nested static classes for chat, per-player and per-room settings, so
 * callers write a qualified name such as ObmeLorPhotonProperties.Room.LEVEL instead of retyping
 * the literal.
 */
using UnityEngine;

namespace Constants
{
	public static class ObmeLorPhotonProperties
	{
		public static class Chat 
		{
			public const string DEV_APP_ID = "YOUR_DEV_CHAT_APP_ID";
			public const string RELEASE_APP_ID = "YOUR_RELEASE_CHAT_APP_ID";
			/// <summary>
			/// This is a count, not a key; as a const it is copied into calling code at compile
			/// time, so a change reaches only code that is recompiled.
			/// </summary>
			public const int MAX_CHAT_HISTORY = 50;
		}

		public static class Player
		{
			public const string TEAM = "Team";
			public const string PLAYER_PROFILE = "PlayerProfile";
			public const string KILLS = "Kills";
			public const string DEATHS = "Deaths";
			public const string LOADOUT = "Loadout";
			/// <summary>
			/// The field is named SCORE but holds "ChallengeScore"; any lookup uses the string
			/// value, not the field name.
			/// </summary>
			public const string SCORE = "ChallengeScore";
			public const string HIT_ENTRANCE = "HitEntrance";
			public const string READY = "Ready";
			/// <summary>
			/// Player.RANK and Room.RANK both hold "Rank" but are separate constants, so editing
			/// one leaves the other unchanged.
			/// </summary>
			public const string RANK = "Rank";
			public const string WEEKLY_CHALLENGE_SCORE = "WeeklyChallengeScore";
		}

		public static class Room
		{
			public const string ROOM_NAME = "RoomName";
			public const string AI_ROOM ="AIRoom";
			public const string LEVEL = "Level";
			public const string INVITES = "Invites";
			public const string GAME_MODE = "GameMode";
			public const string TEAM_COUNT = "TeamCount";
			public const string FRIENDLY_FIRE = "FF";
			public const string GAME_STARTED = "Started";
			public const string MATCH_START_TIME = "MatchStartTime";
			public const string MATCH_LENGTH = "MatchLength";
			public const string MATCH_END_POINT = "MatchEndPoint";
			public const string PRIVATE_MATCH = "PrivateMatch";
			public const string ALPHA = "Alpha";
			public const string IS_CHALLENGE = "IsChallenge";
			public const string HAS_ENDED = "HasEnded";
			public const string RANK = "Rank";
			public const string NOT_ENOUGH_TIME_LEFT = "NotEnoughTimeLeft";
			public const string LOADING_COMPLETED = "LoadingCompleted";
		}
	}
}
