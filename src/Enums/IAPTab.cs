namespace Enums
{
    /// <summary>
    /// Determine which tab of the IAP should be active. Based on the design, there are a single
    /// currency package tab, current chest tab, and a special deals tab. These will be determined by the server.
    /// </summary>
    public enum IAPTab
    {

        /// <summary>
        /// Store tab to show; the server decides which tabs there are.
        /// </summary>
        CurrencyPackages,
        Chest,
        SpecialDeals
    }
}
