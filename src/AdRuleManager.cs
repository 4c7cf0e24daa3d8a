using System;
using System.Collections.Generic;
using ObmeLor.Common;

/// <summary>
/// Handles all the rules for the ads. It will tell us when we should allow the ads to pop up
/// </summary>
public class AdRuleManager
{
    #region Constants

    // Smart ad constants
    private const string SMART_AD_LABEL = "sa";

    #endregion

    #region Private Variables

    /// <summary>
    /// rules that should prompt an ad
    /// </summary>
    private Dictionary<string, AdRule> _adRules = new Dictionary<string, AdRule>(); 

    #endregion

    #region Private Constructors

    /// <summary>
    /// Rules are filled when the singleton is built, and again on each validation if the table is
    /// still empty.
    /// </summary>
    private AdRuleManager()
    {
        SetupAdRules();
    }

    #endregion

    #region Properties

    /// <summary>
    /// Singleton instance for the AdRuleManager
    /// </summary>
    public static AdRuleManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new AdRuleManager();
            }

            return _instance;
        }
    }
    private static AdRuleManager _instance;

    #endregion

    #region Public Methods

    /// <summary>
    /// make sure you call set up ad rules to fill the dictionary and the value of ad rules will re-calibrate
    /// in the context of the player
    /// </summary>
    private void SetupAdRules()
    {
        // Fills the table only while it is empty, so repeated calls are cheap and never add
        // duplicate keys.
        if (_adRules.Count == 0)
        {

        }
    }

    /// <summary>
    /// Checks to see if the the rule we are trying to validate passes.  Populates a dictionary of all rules first then checks to see which validator to use during the purchase
    /// </summary>
    /// <param name="ruleLabel">String identifying which/what rule to validate</param>
    /// <param name="lastPurchaseDate">Last time purchase was made by the player</param>
    /// <param name="totalAmountBought">Total amount of all purchases for the player</param>
    /// <returns>Does the rule pass requirements?</returns>
    public bool PassesValidation(string ruleLabel, DateTime? lastPurchaseDate, float totalAmountBought)
    {
        SetupAdRules();
        // An unknown rule label never passes.
        if (_adRules.ContainsKey(ruleLabel))
        {
            return _adRules[ruleLabel].DoesRulePass(lastPurchaseDate, totalAmountBought);
        }
        return false;
    }


    /// <summary>
    /// Uses the purchase history recorded by PurchaseTracker for the date and the total.
    /// </summary>
    public bool PassesValidation(string ruleLabel)
    {
        return PassesValidation(ruleLabel, PurchaseTracker.Instance.LastPurchaseDateTime, PurchaseTracker.Instance.PurchasesTotal);
    }

    #endregion
}
