namespace Enums
{
    /// <summary>
    /// Used in the UI display class to similar the sorting layers in unity.
    /// </summary>
    public enum SortingLayers
    {
        /// <summary>
        /// Mirrors Unity sorting layers, from main UI up to popups.
        /// </summary>
        MainUI,
        MainNonUI,
        PopupUI,
        PopupNonUI
    }
}
