namespace Enums
{
    /// <summary>
    /// Used in <see cref="SideBarButton"/>s to determine which side bar tab they enable
    /// </summary>
    public enum SideBarTab
    {
        /// <summary>
        /// Side bar tab a button enables.
        /// </summary>
        Profile,
        Inbox,
        Clan,
        Missions,
        Settings
    }
}
