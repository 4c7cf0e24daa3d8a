using UnityEngine;
using System.Collections.Generic;
using System;
using ObmeLor.Common;

/// <summary>
/// A class that contains the logic to determine if an ad from the AdManager is valid to be displayed
/// to a user.
/// </summary>
public class AdRule {

    /// <summary>
    ///String to split by for rule objects in a compound boolean string.  ex: A 1 & B 2 & C 3
    /// </summary>
    private const string AND_FORMAT = " & ";
    /// <summary>
    /// String to split the rule objects on (without the whitespace).
    /// </summary>
    private const string TRIMMED_AND_FORMAT = "&";
    /// <summary>
    /// Character used to split rule objects.
    /// </summary>
    private const char AND_SPLIT = '&';
    /// <summary>
    /// Character used to split a rule object into comparable parts.  The first part of a rule object is
    /// the rule type, seconds is the value to compare against
    /// </summary>
    private const char PROPERTY_SPLIT = ' ';
	
    /// <summary>
    /// The Dictionary that describes how to compare against a RuleType to an int value.  The key contains the string
    /// label for which rule to check for a given ad, the value is what we will compare against it.
    /// </summary>
    private Dictionary<Enums.AdRuleType, float> _rules;

    /// <summary>
    /// Used when creating the rules in the AdTemplate.  An example of string that describes rules would be:
    /// "TimeHasElapsed 30 & HasNotPurchasedAmount 1"
    /// We split these strings into rule objects and populate the dictionary with each rule type
    /// and the value to compare against.
    /// </summary>
    /// <param name="label">The Rule label to display on the asset</param>
    /// <param name="val">A string of the rule.</param>
    public AdRule(string label, string val)
    {
        _rules = new Dictionary<Enums.AdRuleType, float>();
        // Normalises " & " to "&" so splitting on '&' yields "Type value" pieces without
        // surrounding spaces.
        val = val.Replace(AND_FORMAT, TRIMMED_AND_FORMAT);
        //Don't care if this split is the right way or not, since we are going to search for a proper match of rules.  Invalid rules don't matter
        string[] ruleObjs = val.Split(AND_SPLIT);
        //Used for checking if a value provided by a user is an expected rule type
        List<string> ruleTypeStrings = new List<string>(Enum.GetNames(typeof(Enums.AdRuleType)));
        foreach (string rule in ruleObjs)
        {
            // Splitting on a single space means extra spaces create empty parts, and such a rule
            // is skipped silently.
            string[] values = rule.Split(PROPERTY_SPLIT);
            //Make sure there are at least two values.  Must be a rule = ruleval
            if (values.Length > 1)
            {
                string rType = values[0];
                float? ruleVal = Parsers.ParseFloat(values[1]);
                if (ruleVal != null && ruleTypeStrings.Contains(rType))
                {
                    // Casting from the name's index assumes the enum values are 0, 1, 2... in
                    // declaration order.
                    Enums.AdRuleType adRule = (Enums.AdRuleType)ruleTypeStrings.IndexOf(rType);
                    // Add throws on a duplicate rule type in the same string.
                    _rules.Add(adRule, (float)ruleVal);
                }
            }
        }
    }

    /// <summary>
    /// Determine if an ad should be displayed in the context of the rules described at the 
    /// object create of AdRule.  Supported rules:
    ///     HasNotMadePurchaseWithinDays / HasMadePurchaseWithinDays
    ///     HasNotPurchasedAmount / HasPurchasedAmount
    ///     TimeHasElapsed / TimeHasNotElapsed
    /// </summary>
    public bool DoesRulePass(DateTime? lastPurchaseDate, float totalAmountBought)
    {
        // Whole days elapsed, truncated: 47 hours gives 1. The stored purchase date is assumed to
        // be UTC because it is subtracted from UTC now.
        int numDaysSinceLastPurchase = (lastPurchaseDate != null) ? (DateTime.Now.ToUniversalTime() - lastPurchaseDate.Value).Days : -1;
        
        foreach (Enums.AdRuleType rule in _rules.Keys)
        {
            float compareVal = _rules[rule];
            switch (rule)
            {
                // With no purchase on record this rule passes, while HasMadePurchaseWithinDays
                // fails.
                case Enums.AdRuleType.HasNotMadePurchaseWithinDays:
                    if (lastPurchaseDate != null && numDaysSinceLastPurchase <= compareVal)
                        return(false);
                    break;
                case Enums.AdRuleType.HasMadePurchaseWithinDays:
                    if (lastPurchaseDate == null || numDaysSinceLastPurchase > compareVal)
                        return(false);
                    break;
                case Enums.AdRuleType.HasNotPurchasedAmount:
                    if (totalAmountBought >= compareVal)
                        return(false);
                    break;
                case Enums.AdRuleType.HasPurchasedAmount:
                    if (totalAmountBought < compareVal)
                        return(false);
                    break;
                // Seconds since app start, including time spent paused; "TimeHasElapsed 30" allows
                // ads only after 30 seconds.
                case Enums.AdRuleType.TimeHasElapsed:
                    if (Time.realtimeSinceStartup < compareVal)
                        return(false);
                    break;
                case Enums.AdRuleType.TimeHasNotElapsed:
                    if (Time.realtimeSinceStartup >= compareVal)
                        return(false);
                    break;
            }
        }
        
        //Not a single rule returned false, return true
        return(true);
    }
}
