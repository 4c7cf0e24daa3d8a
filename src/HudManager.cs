using Enums;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A singleton class that manages Huds.
/// </summary>
public class HudManager
{
    /// <summary>
    /// Up to four local players. This is only the initial list capacity, so the list can still grow
    /// past it.
    /// </summary>
    private const int LOCAL_PLAYER_COUNT = 4;

    //Singleton variable
    private static HudManager _instance;

    private List<Hud> _huds;

    /// <summary>
    /// Initializes a new instance of the HudManager class
    /// </summary>
    private HudManager()
    {
        // Set up the huds that we need
        _huds = new List<Hud>(LOCAL_PLAYER_COUNT);
    }

    // Singleton HudManager
    public static HudManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new HudManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Checks to see if a given Local player has a Hud that already exists.
    /// </summary>
    /// <returns><c>true</c>, if the Hud exists <c>false</c> otherwise.</returns>
    /// <param name="hudOwner">Which Local player owns the Hud we are checking.</param>
    /// <param name="hudIndex">This is the index that equates the Hud in the _huds list.</param>
    private bool DoesHudExist(LocalPlayerType hudOwner, out int hudIndex)
    {
        bool bDoesHudExist = false;

        // Hmmmm...assuming adding them to the array in Player Number order and only adding them in if they are active
        // so saying since this is quick to just set the index based on what the enum and where it falls in the array
        hudIndex = (int)hudOwner;

        // Should still do the null check in case we don't allow the Hud to be active (may already be inactive when it's added)
        if (_huds.Count > hudIndex && _huds[hudIndex] != null)
        {
            bDoesHudExist = true;
        }

        return bDoesHudExist;
    }

/// <summary>
/// Adds the hud to the HUD List.  Will override anything if it already exists... List must
/// be cleared out when loading a new map.
/// </summary>
/// <param name="hud">the HUD object.</param>
/// <param name="hudOwner">Specifies where the player number.</param>
    #region Public AddHud
    public void AddHud(Hud hud, LocalPlayerType hudOwner)
    {
        int hudIndex;
        if (DoesHudExist(hudOwner, out hudIndex))
        {
            Logger.Warning("Overriding Local player " + hudOwner + "s hud");
            _huds[hudIndex] = hud;
        }
        else if (hudIndex < _huds.Count)
        {
            _huds[hudIndex] = hud;
        }
        else
        {
            // The new HUD is appended to the end. It sits at its owner's index only when the list
            // count already equals that enum value.
            _huds.Add(hud);
        }
    }
    #endregion

    /// <summary> 
    /// Here to call destroy on the game object
    /// </summary>
    /// <param name="hudOwner"></param>
    public void Destroy(LocalPlayerType hudOwner)
    {
        int hudIndex;
        if (DoesHudExist(hudOwner, out hudIndex))
        {
            Hud currentHud = _huds[hudIndex];
            _huds[hudIndex] = null;
            // Destruction goes through GameObjectManager, so a networked HUD is destroyed only by
            // its owning client.
            GameObjectManager.Instance.DestroyGameObject(currentHud.gameObject);
        }
    }

    /// <summary>
    /// Used to remove the items from the list and clear it.
    /// </summary>
    public void ClearHuds()
    {
        // Only empties the list. The HUD GameObjects themselves are not destroyed here.
        _huds.Clear();
    }
    

    #region Public Update and Start
    /// <summary>
    /// Updates the ability cooldown.
    /// </summary>
    /// <param name="slot">Slot.</param>
    /// <param name="hudOwner">Spefies which player's Hud</param>
    /// <param name="cooldownTime">Cooldown time.</param>
    public void StartAbilityCooldown(AbilitySlot slot, LocalPlayerType hudOwner, float cooldownTime)
    {
        int hudIndex;
        // Like every forwarding method below, this does nothing when the owner has no HUD.
        if (DoesHudExist(hudOwner, out hudIndex))
        {
            _huds[hudIndex].SetAbilityCooldown(slot, cooldownTime);
            _huds[hudIndex].StartAbilityCooldownButton(slot);
        }
    }

    public void UpdateHotSpots(LocalPlayerType hudOwner, InputStrategyTouchScreen touchInput)
    {
        int hudIndex;
        if (DoesHudExist(hudOwner, out hudIndex))
        {
            _huds[hudIndex].UpdateHotSpots(touchInput);
        }
    }

    public void OpenSettingsMenu(LocalPlayerType hudOwner)
    {
        int hudIndex;
        if (DoesHudExist(hudOwner, out hudIndex))
        {
            // Pass in null since we don't need it at this point
            _huds[hudIndex].HandleSettingsButtonButtonClickedEvent(null);
        }
    }

    public void HideHud(LocalPlayerType hudOwner)
    {
        int hudIndex;
        if (DoesHudExist(hudOwner, out hudIndex))
        {
            _huds[hudIndex].HideHud();
        }
    }

    public void ShowHud(LocalPlayerType hudOwner)
    {
        int hudIndex;
        if (DoesHudExist(hudOwner, out hudIndex))
        {
            _huds[hudIndex].ShowHud();
        }
    }

    public void ShowHitMarker(LocalPlayerType hudOwner, bool critical)
    {
        int hudIndex;
        if (DoesHudExist(hudOwner, out hudIndex))
        {
            _huds[hudIndex].ShowHitMarker(critical);
        }
    }

    public void SwitchWeapons(LocalPlayerType hudOwner)
    {
        int hudIndex;
        if (DoesHudExist(hudOwner, out hudIndex))
        {
            _huds[hudIndex].HandleSwitchWeapons();
        }
    }
    #endregion
}
