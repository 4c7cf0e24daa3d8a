/*
 * Describes one armor piece: its slot, group name and owning champions. It is either a placeholder
 * for an empty slot or read from a GameItem. GetProperties reads per-item modifiers from the
 * user's inventory data on each call rather than storing them.
 */
using System;
using System.Collections.Generic;

namespace ObmeLor.Common
{
	/// <summary>
	/// Represents an immutable set of armor information that is obtained from ObmeLorEngine.Core.GameItem.
	/// Obfuscation of GameItem layer is more efficient with Common layer strictly containing immutable data.
	/// </summary>
	public class ArmorProfile : ChampionSpecificProfile
	{
        /// <summary>
        /// Placeholder defaults: everyone may own it and the cost dictionary is empty, so HasCost
        /// is false.
        /// </summary>
        public ArmorProfile() 
        {
            Name =			"None";
            ArmorGroupName =	"None";
            Type =			global::Enums.EntityType.Armor;
            IconName =		DEFAULT_PROFILE_ICON_NAME;
            _championOwners.Add(global::Enums.ChampionType.Everyone);
            Cost = new Dictionary<global::Enums.CurrencyType, uint>();
		}

		/// <summary>
		/// Creates a default profile for a toggled-off armor at the given category.
		/// </summary> 
		public ArmorProfile(global::Enums.ArmorSlots slot) : this()
		{ 
			// The id is derived from the slot, so the Head slot gives 'default_Head'.
			Slot = slot;
			GameItemId =	"default_" + Slot.ToString();
			
		}
		
		public ArmorProfile(GameItem gameItem) : this()
		{ 
			LoadBaseProfile(gameItem);
			
			// After LoadBaseProfile, Cost comes from the item. Owners are then rebuilt only from
			// Owner attributes, so an item with none ends with an empty owner list. Slot and
			// ArmorGroupName keep their defaults if their attributes are absent.
			_championOwners.Clear(); // Remove everyone (default value) before filling it with fresh values.
			
			foreach (GameItemAttribute gameItemAttribute in gameItem.Attributes)
			{
				switch (gameItemAttribute.GameItemAttributeType)
				{
					case global::Enums.GameItemAttributeTypes.Owner:
						_championOwners.Add ((global::Enums.ChampionType)Enum.Parse (typeof (global::Enums.ChampionType), gameItemAttribute.Value));
						break;
					case global::Enums.GameItemAttributeTypes.ArmorGroup: 
		                ArmorGroupName = gameItemAttribute.Value;
						break;
					case global::Enums.GameItemAttributeTypes.ArmorSlot:
						Slot = (global::Enums.ArmorSlots)Enum.Parse (typeof (global::Enums.ArmorSlots), gameItemAttribute.Value); 
						break;
					default:
						break;
				} 
			}  
		}


        public global::Enums.ArmorSlots Slot { get; set; }

        public string ArmorGroupName { get; set; }

        /// <summary>
        /// Each inventory value is split on commas into an attribute type name and a value; extra
        /// fields are ignored and shorter entries are skipped. An unknown type name makes
        /// Enum.Parse throw, and a repeated type makes Add throw. Null item data yields an empty
        /// dictionary.
        /// </summary>
        public Dictionary<global::Enums.GameItemAttributeTypes, ArmorModifier> GetProperties()
        {
            Dictionary<global::Enums.GameItemAttributeTypes, ArmorModifier> properties = new Dictionary<global::Enums.GameItemAttributeTypes, ArmorModifier>();

            Dictionary<string, string> itemData = UserInventoryManager.GetInventoryItemData(GameItemId);

            if (itemData != null)
            {
                foreach (KeyValuePair<string, string> propertyData in itemData)
                {
                    string[] data = propertyData.Value.Split(',');

                    if (data.Length >= 2) // name, value
                    {
                        GameItemAttribute att = new GameItemAttribute();
                        att.GameItemAttributeType = (global::Enums.GameItemAttributeTypes)Enum.Parse(typeof(global::Enums.GameItemAttributeTypes), data[0]); // name
                        att.Value = data[1];

                        properties.Add(att.GameItemAttributeType, new ArmorModifier(att));
                    }
                }
            }

            return properties;
        }
    }
}
