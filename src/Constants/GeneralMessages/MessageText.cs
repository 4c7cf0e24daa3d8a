/*
 * Groups user-facing message strings by feature into separate constant classes. Some are complete
 * sentences, while others are fragments or format templates to be completed with data at run time.
 */
using UnityEngine;

namespace Constants.GeneralMessages
{
	public class MessageText
	{		
		/// <summary>
		/// The {0} placeholder is filled by string.Format, e.g. with "Player1" it reads "Are you
		/// sure you want to remove Player1 from your friends list?".
		/// </summary>
		public const string CONFIRM_REMOVE_FRIEND_FORMAT 	= "Are you sure you want to remove {0} from your friends list?";
	}
	
	/// <summary>
	/// The first three strings label three join policies (invite, application, open).
	/// REQUEST_CLAN_INVITE and REQUEST_CLAN_INVITE_SUBJECT form the body and subject of one request
	/// message.
	/// </summary>
	public class ClanMessageText
	{
		public const string INVITE_ONLY 					= "Invite Only";
		public const string APPLICATION_ONLY 				= "Apply Now";
		public const string ANYONE_CAN_JOIN 				= "Open";
		public const string REQUEST_CLAN_INVITE 			= "I'd like to join your clan!";
		public const string REQUEST_CLAN_INVITE_SUBJECT 	= "Clan Membership Request";
		public const string SEND_BUTTON_TEXT 				= "Send Request";
		public const string TAP_HERE 						= "Tap Here";
	}

	public class FriendInviteText
	{
		public const string INVITE_SENT 					= "Invite sent.";
	}
	
	/// <summary>
	/// Blank lines split the lines into groups: in-match control lessons ending with END, a chest
	/// and key flow, a wallet and shop purchasing flow, and a battle menu introduction. The text is
	/// fixed, so changing a lesson means editing it here.
	/// </summary>
	public class TutorialText
	{
		public const string INTRO 			= "Welcome to the BBU Training Arena. I'm aBBi - your guide to keeping your worthless hide in one piece.";
		public const string MOVE 			= "Touch here to move, leadbutt.";
		public const string KEEP_MOVING		= "Keep Moving, slacker!";
		public const string SPRINT 			= "Holding forward makes you sprint. You need the workout.";
		public const string SWIPE 			= "Swipe in this area to move the camera and aim... poorly.";
		public const string JUMP 			= "Press here to jump around like an idiot.";
		public const string SHOOT 			= "Now let's burn through valuable ammo.  Hold to shoot.";
		public const string KEEP_SHOOTING	= "Nobody told you to stop! Hold to fire!";
		public const string RELOAD 			= "Now press here to reload.";
		public const string WEAPON_SWITCH 	= "You can bring two weapons into battle. Tap here to switch between them.";
		public const string ABILITY 		= "This fires your special ability. Each character has three. Hooray - you're special.";
		public const string MELEE 			= "Use the Melee button when people stop respecting your boundaries.";
		public const string SCORE 			= "Killing or capturing a flag increases team score. If your team has more, you win. Yaaay.";
		public const string TOKENS 			= "These are Kill Tokens. Running into them like a jerk adds to your bank.";
		public const string DYING			= "Die, and you're out of the game. *Try* to avoid that.";
		public const string GEAR_SELECT		= "Gear up here. Choose carefully - no swapping 'til you die again. I'm sure it'll be soon.";
		public const string LEADERBOARD 	= "Check the Leaderboard to see how much better everyone else is at the game.";
		public const string RESPAWN 		= "This respawns you.  I think you'll become very familiar with this button.";
		public const string OVERCLOCK 		= "Use your Kill Tokens to become all blue and Overclock-y. I hope this helps you compensate.";
		public const string END 			= "That's it.  Good luck with the running and shooting.";
		
