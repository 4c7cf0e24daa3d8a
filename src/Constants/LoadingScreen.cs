/*
 * Supplies the tips shown on loading screens. The array is built once, when the class is first
 * used, and holds 11 entries, so valid indices run from 0 to 10.
 */
using System;

namespace Constants
{
    /// <summary>
    /// Just a stash of constants used by loading screens.
    /// </summary>
    public static class LoadingScreen
    {
        public static readonly String[] Tooltips = new String[]
        {
			"Tap on the ammo box to reload",
			"You can switch from third person to first person in the options menu",
			"You can craft armor by collecting pieces from chests",
			"Check back often for your free chest",
			"You can check your team color by the color of your HUD",
			"Weapons have a chance to critically hit an enemy",
			"Tap on a player name in chat to view their profile",
			"You can change your abilities in the equip menu",
			"Some weapons have bonuses, check their description",
			"Purchasing or crafting armor will give it random attributes",
			"Modifying armor can give you a variety of stats"
        };
    }
}
