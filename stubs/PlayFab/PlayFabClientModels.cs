// Stand-in for the PlayFab client SDK (~2015): the ClientModels that src/ uses and that are not in
// src/PlayFab/ClientModels (requests, results, catalog/inventory/store types, the enums the existing
// models name). Only the members the game reads or sets, plus what the stand-in backend fills in.
using System;
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    public enum UserDataPermission { Private, Public }

    /// <summary>
    /// Lists only six currencies, unlike the SDK's Currency enum, which holds the full ISO 4217
    /// set.
    /// </summary>
    public enum Currency { USD, EUR, GBP, CAD, AUD, JPY }

    public enum TitleActivationStatus { None, ActivatedTitleKey, PendingSteam, ActivatedSteam, RevokedSteam }

    public enum UserOrigination { Organic, Steam, Google, Amazon, Facebook, Kongregate, GamersFirst, Unknown, IOS, LoadTest, Android, PSN, GameCenter, CustomId }

    public class CatalogItemConsumableInfo
    {
        public uint? UsageCount { get; set; }
    }

    public class CatalogItemBundleInfo
    {
        public List<string> BundledItems { get; set; }
        public Dictionary<string, uint> BundledVirtualCurrencies { get; set; }
    }

    public class CatalogItem
    {
        public string ItemId { get; set; }
        public string ItemClass { get; set; }
        public string CatalogVersion { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public Dictionary<string, uint> VirtualCurrencyPrices { get; set; }
        public string CustomData { get; set; }
        public CatalogItemConsumableInfo Consumable { get; set; }
        public CatalogItemBundleInfo Bundle { get; set; }
    }

    public class StoreItem
    {
        public string ItemId { get; set; }
        public Dictionary<string, uint> RealCurrencyPrices { get; set; }
    }

    public class ItemInstance
    {
        public string ItemId { get; set; }
        public string ItemInstanceId { get; set; }
        public string ItemClass { get; set; }
        public DateTime? Expiration { get; set; }
        public int? RemainingUses { get; set; }
        public string Annotation { get; set; }
        public string CatalogVersion { get; set; }
        public string UnitCurrency { get; set; }
        public Dictionary<string, string> CustomData { get; set; }
    }

    public class UserDataRecord
    {
        public string Value { get; set; }
        public UserDataPermission? Permission { get; set; }
    }

    public class UserAccountInfo
    {
        public UserTitleInfo TitleInfo { get; set; }
    }

    /// <summary>
    /// Has no SessionTicket, unlike the SDK's LoginResult, so the client keeps the PlayFabId as its
    /// session instead.
    /// </summary>
    public class LoginResult
    {
        public string PlayFabId { get; set; }
        public bool NewlyCreated { get; set; }
    }

    public class LoginWithAndroidDeviceIDRequest
    {
        public string TitleId { get; set; }
        public string AndroidDeviceId { get; set; }
        public bool? CreateAccount { get; set; }
    }

    public class LoginWithEmailAddressRequest
    {
        public string TitleId { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
    }

    public class LoginWithFacebookRequest
    {
        public string AccessToken { get; set; }
        public bool? CreateAccount { get; set; }
    }

    public class LoginWithPlayFabRequest
    {
        public string TitleId { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }

    public class RegisterPlayFabUserRequest
    {
        public string TitleId { get; set; }
        public string Username { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public bool? RequireBothUsernameAndEmail { get; set; }
    }

    /// <summary>
    /// Has no SessionTicket or Username, unlike the SDK's result.
    /// </summary>
    public class RegisterPlayFabUserResult
    {
        public string PlayFabId { get; set; }
    }

    public class LinkFacebookAccountRequest
    {
        public string AccessToken { get; set; }
    }

    public class LinkFacebookAccountResult { }

    public class GetCloudScriptUrlRequest { }

    /// <summary>
    /// Has no Url, unlike the SDK's result.
    /// </summary>
    public class GetCloudScriptUrlResult { }

    public class GetPhotonAuthenticationTokenRequest
    {
        public string PhotonApplicationId { get; set; }
    }

    public class GetPhotonAuthenticationTokenResult
    {
        public string PhotonCustomAuthenticationToken { get; set; }
    }

    public class GetAccountInfoRequest
    {
        public string PlayFabId { get; set; }
    }

    public class GetAccountInfoResult
    {
        public UserAccountInfo AccountInfo { get; set; }
    }

    public class UpdateUserTitleDisplayNameRequest
    {
        public string DisplayName { get; set; }
    }

    public class UpdateUserTitleDisplayNameResult
    {
        public string DisplayName { get; set; }
    }

    public class UpdateUserDataRequest
    {
        public Dictionary<string, string> Data { get; set; }
        public UserDataPermission? Permission { get; set; }
    }

    public class UpdateUserDataResult { }

    public class GetUserDataRequest
    {
        public List<string> Keys { get; set; }
        public string PlayFabId { get; set; }
    }

    public class GetUserDataResult
    {
        public Dictionary<string, UserDataRecord> Data { get; set; }
    }

    public class UpdateCharacterDataRequest
    {
        public string CharacterId { get; set; }
        public Dictionary<string, string> Data { get; set; }
    }

    public class UpdateCharacterDataResult { }

    public class GetUserStatisticsRequest { }

    public class GetUserStatisticsResult
    {
        public Dictionary<string, int> UserStatistics { get; set; }
    }

    public class GetTitleDataRequest
    {
        public List<string> Keys { get; set; }
    }

    public class GetTitleDataResult
    {
        public Dictionary<string, string> Data { get; set; }
    }

    public class GetCatalogItemsRequest
    {
        public string CatalogVersion { get; set; }
    }

    public class GetCatalogItemsResult
    {
        public List<CatalogItem> Catalog { get; set; }
    }

    public class GetStoreItemsRequest
    {
        public string StoreId { get; set; }
        public string CatalogVersion { get; set; }
    }

    public class GetStoreItemsResult
    {
        public List<StoreItem> Store { get; set; }
    }

    public class GetUserInventoryRequest { }

    public class GetUserInventoryResult
    {
        public List<ItemInstance> Inventory { get; set; }
        public Dictionary<string, int> VirtualCurrency { get; set; }
    }

    public class ConsumeItemRequest
    {
        public string ItemInstanceId { get; set; }
        public int ConsumeCount { get; set; }
    }

    public class ConsumeItemResult { }

    public class PurchaseItemRequest
    {
        public string ItemId { get; set; }
        public string VirtualCurrency { get; set; }
        public int Price { get; set; }
        public string CatalogVersion { get; set; }
    }

    public class PurchaseItemResult
    {
        public List<ItemInstance> Items { get; set; }
    }

    public class RunCloudScriptRequest
    {
        public string ActionId { get; set; }
        public object Params { get; set; }
    }

    /// <summary>
    /// Has no Results object, unlike the SDK's result, so callers only get the answer as the JSON
    /// text in ResultsEncoded.
    /// </summary>
    public class RunCloudScriptResult
    {
        public string ActionId { get; set; }
        public string ResultsEncoded { get; set; }
    }

    public class AndroidDevicePushNotificationRegistrationRequest
    {
        public string DeviceToken { get; set; }
        public bool? SendPushNotificationConfirmation { get; set; }
    }

    public class AndroidDevicePushNotificationRegistrationResult { }
}
