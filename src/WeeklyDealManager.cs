/*
 * Picks the current weekly deal by rotating through the deal list with the week id from
 * TimeManager, and returns that deal's offered profiles. The list comes from
 * GetAllWeeklyDealsFromSettings. When the list is empty, a new WeeklyDeal with no offers is
 * returned, so GetCurrentDeals yields an empty sequence rather than null. A WeeklyDeal built from
 * a string turns each comma-separated, trimmed label into a profile through ProfileManager.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class WeeklyDealManager
{
    private const string WEEKLY_DEAL_SETTING_PREFIX = "wd";
    
    private static WeeklyDeal GetCurrentWeeklyDeal()
    {     
        List<WeeklyDeal> allDeals = GetAllWeeklyDealsFromSettings();

        if (allDeals.Count > 0)
        {        
            int weeklyId = TimeManager.Instance.GetWeeklyId();

            // The modulo cycles the deals by week: week id 10 with 3 deals picks index 1. A
            // negative week id gives a negative remainder, which the clamp raises to 0.
            int dealToUse = Mathf.Clamp(weeklyId % allDeals.Count, 0, allDeals.Count);

            return allDeals[dealToUse];
        }

        return new WeeklyDeal();
    }

    private static List<WeeklyDeal> GetAllWeeklyDealsFromSettings()
    {
        List<WeeklyDeal> allDeals = new List<WeeklyDeal>();

        return allDeals;
    }

    public static IEnumerable<BaseProfile> GetCurrentDeals()
    {        
        return GetCurrentWeeklyDeal().GetDeals();
    }

    public class WeeklyDeal
    {
        private const char GAME_ITEM_SPLIT_CHARACTER = ',';

        private List<BaseProfile> _offerProfiles;

        public WeeklyDeal()
        {
            _offerProfiles = new List<BaseProfile>();
        }

        public WeeklyDeal(string gameItemDealsString)
            :this()
        {
            // Blank pieces such as the middle of "x, ,y" are skipped. Labels with no matching
            // profile are logged and left out, so a deal can hold fewer offers than labels.
            if (!ObmeLorStringUtils.IsNullOrEmpty(gameItemDealsString))
            {
                string[] allGameItems = gameItemDealsString.Trim().Split(GAME_ITEM_SPLIT_CHARACTER);

                foreach(string gameItem in allGameItems)
                {
                    string trimmedGameItem = gameItem.Trim();

                    if (!ObmeLorStringUtils.IsNullOrEmpty(trimmedGameItem))
                    {
                        BaseProfile profile = ProfileManager.Instance.GetUnknownProfile(trimmedGameItem);

                        if (profile != null)
                        {
                            _offerProfiles.Add(profile);
                        }
                        else
                        {
                            Logger.Error("Failed to parse Weekly Deal item of label: "+ trimmedGameItem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the internal list itself, not a copy.
        /// </summary>
        public IEnumerable<BaseProfile> GetDeals()
        {
            return _offerProfiles;
        }
    }
}
