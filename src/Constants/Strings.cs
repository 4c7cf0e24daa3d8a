/*
 * Holds user-facing message text as const strings under Constants.ErrorMessages, with one static
 * class per feature area such as account changes, clans, login, mail, Photon and guest accounts.
 * Some entries are success or prompt text rather than errors. Some are composite format strings
 * with a {0} slot, and some are prefixes meant to have text appended. Several names recur across
 * classes, with the same or different text, so each must be qualified by its class.
 */
namespace Constants
{
	namespace ErrorMessages
	{
		/// <summary>
		/// Errors concerned with playing a match
		/// </summary>
		public static class BattleMenuErrorMessages
		{
			public const string GAME_IS_FULL = "Failed to join game because it is full.";
			public const string FAILED_TO_JOIN_GAME = "Failed to join the game.";
		}
		/// <summary>
		/// Error messages for changing email password or gamertag
		/// </summary>
		public static class ChangeAccountErrorMessages
		{
			/// <summary>
			/// Success text sits beside the errors here; CHANGE_GAMERTAG_SUCCESS ends in ": " so
			/// the new gamertag can be appended, e.g. "Successfully changed Gamertag to: Alpha".
			/// </summary>
			public const string CHANGE_PASSWORD_SUCCESS  = "Successfully changed password!";
			public const string CHANGE_EMAIL_SUCCESS = "Successfully changed email!";
			public const string CHANGE_GAMERTAG_SUCCESS = "Successfully changed Gamertag to: ";

			public const string EMAIL_NO_MATCH_ERROR = "Error: Emails do not match";
			public const string PASSWORD_NO_MATCH_ERROR = "Error: Passwords do not match";
			public const string PASSWORD_WEAK_ERROR = "Error: Password too weak.";

			public const string DEFAULT_GAMERTAG_ERROR = "Error: Failed to change gamertag.";
			public const string DEFAULT_PASSWORD_ERROR = "Error: Failed to change password.";
			public const string DEFAULT_EMAIL_ERROR = "Error: Failed to change email.";

			public const string EMAIL_IN_USE_ERROR = "Error: Email already in use.";
			public const string GAMERTAG_TAKEN_ERROR = "Error: Gamertag not available.";
			/// <summary>
			/// INVALID_GAMERTAG and PASSWORD_WEAK_ERROR repeat the text of
			/// LoginErrorMessages.INVALID_GAMERTAG and WEAK_PASSWORD as separate constants, so
			/// editing one copy leaves the other unchanged.
			/// </summary>
			public const string INVALID_GAMERTAG = "Error: Invalid Gamertag.";
		}

		/// <summary>
		/// Errors for inviting a player to be your clan
		/// </summary>
		public static class ClanInviteMessages
		{
			public const string CLAN_INVITE_FAIL = "Failed to send clan invite";
			public const string JOINED_CLAN_SUCCESS = "You joined a clan!";
			public const string JOINED_CLAN_FIALED = "Failed to join clan.";
		}

		/// <summary>
		/// Clan join and creation messages; CLAN_REQUEST_SENT is a status rather than a failure.
		/// </summary>
		public static class CreateClanErrorMessages
		{
			public const string PART_OF_A_CLAN = "Cannot join a clan while already a member of a clan";
			public const string NOT_INVITED = "Cannot join clan without an invite";
			public const string UNABLE_TO_ADD_CLAN_USER = "Unable to add user to clan";
			public const string CLAN_DOES_NOT_EXIST= "Clan does not exist";
			public const string ALREADY_MEMBER_OF_THIS_CLAN = "You are already a member of this clan";
			public const string INVALID_REQUESTER = "Invalid User";
			public const string CLAN_NOT_ENABLED = "Clan is not enabled";
			public const string CLAN_REQUEST_SENT = "Sent request to join clan";
			public const string CLAN_NAME_ALREADY_EXISTS = "Clan name already exists";
			/// <summary>
			/// This is a composite format string that needs string.Format with one argument, e.g.
			/// the argument "timeout" gives "Error joining clan: timeout"; shown unformatted, the
			/// literal {0} remains.
			/// </summary>
			public const string UNKNOWN_ERROR = "Error joining clan: {0}";
		}
		
		/// <summary>
		/// Errors for general facebook issues
		/// </summary>
		public static class FacebookErrorMessages
		{
			public const string NOT_LOGGED_INTO_FACEBOOK = "Not logged into Facebook!";
		}
		
