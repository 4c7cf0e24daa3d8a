/*
 * Lazily created singleton that maps purchases to EventData records. TrackPurchase dispatches on
 * the profile's entity type to a weapon or in-app handler, while chest streaks are recorded
 * directly.
 */
namespace EventTracking
{
    public class PurchasingEventTracker
    {
        PurchasingEventTracker() { }
        
        static PurchasingEventTracker _instance = null;

        public static PurchasingEventTracker Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new PurchasingEventTracker();
                
                return _instance;
            }
        }

        public void TrackPurchase(BaseProfile profile)
        {
            if (profile != null)
            {
                // A null profile, or any entity type other than Weapon and Iap, produces no
                // record. If the cast with as fails, the handler's null check skips it.
                switch (profile.Type)
                {
                    case Enums.EntityType.Weapon:
                        TrackWeaponPurchase(profile as WeaponProfile);
                        break;

                    case Enums.EntityType.Iap:
                        TrackIAPPurchase(profile as InAppPurchaseProfile);
                        break;
                }
            }
        }

        public void TrackConsecutiveChestsUnlocked(int numberOfChests)
        {
            EventData chests = new EventData("ChestsUnlockedInARow", "Purchase", "Chest", null, numberOfChests);
            chests.TrackEvent();
        }

        void TrackWeaponPurchase(WeaponProfile profile)
        {
            if (profile != null)
            {
                // The event name is the weapon name with spaces removed. Value is UpgradeLevel +
                // 1, so level 0 is stored as 1.
                EventData weaponPurchase = new EventData(ObmeLorStringUtils.RemoveSpaces(profile.Name), "Purchase", profile.WeaponCategory, null, profile.UpgradeLevel + 1);
                weaponPurchase.TrackEvent();
            }
        }

        void TrackIAPPurchase(InAppPurchaseProfile profile)
        {
            if (profile != null)
            {
                // This is reached only through TrackPurchase for Iap profiles, so subtype2 is the
                // Iap entity type's name.
                EventData keyPurchase = new EventData("KeyPurchase", "Purchase", profile.Type.ToString(), null, 0);
                keyPurchase.TrackEvent();
            }
        }
    }
}
