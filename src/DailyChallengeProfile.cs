/*
 * Holds a day number, a loadout and a list of challenge profiles for a daily challenge. A loadout
 * is built from a comma-separated list of item ids, and each id is looked up through the profile
 * manager and placed in the slot that matches its entity type.
 */
using System.Collections.Generic;

public class DailyChallengeProfile
{
    public const string DAY_LABEL = "day";
    public const string LOADOUT_PROPERTY_LABEL = "loadout";
    public const string CHALLENGE_PROPERTY_LABEL = "challenge";
    public const string LEVEL_PROPERTY_LABEL = "level";
    private const char LOADOUT_SPLIT = ',';
    private const char OBJECT_DELIMITER = '|';
    private const char PAIR_DELIMITER = '=';

    public DailyChallengeProfile(string challengeCustomData)
    {
        ChallengeProfiles = new List<ChallengeProfile>();
    }

    public int Day { get; private set; }

    public Loadout ChallengeLoadout { get; private set; }

    public List<ChallengeProfile> ChallengeProfiles { get; private set; }

    private void ParseLoadout(string loadoutText)
    {
        if (!string.IsNullOrEmpty(loadoutText))
        {
            Loadout parsedLoadout = new Loadout();
            string[] loadoutData = loadoutText.Split(LOADOUT_SPLIT);

            // An id that resolves to no profile is skipped. An id of any other entity type is also
            // ignored.
            foreach (string itemId in loadoutData)
            {
                BaseProfile lookupByProfile = ProfileManager.Instance.GetUnknownProfile(itemId);

                if (lookupByProfile != null)
                {
                    // A later id of the same type replaces an earlier one: with two ability ids,
                    // only the second ends up in AbilitySlot1. Abilities never reach slots 2 or 3,
                    // and weapons go only to PrimaryWeapon.
                    switch (lookupByProfile.Type)
                    {
                        case Enums.EntityType.Champion:
                            parsedLoadout.Character = lookupByProfile as ChampionProfile;
                            break;
                        case Enums.EntityType.Ability:
                            parsedLoadout.AbilitySlot1 = lookupByProfile as AbilityProfile;
                            break;
                        case Enums.EntityType.CharacterSkin:
                            parsedLoadout.Skin = lookupByProfile as SkinProfile;
                            break;
                        case Enums.EntityType.Weapon:
                            parsedLoadout.PrimaryWeapon = lookupByProfile as WeaponProfile;
                            break;
                    }
                }
            }

            ChallengeLoadout = parsedLoadout;
        }
        else
        {
            // On null or empty text, ChallengeLoadout keeps whatever value it had before.
            Logger.Error("Missing Loadout information!");
        }
    }
}//End of DailyChallengeProfile
