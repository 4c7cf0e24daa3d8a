using ObmeLor.Common;
using System;
using System.Linq;
using System.Collections.Generic;

public class BaseProfile
{
    #region PublicMembers 

    /// <summary>
    /// Gets or sets the game item ID.
    /// </summary>
    public string GameItemId { get; set; }

    /// <summary>
    /// Gets or sets the display name (title).
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the description.
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// Gets or sets the type of the game item.  Useful for casting.
    /// </summary> 
    public Enums.EntityType Type { get; set; }

    /// <summary>
    /// Gets or sets the level requirement.
    /// </summary>
    public int LevelRequirement { get; set; }

    /// <summary>
    /// Gets or sets the cost of the game item. 
    /// </summary>
    public Dictionary<Enums.CurrencyType, uint> Cost { get; set; }

    /// <summary>
    /// Indicates if the profile is in the Shop.
    /// </summary>
    public bool IsForSale { get; set; }

    /// <summary>
    /// Gets or sets the icon name.
    /// </summary>
    public string IconName { get; set; }

    /// <summary>
    /// Indicates if the related game item has at least one cost in the game item cost dictionary.
    /// </summary> 
    public bool HasCost
    {
        // Only entries with a currency above None count, so a None-only cost means the item is
        // free.
        get { return Cost != null && Cost.Any(c => c.Key > Enums.CurrencyType.None); }
    }

    /// <summary>
    /// Gets or sets the sort order.
    /// </summary>
    public int SortOrder { get; set; }

    /// <summary>
    /// Indicates if the profile is owned by the user account.
    /// </summary>
    public bool Owned
    {
        // Looked up on every read, so it reflects the current inventory rather than the value at
        // load time.
        get { return UserInventoryManager.HasGameItem(GameItemId); }
    }

    #endregion

    #region PrivateMembers

    public const string DEFAULT_PROFILE_ICON_NAME = "Default";
    public const string DAMAGE_TYPE_POISON = ("poison");
    public const string DAMAGE_TYPE_ELECTRIC = ("electric");
    public const string DAMAGE_TYPE_FIRE = ("fire");
    public const string DAMAGE_TYPE_COLD = ("cold");
    public const string DAMAGE_TYPE_PHYSICAL = ("physical");

    #endregion 

    #region PublicMethods

    public void LoadBaseProfile(GameItem gameItem)
    {
        Name = gameItem.Title;
        GameItemId = gameItem.GameItemId;
        Description = gameItem.Description;
        Cost = gameItem.Cost; 
        // Reset first so an item without an IconName attribute never keeps a previous icon.
        IconName = DEFAULT_PROFILE_ICON_NAME;

        foreach (GameItemAttribute gameItemAttribute in gameItem.Attributes)
        {
            switch (gameItemAttribute.GameItemAttributeType)
            {
                case Enums.GameItemAttributeTypes.IconName:
                    IconName = gameItemAttribute.Value;
                    break;

                case Enums.GameItemAttributeTypes.LevelRequirement:
                    // int.Parse throws on malformed values, failing construction of the whole
                    // profile.
                    LevelRequirement = int.Parse(gameItemAttribute.Value);
                    break;

                case Enums.GameItemAttributeTypes.SortOrder:
                    SortOrder = int.Parse(gameItemAttribute.Value);
                    break; 
            }
        }

        // A negative level requirement hides the item from the shop; with no attribute the level
        // stays 0, so the item is for sale.
        IsForSale = LevelRequirement >= 0;
    }

    public void LoadBaseProfile(BaseProfile profile)
    {
        this.GameItemId = profile.GameItemId;
        this.Name = profile.Name;
        this.Description = profile.Description;
        this.Type = profile.Type;
		this.LevelRequirement = profile.LevelRequirement;
        this.Cost = profile.Cost;
        this.IconName = profile.IconName;
        this.SortOrder = profile.SortOrder;
        this.IsForSale = profile.IsForSale;
    }

    public virtual string GetIconPath()
    {
        // E.g. an Armor profile with icon "Helm" gives "GUI/Icons/Armor/Helm".
        return "GUI/Icons/" + GetTypeResourceFolder() + IconName;
    }

    public string GetTypeResourceFolder()
    {
        switch (Type)
        {
            case Enums.EntityType.CharacterSkin:
                return "Skins/";

            case Enums.EntityType.Weapon:
                return "Weapons/";
      
            case Enums.EntityType.Augment:
                return "Augments/";
            
            case Enums.EntityType.Ability:
                return "Abilities/";
            
            case Enums.EntityType.Champion:
                return "Champions/";
            
            case Enums.EntityType.Armor:
                return "Armor/";
            
			case Enums.EntityType.Consumable:
                return "Consumable/";

			case Enums.EntityType.AccountIcon:
				return "RewardIcons/";
				
			case Enums.EntityType.MeleeWeapon:
				return "MeleeWeapons/";
				
			case Enums.EntityType.Iap:
				return "IAP/";
				
            default:
                // Unmapped types log a warning and yield an empty folder, so the path becomes
                // "GUI/Icons/" plus the icon name.
                UnityEngine.Debug.LogWarning(Type);
                return string.Empty;
        }
    }


    #endregion

}
