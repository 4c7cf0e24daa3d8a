/*
 * Turns a GameItem's attributes into a list of augment stats and applies or resets them as a
 * group. The GameItem constructor maps each recognised attribute type to an AugmentType and parses
 * its value. The copy constructor duplicates every stat so the two profiles can change separately.
 * A static comparer orders profiles by category and then by name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace ObmeLor.Common
{
	/// <summary>
	/// Represents an immutable set of augment information that is obtained from ObmeLorEngine.Core.GameItem.
	/// Obfuscation of GameItem layer is more efficient with Common layer strictly containing immutable data.
	/// </summary>
	public class AugmentProfile : BaseProfile 
    {
		public const int MAXIMUM_AMOUNT_OWNED = 4;

        /// <summary>
        /// Stats are kept in the order their attributes appeared, and ApplyAugments and
        /// ResetAugments walk them in that order.
        /// </summary>
        private List<AugmentStat> _stats;


		/// <summary>
		/// Creates a Profile from a ObmeLorEngine.Core.GameItem.
		/// </summary> 
		/// <param name="gameItem">ObmeLorEngine.Core.GameItem to use to create a profile.</param>
        public AugmentProfile(GameItem gameItem)
        {
            // Every augment built from a GameItem gets the General category; only the copy
            // constructor carries another category over.
            Category = global::Enums.AugmentCategory.General; 
            _stats = new List<AugmentStat>(); 

            Type = global::Enums.EntityType.Augment;

            // Fills name, id, cost, icon, level requirement and sort order from the item. Type is
            // set first because LoadBaseProfile leaves it alone.
            LoadBaseProfile(gameItem);   

			// Get all stats from this augment item.
            foreach (GameItemAttribute attribute in gameItem.Attributes)
            {
                // Each pass yields at most one stat per attribute. Values are parsed with the
                // invariant culture, so '0.25' means a quarter regardless of device locale, and a
                // malformed number throws FormatException.
                AugmentStat stat = null;   

                switch (attribute.GameItemAttributeType)
                {
                    case global::Enums.GameItemAttributeTypes.MoveSpeed:
                        stat = new AugmentStat();
                        stat.AugmentType = global::Enums.AugmentType.MoveSpeed;
                        stat.StatIncrease = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
                        break;

                    case global::Enums.GameItemAttributeTypes.MaxHealth:
                        stat = new AugmentStat();
                        stat.AugmentType = global::Enums.AugmentType.Health;
                        stat.StatIncrease = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
                        break;

                    case global::Enums.GameItemAttributeTypes.HealthRegen:
                        stat = new AugmentStat();
                        stat.AugmentType = global::Enums.AugmentType.HealthRegen;
                        stat.StatIncrease = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
                        break;

                    case global::Enums.GameItemAttributeTypes.HealthRegenAfterKill:
                        stat = new AugmentStat();
                        stat.AugmentType = global::Enums.AugmentType.HealthRegenAfterKill;
                        stat.StatIncrease = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
                        break;

                    case global::Enums.GameItemAttributeTypes.AbilityPotency:
                        stat = new AugmentStat();
                        stat.AugmentType = global::Enums.AugmentType.AbilityPotency;
                        stat.StatIncrease = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
                        break;

                    case global::Enums.GameItemAttributeTypes.AbilityCooldown:
                        stat = new AugmentStat();
                        stat.AugmentType = global::Enums.AugmentType.AbilityCooldown;
                        stat.StatIncrease = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
                        break;

                    case global::Enums.GameItemAttributeTypes.Damage:
                        stat = new AugmentStat();
                        stat.AugmentType = global::Enums.AugmentType.Damage;
                        stat.StatIncrease = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
                        break;

                    // Attribute and stat names differ in places: RateOfFire becomes FireRate,
                    // MagazineSize becomes AmmoAmount and MaxHealth becomes Health.
                    case global::Enums.GameItemAttributeTypes.RateOfFire:
                        stat = new AugmentStat();
                        stat.AugmentType = global::Enums.AugmentType.FireRate;
                        stat.StatIncrease = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
                        break;

                    case global::Enums.GameItemAttributeTypes.MagazineSize:
                        stat = new AugmentStat();
                        stat.AugmentType = global::Enums.AugmentType.AmmoAmount;
                        stat.StatIncrease = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
                        break;

                    case global::Enums.GameItemAttributeTypes.CriticalStrikeChance:
                        stat = new AugmentStat();
                        stat.AugmentType = global::Enums.AugmentType.CriticalStrike;
                        stat.StatIncrease = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
                        break;

                    case global::Enums.GameItemAttributeTypes.ReloadSpeed:
                        stat = new AugmentStat();
                        stat.AugmentType = global::Enums.AugmentType.ReloadSpeed;
                        stat.StatIncrease = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
                        break;

                    // LevelRequirement is consumed by LoadBaseProfile, so it is skipped without a
                    // warning. The continue jumps to the next attribute and bypasses the add
                    // below.
                    case global::Enums.GameItemAttributeTypes.LevelRequirement:
                        continue;

                    // Anything else is logged and left out of the stats, including IconName and
                    // SortOrder attributes that LoadBaseProfile already read.
                    default:
                        Logger.Warning("AugmentType does not exist for attribute: " + attribute.GameItemAttributeType.ToString());
                        continue;
                }

                if (stat != null)
                {
                    _stats.Add(stat);
                }
                else
                {
                    Logger.Warning("Augment null: " + gameItem.GameItemId);
                }
            } 
        }

		/// <summary>
		/// Deep-copy of all members of an AugmentProfile.
		/// </summary> 
		/// <param name="profile">Other AugmentProfile to create a profile based on.</param>
		public AugmentProfile(AugmentProfile profile)
		{
			// Copies the base fields, including Type, from the source. The stat list is new, and
			// each stat is copied through its own copy constructor.
			LoadBaseProfile(profile);
			IconName					= profile.IconName;
			Category 					= profile.Category;

			_stats = new List<AugmentStat>();

			foreach(AugmentStat stat in profile._stats)
			{
				_stats.Add(new AugmentStat(stat));
			}
		}
		
		/// <summary>
		/// Gets the augment's category for organizational and visual-hint purposes.
		/// </summary>
		public global::Enums.AugmentCategory Category { get; set; }

		/// <summary>
		/// Gets the augment's list of stats contained within the augment (multiple stats are possible).
		/// </summary>
		public List<AugmentStat> Stats
		{
			// Returns the live list, so adding or removing through it changes this profile's
			// stats.
			get { return _stats;	}
		}

        /// <summary>
        /// Delegates to every stat in list order; what applying means is defined by AugmentStat.
        /// </summary>
        public void ApplyAugments()
        {
            foreach (AugmentStat augmentStat in _stats)
            {
				augmentStat.ApplyAugment();
            }
        }

		/// <summary>
		/// Passes both flags unchanged to each stat's ResetAugment.
		/// </summary>
		public void ResetAugments (bool didAbilityChange, bool resetAll)
        {
            foreach (AugmentStat augmentStat in _stats)
            {
				augmentStat.ResetAugment (didAbilityChange, resetAll);
            }
        }


		/// <summary>
		/// Used for the comparing the sorting order of AugmentProfiles.
		/// </summary>
		public static int CompareAugmentCategoryThenName(AugmentProfile first, AugmentProfile second)
        {
            // Null sorts first: a null first argument gives -1 even when the second is also null,
            // and a null second argument gives 1.
            if (first == null)
            {
                return -1;
            }
            if (second == null)
            {
                return 1;
            }
            
			// Category is compared by enum value, and ties fall back to a culture-sensitive string
			// comparison of Name. So for two General augments named 'Blast' and 'Armor', the
			// result is positive and 'Armor' sorts first.
			int comparisonResult = first.Category.CompareTo(second.Category);

			if (comparisonResult == 0)
			{
				comparisonResult = first.Name.CompareTo(second.Name);
			}

			return comparisonResult;
        }
    }
}
