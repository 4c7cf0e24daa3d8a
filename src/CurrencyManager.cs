using System;
using System.Collections.Generic;
using Enums;

/// <summary>
/// Currency manager.
/// </summary>
public static class CurrencyManager
{
    /// <summary>
    /// The user currency dictionary.
    /// </summary>
    static Dictionary<CurrencyType, int> _localCurrencies;

    /// <summary>
    /// Display name and icon path for each champion's armor-piece currency.
    /// </summary>
    public static readonly Dictionary<ChampionType, Constants.CurrencyInfo> CURRENCYINFO_BY_CHAMPION = new Dictionary<ChampionType, Constants.CurrencyInfo>
    {
        { ChampionType.oliver, new Constants.CurrencyInfo("Oliver Armor Piece", Constants.PlayFabConstants.CURRENCY_ICONS_PATH + "IC24_OliverPiece") },
        { ChampionType.astoria, new Constants.CurrencyInfo("Astoria  Armor Piece", Constants.PlayFabConstants.CURRENCY_ICONS_PATH + "IC22_AstoriaPiece") },
        { ChampionType.graham, new Constants.CurrencyInfo("Graham  Armor Piece", Constants.PlayFabConstants.CURRENCY_ICONS_PATH + "IC23_GrahamPiece") },
        { ChampionType.riggs, new Constants.CurrencyInfo("Riggs  Armor Piece", Constants.PlayFabConstants.CURRENCY_ICONS_PATH + "IC25_RiggsPiece") },
        { ChampionType.wil, new Constants.CurrencyInfo("Wil  Armor Piece", Constants.PlayFabConstants.CURRENCY_ICONS_PATH + "IC26_WilPiece") }
    };

    public static readonly Dictionary<ChampionType, CurrencyType> CURRENCY_BY_CHAMPION = new Dictionary<ChampionType, CurrencyType>
    {
        { ChampionType.oliver, CurrencyType.OliverArmorPiece },
        { ChampionType.astoria, CurrencyType.AstoriaArmorPiece },
        { ChampionType.graham, CurrencyType.GrahamArmorPiece },
        { ChampionType.riggs, CurrencyType.RiggsArmorPiece },
        { ChampionType.wil, CurrencyType.WillArmorPiece }
    };

    #region Variables
    /// <summary>
    /// The inventory. This does all the api calls to PlayFab
    /// </summary>
    static NetworkInventoryProxy _inventoryProxy = PlayFabInventoryProxy.Instance;
    #endregion

    #region Events
    /// <summary>
    /// Occurs when balance updates.
    /// </summary>
    private static event Action<CurrencyType, int> _currencyUpdated;
    /// <summary>
    /// Occurs when balance updates.
    /// </summary>
    public static event Action<CurrencyType, int> CurrencyUpdated
    {
        add
        {
            _currencyUpdated += value;
        }
        remove
        {
            _currencyUpdated -= value;
        }
    }
    #endregion

    /// <summary>
    /// Balance for the specified currency
    /// </summary>
    /// <returns>The int value for the currency type</returns>
    /// <param name="currency">Currency type.</param>
    public static int AmountOfCurrency(CurrencyType currency)
    {
        // Returns 0 for an unknown currency and before Init, never throwing.
        if (_localCurrencies != null && _localCurrencies.ContainsKey(currency))
        {
            return _localCurrencies[currency];
        }
        return 0;
    }

    /// <summary>
    /// Init the currency manager.
    /// </summary>
    public static void Init()
    {
        // Populate the currency dictionary with all currency types
        PopulateCurrenciesWithAllTypes();

        // Unregister just incase
        _inventoryProxy.FetchCurrencySucceeded -= FetchCurrencySucceeded;

        // Init also resets every balance to 0 through PopulateCurrenciesWithAllTypes, discarding
        // any fetched values.
        _inventoryProxy.FetchCurrencySucceeded += FetchCurrencySucceeded;
    }

    /// <summary>
    /// Populates the currencies with all types  and sets them to 0.
    /// </summary>
    private static void PopulateCurrenciesWithAllTypes()
    {
        // Every enum value gets a key so the indexer in UpdateCurrency never misses for a defined
        // CurrencyType. Enum aliases would repeat a value and make Add throw ArgumentException.
        _localCurrencies = new Dictionary<CurrencyType, int>();
        foreach (CurrencyType value in Enum.GetValues(typeof(CurrencyType)))
        {
            _localCurrencies.Add(value, 0);
        }
    }

    /// <summary> 
    /// Handles the FetchCurrency succeeded event
    /// </summary>
    /// <param name="currency">Virtual currency.</param>
    private static void FetchCurrencySucceeded(Dictionary<string, int> currency)
    {
        UpdateCurrency(currency);
    }

    /// <summary>
    /// Updates the user's currency
    /// </summary>
    /// <param name="serverCurrencies">Server currencies.</param>
    private static void UpdateCurrency(Dictionary<string, int> serverCurrencies)
    {
        // The loop walks the known currencies, not the server data. Unknown server keys are
        // ignored, and currencies absent from the reply keep their local value. The event fires
        // only on a change, so an identical fetch raises nothing. Requires Init first and a
        // non-null reply.
        foreach (var currencyType in Constants.PlayFabConstants.CURRENCY_DICTIONARY)
        {
            // Converts our number into a playfab string (Info.CurrencyEntryId[0...9] = int, Info.CurrencyEntryId[10...99]) 
            var pfCurrency = currencyType.Key.ToString("00");
            // Key 7 becomes "07", key 12 stays "12", key 100 gives "100". Each key must be a
            // defined CurrencyType, or the indexer below throws KeyNotFoundException.
            var cType = (CurrencyType)currencyType.Key;

            // If this currency type exists in the server dictionary, and the server's value is not equal to the local copy
            if (serverCurrencies.ContainsKey(pfCurrency) 
                && _localCurrencies[cType] != serverCurrencies[pfCurrency])
            {
                // Set the local currency to the server's value
                _localCurrencies[cType] = serverCurrencies[pfCurrency];

                // Raise the event
                if( _currencyUpdated != null)
                {
                    _currencyUpdated(cType, _localCurrencies[cType]);
                }
            }
        }
    }
}
