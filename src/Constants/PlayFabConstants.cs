/*
 * Gathers PlayFab settings: delimiter characters for attribute strings, currency codes, player
 * data keys, catalog names, and a table mapping numeric currency ids to display names and icon
 * paths.
 */
using System.Collections.Generic;
namespace Constants
{
    /// <summary>
    /// Defines PlayFab constants.
    /// </summary>
    public static class PlayFabConstants
    { 
        public const string TITLE_ID = "YOUR_PLAYFAB_TITLE_ID";
		/// <summary>
		/// The names rank these delimiters first, second and third. Because they are distinct
		/// characters, a string can be split on ',' first, then ';', then '=' without the levels
		/// clashing.
		/// </summary>
		public const char 	ATTRIBUTE_DELIMITER 			= ',';
		public const char 	SECONDARY_ATTRIBUTE_DELIMITER 	= ';';
		public const char 	TERTIARY_ATTRIBUTE_DELIMITER 	= '=';
		public const string HARD_CURRENCY_CODE 				= "01";
		public const string SOFT_CURRENCY_CODE 				= "02";
		public const string DESCRIPTION_LABEL				= "Description";
		public const string PLAYFAB_ID_KEY 					= "PFID";
		
        public struct PlayerDataKeys
        {
            public const string EQUIPPED_ACCOUNT_ICON = "equippedAccountIcon";
            public const string LAST_PLAYED_CHARACTER = "lastPlayedCharacter";
        }


        public static readonly string[] CATALOG_NAMES = new string[]
        {
            "Champions", 
            "Skins", 
            "StatusEffects", 
            "Weapons", 
            "Abilities", 
            "Melee", 
            "Consumables", 
            "Armor",
            "AccountIcons",
			"InAppPurchases"
        };
	
		// Currency Icons
		public static readonly string CURRENCY_ICONS_PATH = "GUI/Icons/Currency/";
		/// <summary>
		/// Declared after CURRENCY_ICONS_PATH because static field initializers run in textual
		/// order. If it were moved above, the prefix would still be null, and key 2 would get
		/// "IC1_SoftCurrency" instead of "GUI/Icons/Currency/IC1_SoftCurrency".
		/// </summary>
		public static readonly Dictionary<int, CurrencyInfo> CURRENCY_DICTIONARY = new Dictionary<int, CurrencyInfo>
		{
			{ 1, new CurrencyInfo( "Gems", CURRENCY_ICONS_PATH +"IC2_HardCurrency" ) },
			{ 2, new CurrencyInfo( "Gold", CURRENCY_ICONS_PATH +"IC1_SoftCurrency" ) },	
			{ 3, new CurrencyInfo( "Oliver Armor Piece", CURRENCY_ICONS_PATH +"IC24_OliverPiece" ) },
		  	{ 4, new CurrencyInfo( "Astoria Armor Piece" , CURRENCY_ICONS_PATH +"IC22_AstoriaPiece" ) },
		  	{ 5, new CurrencyInfo( "Graham Armor Piece" , CURRENCY_ICONS_PATH +"IC23_GrahamPiece" ) },
		  	{ 6, new CurrencyInfo( "Riggs Armor Piece", CURRENCY_ICONS_PATH +"IC25_RiggsPiece" ) },
		  	{ 7, new CurrencyInfo( "Wil Armor Piece", CURRENCY_ICONS_PATH +"IC26_WilPiece" ) },
			{ 8, new CurrencyInfo( "Titanium Piece", CURRENCY_ICONS_PATH +"IC27_TitaniumPiece" )  }
		};       
    }

	/// <summary>
	/// A value type: default(CurrencyInfo), which TryGetValue yields for a missing key, leaves both
	/// fields null.
	/// </summary>
	public struct CurrencyInfo
	{
		public string friendlyName;
		public string iconPath;
		public CurrencyInfo(string name, string icon)
		{
			friendlyName = name;
			iconPath = icon;
		}
	}  
}
