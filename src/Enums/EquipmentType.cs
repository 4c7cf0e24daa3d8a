namespace Enums
{
    /// <summary>
    /// Used to determine the type of equipment being viewed in the equipment menu (as well as other menus). 
    /// </summary>
    public enum EquipmentType
    {
        /// <summary>
        /// Equipment menu category.
        /// </summary>
        Weapon,
        Item
    }
}
