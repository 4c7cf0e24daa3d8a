/*
 * Plain PlayFab client data classes with public properties and empty constructors, holding
 * account, receipt-validation and currency-recharge data. Nullable properties let a value be
 * absent, while non-nullable ones always carry a value, defaulting to zero or DateTime.MinValue.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace PlayFab.ClientModels
{
    public class UserFacebookInfo
    {
        public string FacebookId { get; set; }
        public string FullName { get; set; }

        public UserFacebookInfo() { }
    }

    public class UserGameCenterInfo
    {
        public string GameCenterId { get; set; }

        public UserGameCenterInfo() { }
    }

    public class UserPrivateAccountInfo
    {
        public string Email { get; set; }

        public UserPrivateAccountInfo() { }
    }

    /// <summary>
    /// The currency and activation status are nullable enums, so either may be unset even when a
    /// Steam id is present.
    /// </summary>
    public class UserSteamInfo
    {
        public string SteamId { get; set; }
        public string SteamCountry { get; set; }
        public System.Nullable<Currency> SteamCurrency { get; set; }
        public System.Nullable<TitleActivationStatus> SteamActivationStatus { get; set; }

        public UserSteamInfo() { }
    }

    /// <summary>
    /// Created is always set, while LastLogin, FirstLogin, Origination and isBanned are nullable
    /// and may be absent.
    /// </summary>
    public class UserTitleInfo
    {
        public string DisplayName { get; set; }
        public System.Nullable<UserOrigination> Origination { get; set; }
        public DateTime Created { get; set; }
        public System.Nullable<DateTime> LastLogin { get; set; }
        public System.Nullable<DateTime> FirstLogin { get; set; }
        public System.Nullable<bool> isBanned { get; set; }

        public UserTitleInfo() { }
    }

    /// <summary>
    /// PurchasePrice is a plain Int32 here, so an unset price reads as 0 rather than absent.
    /// </summary>
    public class ValidateAmazonReceiptRequest
    {
        public string ReceiptId { get; set; }
        public string UserId { get; set; }
        public string CatalogVersion { get; set; }
        public string CurrencyCode { get; set; }
        public Int32 PurchasePrice { get; set; }

        public ValidateAmazonReceiptRequest() { }
    }

    /// <summary>
    /// The request echo and the custom data are typed only as Object, so callers must cast them to
    /// the shape they expect.
    /// </summary>
    public class ValidateAmazonReceiptResult
    {
        public Object Request { get; set; }
        public Object CustomData { get; set; }

        public ValidateAmazonReceiptResult() { }
    }

    /// <summary>
    /// Unlike the Amazon and iOS requests, the price here is a nullable unsigned integer and may be
    /// left out.
    /// </summary>
    public class ValidateGooglePlayPurchaseRequest
    {
        public string ReceiptJson { get; set; }
        public string Signature { get; set; }
        public string CurrencyCode { get; set; }
        public Nullable<UInt32> PurchasePrice { get; set; }

        public ValidateGooglePlayPurchaseRequest() { }
    }

    public class ValidateGooglePlayPurchaseResult
    {
        public Object Request { get; set; }
        public Object CustomData { get; set; }

        public ValidateGooglePlayPurchaseResult() { }
    }

    public class ValidateIOSReceiptRequest
    {
        public string ReceiptData { get; set; }
        public string CurrencyCode { get; set; }
        public Int32 PurchasePrice { get; set; }

        public ValidateIOSReceiptRequest() { }
    }

    public class ValidateIOSReceiptResult
    {
        public Object Request { get; set; }
        public Object CustomData { get; set; }

        public ValidateIOSReceiptResult() { }
    }

    /// <summary>
    /// Combines a recharge interval in seconds, the time of the next recharge and a maximum amount.
    /// </summary>
    public class VirtualCurrencyRechargeTime
    {
        public Int32 SecondsToRecharge { get; set; }
        public DateTime RechargeTime { get; set; }
        public Int32 RechargeMax { get; set; }

        public VirtualCurrencyRechargeTime() { }
    }
}
