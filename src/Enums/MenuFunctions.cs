namespace Enums
{
    /// <summary>
    /// List of functions available for menus to call
    /// The order the functions are listed is the order they will appear in the editor's functions dropdown.
    /// </summary>
    internal enum MenuFunctions
    {
        /// <summary>
        /// Order sets the order of the editor dropdown; if menus store these by number, reordering
        /// changes the saved choices.
        /// </summary>
        GotoMenu,
        DisplayText,
        GotoScene,
        GoBackOneMenu,
        ShowPopupMenu,
        ProgressBar,
        DisplayCurrencyOne,
        DisplayCurrencyTwo,
        DisplayNewsFeed,
        DisplayPatchName,
        CyclingText,
        GotoState,
        DisplayChallengeScore
    }
}
