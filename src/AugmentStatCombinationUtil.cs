using System.Collections.Generic;

public class AugmentStatCombinationUtil {

    /// <summary>
    /// Combines the stats of the given augment profiles into one stat per
    /// augment type, category and weapon type.
    /// </summary>
    public static List<AugmentStat> CreateCombinedStatList(List<AugmentProfile> augmentProfiles)
    {
        List<AugmentStat> combinedStatList = new List<AugmentStat>();

        // AugmentTypes overrides Equals and GetHashCode so that equal triples share one bucket.
        Dictionary<AugmentTypes, List<AugmentStat>> statCounter = new Dictionary<AugmentTypes, List<AugmentStat>>();

        foreach (AugmentProfile augmentProfile in augmentProfiles)
        {
            if (augmentProfile != null && augmentProfile.Stats != null)
            {
                foreach (AugmentStat augmentStat in augmentProfile.Stats)
                {
                    if(augmentStat != null)
                    {
                        List<AugmentStat> stats;

                        var augmentType = new AugmentTypes(augmentStat.AugmentType, augmentProfile.Category, augmentStat.WeaponType);
                        if (!statCounter.TryGetValue(augmentType, out stats))
                        {
                            stats = new List<AugmentStat>();
                            statCounter[augmentType] = stats;
                        }

                        stats.Add(augmentStat);
                    }
                }
            }
        }


        foreach (KeyValuePair<AugmentTypes, List<AugmentStat>> keyValue in statCounter)
        {
            AugmentStat stat = new AugmentStat();
            stat.AugmentType = keyValue.Key.augmentType;
            stat.WeaponType = keyValue.Key.weaponType;
            foreach (AugmentStat augmentStat in keyValue.Value)
            {
                switch (keyValue.Key.augmentType)
                {
                    // We always need to transofrm it to a stat increase of 1.0 at minimum.
                    case Enums.AugmentType.Health:
                    case Enums.AugmentType.Damage:
                    case Enums.AugmentType.FireRate:
                    case Enums.AugmentType.AmmoAmount:
                    case Enums.AugmentType.CriticalStrike:
                    case Enums.AugmentType.MoveSpeed:
                    case Enums.AugmentType.AbilityCooldown:
                    case Enums.AugmentType.ReloadSpeed:
                        // 0.2, 0.2, = 0.4 + 1.0 = 1.4
						// 1.0 means just keep previous value. So if one is 0.5 and the other is 0.25
						// There was an earlier bug here where we returned 2.0 + 1.2 = 3.2.
						// The correct value would have been 0.7 + 1.0 = 1.7
                        stat.StatIncrease += augmentStat.StatIncrease - 1.0f;
                        break;
                    case Enums.AugmentType.KillCoinsPerMinute:
                    case Enums.AugmentType.InitialKillCoinAmount:
                    case Enums.AugmentType.DeathTimeReduction:
                    case Enums.AugmentType.HealthRegen:
                    case Enums.AugmentType.HealthRegenAfterKill:
                    case Enums.AugmentType.AbilityPotency:
                    case Enums.AugmentType.AbilityDuration:
                        // These stats are flat amounts and add directly: 5 and 3 give 8.
                        stat.StatIncrease += augmentStat.StatIncrease;
                        break;
                    default:
                        Logger.Warning("No case for attribute");
                        break;
                }
            }
            switch (keyValue.Key.augmentType )
            {
                case Enums.AugmentType.Health:
                case Enums.AugmentType.Damage:
                case Enums.AugmentType.FireRate:
                case Enums.AugmentType.AmmoAmount:
                case Enums.AugmentType.CriticalStrike:
                case Enums.AugmentType.MoveSpeed:
                case Enums.AugmentType.AbilityCooldown:
                case Enums.AugmentType.ReloadSpeed:
					// We originally signify an increase by an amount.
					// For example, an increase of 20% = 0.2 and is the StatIncrease value.
					// In the value mentioned previously, we need to make it a modifier of the original scale.
					// We want to return 1.2. (100% base + 20%) ==> (1.0 + 0.2 WHICH EQUALS StatInrease)
					// One bug we had before is that 1.0 + 0.2 would return 1.2. 
					// This value of 1.2 would be carried forward to the next iteration.
					// So the next value (0.2) would add to produce our beginning problem of 3.2.
                    stat.StatIncrease += 1.0f;
                    break;
            }
            
            // Result order follows dictionary iteration and is not guaranteed.
            combinedStatList.Add(stat);
        }

        return combinedStatList;
    }

    /// <summary>
    /// A temp dictionary object that was setup to make it easier to catch
    /// doubled up stats of various types.
    /// </summary>
    private class AugmentTypes {

        public  AugmentTypes(Enums.AugmentType augmentType, Enums.AugmentCategory augmentCategory, Enums.WeaponType weaponType) {
            this.augmentType = augmentType;
            this.augmentCategory = augmentCategory;
            this.weaponType = weaponType;
        }

        public Enums.AugmentType augmentType;

        public Enums.AugmentCategory augmentCategory;

        public Enums.WeaponType weaponType;

        public override bool Equals(object obj)
        {
            AugmentTypes objI = obj as AugmentTypes;
            if(objI != null)
            {
                return objI.augmentType == this.augmentType && objI.augmentCategory == this.augmentCategory && objI.weaponType == this.weaponType;
            }
            return false;
        }
        public override int GetHashCode()
        {
            // Sum of enum hashes; different triples can collide, which costs only speed since
            // Equals decides.
            return this.augmentType.GetHashCode() + this.augmentCategory.GetHashCode() + this.weaponType.GetHashCode();
        }
    }
}
