/*
 * Console command that looks up a weapon profile by label and hands it to the local player's
 * EquipmentController. A missing player, controller or profile each yields its own message.
 */
using UnityEngine;

/// <summary>
/// Pickups the weapon.
/// </summary>
public class PickupWeaponCommand : UnityCommand
{
    /// <summary>
    /// pickupWeapon < weaponLabel >
    /// </summary>
	public override string ExecuteMethod(string[] options)
	{
		if(GameObjectManager.Instance.LocalPlayer != null)
		{
			GameObject player = GameObjectManager.Instance.LocalPlayer;
			if(player != null)
			{
				string itemToPickupKey = options[0];

				// The controller is fetched before the profile lookup, so a missing controller is
				// reported even when the label is unknown.
				EquipmentController controller = player.GetComponent<EquipmentController>();
				if(controller != null)
				{
					WeaponProfile profile = ProfileManager.Instance.GetWeaponProfile(itemToPickupKey);
					
					if(profile != null)
					{
						controller.PickUp(profile);
						return "picked up and equipped weapon: " + itemToPickupKey;
					}else{
						return "Profile Manager does not have weapon profile: " + itemToPickupKey;
					}
				}else{
					return "no equipment controller found";
				}
			}else{
				return "player is null";
			}
		}
		
		return "player could not be found";
	}
}
