/*
 * Lists folder prefixes for loading assets by path. Every value ends in '/', so a caller appends
 * just the asset name, e.g. PARTICLES + "Spark" gives "Particles/Spark".
 */
namespace Constants
{
	public class ResourcesPaths
	{
		/// <summary>
		/// A load by path finds nothing unless these values match the asset folder names exactly,
		/// spelling and case included, so a folder rename must be mirrored here. CONSUMABLE and
		/// KILL_COIN_CONSUMABLES, like CHEST and SHARDS, name separate folders.
		/// </summary>
		public const string ABILITIES 				= "Abilities/";
		public const string ARENAS 					= "Arenas/";
		public const string CHARACTERS 				= "Characters/";
		public const string CHAMPIONS 				= "Champions/";
		public const string DAILY_CHALLENGES		= "DailyChallenges/";
		public const string DECALS 					= "Decals/";
		public const string DROPS 					= "Drops/";
		public const string EVENTS 					= "Events/";					
		public const string GUI_FOLDER 				= "GUI/";
		public const string HEAT_MAP_RESOURCES 		= "HeatMapResourcs/";
		public const string LEVEL_PART_DATA 		= "LevelPartData/";
		public const string MELEE_WEAPONS			= "MeleeWeapons/";
		public const string PARTICLES 				= "Particles/";
		public const string PROJECTILES 			= "Projectiles/";
		public const string SOUNDS 					= "Sounds/";
		public const string SPLATTERS				= "Splatters/";
		public const string STICKY_GRENADES			= "StickyGrenades/";
		public const string WEAPONS					= "Weapons/";
		public const string KILL_COIN_CONSUMABLES	= "KillCoinConsumables/";
		public const string ICONS					= "Icons/";
		public const string SKINS					= "Skins/";
		public const string AUGMENTS 				= "Augments/";
		public const string MENU_OBJECTS			= "MenuObjects/";
		public const string KEYS					= "Keys/";
		public const string BOOSTS 					= "Boosts/";
		public const string IN_APP_PURCHASE			= "IAP/";
		public const string REWARD_ICONS			= "RewardIcons/";
		public const string MUZZLE_FLASHES			= "MuzzleFlashes/";
		public const string WALLET					= "Wallet/";
		public const string ANNOUNCER				= "Announcer/";
		public const string ARMOR					= "Armor/";
		public const string TILES					= "Tiles/";
		public const string SHARDS					= "Shards/";
		public const string CHEST					= "Chest/";
		public const string CONSUMABLE				= "Consumable/";
		public const string CURRENCY				= "Currency/";
	}
}