		public const string PRESS_SHOP 						= "Time to Gear Up!";
		public const string PRESS_KEYS 						= "Tap the button to use your keys!";
		public const string UNLOCK_CHEST 					= "Let's unlock a Chest!";
		public const string TAP_TO_UNLOCK					= "Tap here to unlock";
		public const string CONGRATS 						= "Congratulations on your new weapon! Chests hold many unique and rare items, like this one!";
		public const string EXIT_CHEST_MENU 				= "Let's go equip that new weapon! Tap here to exit";
		public const string ENDING 							= "Now equip that shiny new toy and go kill some huggables!";
		public const string NO_KEY							= "Now we have a Chest but no Key - let's fix that.";
		
		public const string SHOW_BOOSTS						= "The left side is where you buy Boosts.";
		public const string SHOW_KEYS 						= "The right side is where you buy Keys.";
		public const string WALLET_MENU 					= "This menu allows you to purchase Keys and Boosts.";
		public const string BUY_KEY 						= "First one's on the house. Here's a free Key!";
		public const string FREE_REWARDS_TITLE				= "Congratulations, you just got your first chest!";
		/// <summary>
		/// Uses a typographic apostrophe (’) rather than the ASCII one, so the display font must
		/// contain that glyph.
		/// </summary>
		public const string FREE_REWARDS_SUBTITLE			= "Let’s open it!";
		public const string CONTINUE						= "Continue!";
		public const string A_KEY							= "a key!";
		public const string CLOSE_WALLET_MENU				= "Now close the Wallet Menu.";
		public const string GO_TO_SHOP_MENU 				= "On to the Shop Menu!";
		public const string GO_TO_SECONDARY_WEAPONS			= "Tap on Secondary Weapons.";
		public const string GO_TO_WACKY_WEAPONS 			= "Now tap on Whacky Weapons.";
		public const string GO_TO_DAISY_CUTTER				= "Select your Daisy Cutter.";
		public const string PRESS_EQUIP						= "Now Equip it!";
		public const string PURCHASING_END 					= "All finished! Now go kick some Battle Bear Butt!";
		
		public const string FIGHT 							= "Time to Battle!";
		public const string BATTLE_MENU 					= "Pressing one of these will get you into battle.";
		/// <summary>
		/// The escaped quotes put literal double quotes around the mode name in the shown text.
		/// </summary>
		public const string CREATE_GAMES 					= "\"Create Games\" does not affect points. Maker sets the rules, and everything can be used.";
		public const string FREE_BATTLE 					= "\"Unranked\" is exactly like Create Games, however you are not the creator and therefore unable to set rules.";
		public const string RANK_PLAY 						= "\"Ranked Play\" is where the action is! All matches are 4v4 Team Deathmatch and last 5 min.";
		public const string RANK_PLAY2						= "All matches are 4v4 Team Deathmatch and last five minutes.";
		public const string SEASONS 						= "Seasons last a few months and then reset. Gear and weapons rotate to keep things fresh.";
		public const string BEGIN_MATCH 					= "Now become the top Battle Bear! Tap Ranked Play to begin!";
	}
			
	public class InAppPurchaseMessages
	{
		/// <summary>
		/// Ends with a space so the received item can be appended directly, e.g. VERIFIED + "100
		/// Gems" gives "Congratulations! You have received 100 Gems".
		/// </summary>
		public const string VERIFIED = "Congratulations! You have received ";
	}
	
	/// <summary>
	/// Three groups: a question with two answer buttons, a feedback prompt with its send button and
	/// confirmation, and a rating prompt with its button.
	/// </summary>
	public class RateAppMessages
	{
		public const string HOW_IS_IT 					= "How's the game? Please give us feedback!";
		public const string LOVE_IT 					= "Love it!";
		public const string HATE_IT 					= "Hate it!";
		
		public const string IMPROVE_FEEDBACK 			= "Please leave us feedback on how we can improve your experience.";
		public const string SEND_FEEDBACK 				= "Send feedback";
		public const string FEEDBACK_SENT 				= "Feedback sent!";
		
		public const string GREAT_FEEDBACK 				= "Great! Please take a moment to leave a rating on our app store page!";
		public const string RATE_IT 					= "Rate it!";
	}
}
