using System;
using System.Linq;
using System.Collections.Generic;

using PlayFab;
using PlayFab.ClientModels;

using JsonFx.Json;

using UnityEngine;

public class PlayFabGameItemProxy : NetworkGameItemProxy {

    /// <summary>
    /// Counts catalog responses so the success event fires only after every catalog in
    /// CATALOG_NAMES has answered.
    /// </summary>
    private int _numberOfCatalogsLoaded = 0;
    private List<GameItem> _loadedGameItems = new List<GameItem>();
    
    private event Action<List<GameItem>> _fetchGameItemsSucceeded = null;
    public override event Action<List<GameItem>> FetchGameItemsSucceeded {
        add {
            this._fetchGameItemsSucceeded += value;
        }
        remove {
            this._fetchGameItemsSucceeded -= value;
        }
    }
    
    private event Action<string> _fetchGameItemsFailed = null;
    public override event Action<string> FetchGameItemsFailed {
        add {
            this._fetchGameItemsFailed += value;
        }
        remove {
            this._fetchGameItemsFailed -= value;
        }
    }

    public override void FetchAllGameItems(){
        
        //Reset the lounchpad for catalog loadig
        this._loadedGameItems = new List<GameItem>();
        // Resetting both fields on each call starts a fresh accumulation; a response still in
        // flight from an earlier call would count toward the new one.
        this._numberOfCatalogsLoaded = 0;

        //Loop through all the catalogs and try to load the data
        foreach (var catalog in Constants.PlayFabConstants.CATALOG_NAMES)
        {

            //Create a new request object
            GetCatalogItemsRequest catalogItemsRequest = new GetCatalogItemsRequest();

            //Assign it the latest catalog version
            catalogItemsRequest.CatalogVersion = catalog;

            // All catalog requests go out at once and may complete in any order, so items are
            // appended in arrival order.
            PlayFabClientAPI.GetCatalogItems(catalogItemsRequest, this.HandleGetCatalogItems, this.HandleGetCatalogItemsError);

        }
    }


    private void HandleGetCatalogItems(GetCatalogItemsResult result) {

        //Update the progress
        this._numberOfCatalogsLoaded++;

        //Get all the items in the catalog
        var gameItems = this.ConvertToGameItems(result.Catalog);

        //Filter to those available in the current version and then add them to the list
        foreach (var item in gameItems)
        {
            if (!IncludeInCurrentVersion(item))
            {
                continue;
            }
            
            _loadedGameItems.Add(item);
        }
        
        //Determine if the system had all the items it needed to load before sending the notification
        if (this._fetchGameItemsSucceeded != null && this._numberOfCatalogsLoaded >= Constants.PlayFabConstants.CATALOG_NAMES.Length)
        {
            // A failed catalog never increments the counter, so one error means success is never
            // raised for that fetch.
            this._fetchGameItemsSucceeded.Invoke(this._loadedGameItems);
        }

    }