		/// <summary>
		/// Errors for sending a friend invite
		/// </summary>
		public static class FriendInviteErrorMessages
		{
			public const string ACCOUNT_NOT_CREATED = "Error: The account does not exist.";
			public const string DUPLICATE = "Error: You are already friends.";
			/// <summary>
			/// UNKNOWN_ERROR also exists in CreateClanErrorMessages and LoginErrorMessages with
			/// different text, so the class name decides which message appears.
			/// </summary>
			public const string UNKNOWN_ERROR = "Error: An unknown error has occured.";
			public const string FRIEND_INVITE_FAILURE = "Error sending invite.";
		}
		/// <summary>
		/// Errors for general connections
		/// </summary>
		public static class GeneralErrorMessages
		{
			public const string APPLICATION_OUT_OF_DATE = "Error: Your application must update to play!";
			public const string NO_INTERNET = "Error: No internet connection detected.";
			public const string COULDNT_CONNECT = "Error: Unable to connect to ObmeLor Network";
			public const string MISSING_DATA_ERROR = "Error: missing data.";
		}
		/// <summary>
		/// Errors for in-app purchases
		/// </summary>
		public static class InAppPurchaseErrorMessages
		{
			public const string GOOGLE_PLAY_ACCOUNT = "Be sure you are logged in to a Google Play account to make a purchase.";
			public const string VERIFICATION_ERROR = "There was an issue verifying your purchase.";
			public const string TRANSACTION_PROBLEM = "The transaction has been cancelled or failed.";
		}
		/// <summary>
		/// Errors for logging in
		/// </summary>
		public static class LoginErrorMessages
		{
			/// <summary>
			/// The first two are notices rather than errors and, unlike the rest of this class,
			/// carry no "Error:" prefix.
			/// </summary>
			public const string YOU_HAVE_BEEN_LOGGED_OUT = "You have been logged out.";
			public const string SESSION_EXPIRED = "Your session has expired.";
			public const string INVALID_GAMERTAG = "Error: Invalid Gamertag.";
			public const string INVALID_PASSWORD = "Error: Invalid Password.";
			public const string INVALID_EMAIL = "Error: Invalid Email.";
			public const string DUPLICATE_EMAIL = "Error: Email address already taken.";
			public const string WEAK_PASSWORD = "Error: Password too weak.";
			public const string GAMERTAG_NOT_UNIQUE = "Error: Gamertag is already taken.";

			public const string EMAIL_MATCH = "Error: Email confirmation does not match!";
			public const string PASSWORD_MATCH = "Error: Password confirmation does not match!";
			public const string UNKNOWN_ERROR = "Error: Unknown error.";
		}
		/// <summary>
		/// Errors for sending and receiving direct mail
		/// </summary>
		public static class MessageErrorMessages
		{
			/// <summary>
			/// This format string has one {0} slot for the player's name, which sits between an
			/// opening bracketed colour tag and the closing [-] tag.
			/// </summary>
			public const string BLOCK_USER_FORMAT = "Are you sure you would like to block messages from [ff0000]{0}[-]?";
			public const string UNBLOCK_USER_TEXT = "Are you sure you want to allow messages from this player?";
			public const string BANNED_MESSAGE = "This user has banned you from sending them messages.";

			public const string SEND_MAIL_FAIL = "Cannot send user mail at this time.";

			/// <summary>
			/// An empty subject and an empty body have separate messages, so each field can be
			/// reported on its own.
			/// </summary>
			public const string EMPTY_SUBJECT_TEXT = "Message subject cannot be empty";
			public const string EMPTY_MESSAGE_TEXT = "Message body cannot be empty";
		}
		/// <summary>
		/// Errors for dealing with photon
		/// </summary>
		public static class PhotonErrorMessages
		{
			/// <summary>
			/// These are room join, room creation and disconnection texts, kept apart from
			/// BattleMenuErrorMessages.FAILED_TO_JOIN_GAME.
			/// </summary>
			public const string JOIN_ROOM_FAILED = "Failed to join room.";
			public const string Create_ROOM_FAILED = "Failed to create room.";
			public const string DISCONNECT_MESSAGE = "You have been disconnected from the server.";
		}
		
		/// <summary>
		/// Prompts, labels and recommendations for accounts not yet set up, rather than error text.
		/// </summary>
		public static class AnonymousAccountMessages
		{
			public const string SETUP_ACCOUNT_MESSAGE_PURCHASE = "We recommend you setup your user account before making purchases or you may lose data";	
			public const string SETUP_ACCOUNT_MESSAGE_LOGOUT = "We recommend you setup a user account before logging out or you will lose data.";
			public const string GAMERTAG_MESSAGE = "Gamertag";
			public const string PASSWORD_MESSAGE = "Password";
			public const string EMAIL_MESSAGE = "Email";
			public const string EDIT_ACCOUNT = "Edit Account";
			public const string LOGOUT = "Logout";
			public const string MUST_LOGIN_MESSAGE = "You must login to access this menu";
			/// <summary>
			/// The text ends at "set your" with no trailing space or punctuation, so whatever is
			/// appended needs its own leading space, e.g. adding " Email" gives "To ensure access
			/// to your account please set your Email".
			/// </summary>
			public const string BASE_UPDATE_ACCOUNT_MESSAGE = "To ensure access to your account please set your";
			public const string PROBLEM_UPDATING = "There was a problem updating your account.";
		}
	}

}
