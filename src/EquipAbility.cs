/*
 * Console command that asks the local player's AbilitySlotController to set up the ability named
 * by the first argument. A missing player or controller is reported as a message rather than an
 * error.
 */
using System;
using UnityEngine;

/// <summary>
/// Equips the ability of the given label on the local player.
/// </summary>
public class EquipAbility : UnityCommand 
{
    /// <summary>
    /// equipAbility <label>
    /// </summary>
    public override string ExecuteMethod(string[] options)
    {
        // An empty argument list throws instead of returning an error string.
        if (options.Length <= 0)
        {
            throw new IndexOutOfRangeException("need at least one enemy paramater, recieved: " + options.Length);
        }

        if (GameObjectManager.Instance.LocalPlayer != null)
        {
            GameObject player = GameObjectManager.Instance.LocalPlayer;
            AbilitySlotController slotController = player.GetComponent<AbilitySlotController>();

            if (slotController != null)
            {
                // Only the first argument is used, and Setup's outcome is not checked, hence
                // "attempting" in the reply.
                slotController.Setup(options[0]);
                
                return "attempting to equip ability label: " + options[0];
            }
            else
            {
                return "No ability controller found on player.";
            }
        }

        return "No player game object found.";
    }
}
