/*
 * Shows a loadout as a row of icons. A network player's "Loadout" custom property is parsed into a
 * Loadout. Its primary weapon and three ability slots are then drawn in that order into the icon
 * list at the configured scale. A slot that yields no icon is skipped and leaves no gap.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoadoutDisplayer : MonoBehaviour
{
	#region Fields

	[SerializeField]
	List<UIIcon> _loadoutGuiIcons;
	[SerializeField]
	float _iconScale = .9f;
	
	#endregion
	#region Methods

	public void DisplayLoadout(PhotonPlayer player)
	{
		// A player without the property shows nothing, and the current icons stay as they were.
		if (player.customProperties.ContainsKey("Loadout"))
		{
			string loadoutString = (string)player.customProperties["Loadout"];
			Loadout loadout = new Loadout(loadoutString);
			DisplayLoadout(loadout);
		}
	}
	/// <summary>
	/// Displays the loadout.
	/// </summary>
	/// <param name='loadout'>
	/// Loadout.
	/// </param>
	public void DisplayLoadout(Loadout loadout)
	{
		if (loadout != null)
		{
			// The index advances only after an icon is drawn. For example, with an empty first
			// ability slot, the second ability lands in icon 1, right after the primary weapon.
			int iconIndex = 0;
			if (DisplayLoadoutIcon(loadout.PrimaryWeapon, iconIndex)) 
				iconIndex++;
			if (DisplayLoadoutIcon(loadout.AbilitySlot1, iconIndex)) 
				iconIndex++;
			if (DisplayLoadoutIcon(loadout.AbilitySlot2, iconIndex)) 
				iconIndex++;
			if (DisplayLoadoutIcon(loadout.AbilitySlot3, iconIndex)) 
				iconIndex++;
		}
	}
	
	private bool DisplayLoadoutIcon(BaseProfile profile, int index)
	{
		// Returns false and leaves the slot untouched when the icons run out, the profile is null,
		// or its icon name or type folder is empty.
		if (index < _loadoutGuiIcons.Count && profile != null)
		{
			UIIcon iconImage = _loadoutGuiIcons[index];
			if (!string.IsNullOrEmpty(profile.IconName) && !string.IsNullOrEmpty(profile.GetTypeResourceFolder()))
			{
				iconImage.RemoveIcon();
				iconImage.CreateIcon(profile.GetIconPath(), _iconScale);
				return true;
			}
		}
		return false;
	}
	#endregion
}