    private List<GameItem> ConvertToGameItems(List<CatalogItem> catalog) {

        //Create an empty results tracker
        var retVal = new List<GameItem>();

        //Loop through all of our items
        foreach (var item in catalog)
        {
            //Create a new model object
            var gameItem = new GameItem();

            //Server generated details
            gameItem.GameItemId = item.ItemId;
            gameItem.CatalogName = item.CatalogVersion;

            //Game configured details
            gameItem.ItemType = item.ItemClass;
            gameItem.Title = item.DisplayName;
            gameItem.Description = item.Description;

            //Create an object to contain all of the prices of this item
            gameItem.Cost = new Dictionary<Enums.CurrencyType, uint>();

            //Check to make sure the results are not null
            if (item.VirtualCurrencyPrices != null)
            {
                //Cycle through the set of item prices
                foreach (var cost in item.VirtualCurrencyPrices)
                {
                    //Try to parse the key into an int
                    int currencyTypeInt;
                    // A numeric key is cast straight to CurrencyType with no range check; a
                    // non-numeric key is filed as RM, and an "RM" key wins over any other one.
                    if(Int32.TryParse(cost.Key, out currencyTypeInt))
                    {
                        //If we can, add it to our model as the item price in this currency
                        gameItem.Cost.Add((Enums.CurrencyType)currencyTypeInt, cost.Value);
                    }
                    else if (cost.Key == "RM" || !gameItem.Cost.ContainsKey(Enums.CurrencyType.RM))
                    {
                        //Otherwise, we assume this is a price in real money
                        gameItem.Cost[Enums.CurrencyType.RM] = cost.Value;
                    }
                }
            }
        
            //Identify bundles
            if (item.Bundle != null)
            {
                
                //A bundle will configure choice as "OpenXOfY" but item.Bundle.BundleType won't be "OneOfManyContent" because of DLC caching restrictions

                //Determine of the pack contains currency
                if (item.Bundle.BundledVirtualCurrencies != null)
                {
                    //If it does, convert the data into the model
                    gameItem.CurrencyBundle = new Dictionary<Enums.CurrencyType, uint>();

                    foreach (var bundle in item.Bundle.BundledVirtualCurrencies)
                    {
                        // Enum.Parse throws for a code missing from CurrencyType, which aborts
                        // conversion of the whole catalog.
                        Enums.CurrencyType currencyType = (Enums.CurrencyType) Enum.Parse(typeof(Enums.CurrencyType), bundle.Key);
                        //can fail if currency type is not supported... e.g "NT"
                        uint amount = uint.Parse(bundle.Value.ToString());

                        gameItem.CurrencyBundle.Add(currencyType, amount);
                    }
                }

                //Determine if the pack conains items
                if (item.Bundle.BundledItems != null)
                {
                    //If it does, convert the data into the model
                    gameItem.BundledItemIds = item.Bundle.BundledItems;
                }

            }

            // CustomData must be a flat JSON object of string values.
            gameItem.Attributes = this.GetConvertedAttributes(item.CustomData, gameItem.GameItemId);

            retVal.Add(gameItem);

        }
        
        return retVal;

    }

    private List<GameItemAttribute> GetConvertedAttributes(string customData, string gameItemId) {

        //Create an empty tracker for our results
        var retVal = new List<GameItemAttribute>();

        //Prepare the system to parse the custom data into a dictionary
        Dictionary<string, string> gameItemAttributes = JsonReader.Deserialize<Dictionary<string, string>>(customData);

        //Loop through every key in the dictionary
        foreach (var gameItemAttribute in gameItemAttributes)
        {
            //Skip descriptions
            if (gameItemAttribute.Key.Contains("Description"))
            {
                // Any key containing "Description" is dropped, whatever else its name holds.
                continue;
            }
            
            //Create a new game item
            var attribute = new GameItemAttribute();

            //Try to parse the value of the key containing the type as an enum
            try
            {
                attribute.GameItemAttributeType = (Enums.GameItemAttributeTypes) Enum.Parse(typeof(Enums.GameItemAttributeTypes), gameItemAttribute.Key);
            }
            catch
            {
                //This will happen if there's a new attribute type but the app doesn't have an updated binary
                Debug.LogWarning("Error Parsing Attribute " + gameItemAttribute.Key + " For GameItem " + gameItemId);
                // Unknown attribute types are kept as None with their value, rather than being
                // discarded.
                attribute.GameItemAttributeType = Enums.GameItemAttributeTypes.None;
            }

            //The value will always be the value of the key in the dictionary
            attribute.Value = gameItemAttribute.Value;

            //Add the attribute to the collection
            retVal.Add(attribute);
        }
        
        return retVal;

    }

    private bool IncludeInCurrentVersion(GameItem gameItem) {

        //Find the item's release verion

        GameItemAttribute releaseVersion = gameItem.Attributes.FirstOrDefault(n => n.GameItemAttributeType == Enums.GameItemAttributeTypes.ReleaseVersion);

        if (releaseVersion != null)
        {
            //Parse the value and compare it
            var releaseNumber = Int32.Parse(releaseVersion.Value);
            // With a local binary version of 5, release values 0 through 5 are included; 6 and any
            // negative value are excluded.
            return (releaseNumber <= BBLGameManager.Instance.LocalBinaryVersion) && !(releaseNumber < 0);
        }
        
        // A catalog entry without ReleaseVersion is left out and logged; the rest of its catalog loads.
        Debug.LogWarning("Catalog item " + gameItem.GameItemId + " has no ReleaseVersion and will never be available to the rest of the code.");
        return false;
    }
    
    private void HandleGetCatalogItemsError(PlayFabError error) {

        if (this._fetchGameItemsFailed != null)
        {
            this._fetchGameItemsFailed.Invoke(error.ErrorMessage);
        }

        PlayFabLogger.LogPlayFabError(error);
    }

}
