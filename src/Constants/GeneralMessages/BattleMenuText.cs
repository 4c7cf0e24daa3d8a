/*
 * Status and error strings for the battle menu, covering matchmaking search results and room
 * joining.
 */
namespace Constants.GeneralMessages
{
	public class BattleMenuText
	{
		public const string SEARCHING_STRING 	= "Searching...";
		public const string NO_MATCHES_FOUND 	= "No matches found!";
		public const string REMOVED_FROM_GAME 	= "You have been removed from the game.";
		public const string JOINING_ROOM_MESSAGE	= "Joining Room...";
	}
}
