/*
 * Debug IMGUI window that lists each weapon family, meaning a base profile plus its
 * NextLevelProfile chain, with the highest level the user owns. Each row has plus and minus
 * buttons that change that shown level. OnGUI builds the families on first draw, and RenderWindow
 * redraws the rows on each GUI pass. The buttons change only this in-memory counter; nothing here
 * writes to the inventory.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WeaponLevelsPopup : MonoBehaviour
{
    private Vector2 _scroll = new Vector2();
    /// <summary>
    /// Sized once at creation: 40% of the screen width less a 20-pixel margin, by the screen height
    /// less 120.
    /// </summary>
    private Rect windowRect = new Rect(20, 20, (Screen.width-20)*.4f, Screen.height-120);
    
    public class WeaponProfileLevels
    {
        public List<WeaponProfile> levels;
        /// <summary>
        /// Index into levels; -1 means no level is owned.
        /// </summary>
        public int ownedLevel = -1;

        public WeaponProfileLevels()
        {
            this.levels = new List<WeaponProfile>();
            this.ownedLevel = -1;
        }
    }

    /// <summary>
    /// Keyed by the base profile's GameItemId.
    /// </summary>
    private Dictionary<string, WeaponProfileLevels> _weaponProfileLevels;

    public void OnGUI()
    {
        if (_weaponProfileLevels == null)
        {
            UpdateWeaponLists();
        }
        
        windowRect = GUILayout.Window(0, windowRect, this.RenderWindow, "Edit Weapon Inventory");
    }

    private void RenderWindow(int id)
    {
        var origLabelFontSize = GUI.skin.label.fontSize;
        // Both label and button sizes are enlarged for the rows and reset after the scroll view.
        GUI.skin.label.fontSize = 22;
        GUI.skin.button.fontSize = 22;
    
        _scroll = GUILayout.BeginScrollView(_scroll);

        foreach (var kvp in _weaponProfileLevels)
        {
            GUILayout.BeginHorizontal(GUILayout.Height(Screen.height * 0.08f));

            string ownedLevelText = kvp.Value.ownedLevel >= 0 ? kvp.Value.ownedLevel.ToString() : "Not Owned";
            // levels[0] always exists because each family is created holding its base profile.
            GUILayout.Label(String.Format("{0} ({1})", kvp.Value.levels[0].Name, ownedLevelText), GUILayout.ExpandHeight(true));

            if (GUILayout.Button("+", GUILayout.Width(Screen.height * 0.08f), GUILayout.ExpandHeight(true)))
            {
                // This keeps ownedLevel a valid index; with 3 levels it stops at 2.
                if (kvp.Value.ownedLevel < kvp.Value.levels.Count - 1)
                {
                    kvp.Value.ownedLevel++;
                    
                    UpdateWeaponLists();
                }
            }
            if (GUILayout.Button("-", GUILayout.Width(Screen.height * 0.08f), GUILayout.ExpandHeight(true)))
            {
                // This allows a step down to -1 (Not Owned) but no lower.
                if (kvp.Value.ownedLevel >= 0)
                {
                    kvp.Value.ownedLevel--;
           
                    // The refresh can only raise ownedLevel, so if the inventory holds a higher
                    // level the decrement is undone at once.
                    UpdateWeaponLists();
                }
            }

            GUILayout.EndHorizontal();
        }

        GUILayout.EndScrollView();

        GUI.skin.label.fontSize = origLabelFontSize;
        GUI.skin.button.fontSize = origLabelFontSize;

        if (GUILayout.Button("Close", GUILayout.Height(Screen.height * 0.08f)))
        {
            // Destroying the component closes the window; the WeaponLevels command adds a fresh
            // one on each run.
            UnityEngine.Object.Destroy(this);
        }
    }

    private void UpdateWeaponLists()
    {
        if (_weaponProfileLevels == null)
        {
            _weaponProfileLevels = new Dictionary<string, WeaponProfileLevels>();
        }

        foreach (var weaponKvp in ProfileManager.Instance.Weapons)
        {
            // Entries without a base profile start no family, and each base id is built only once
            // even though several levels point at it.
            if (weaponKvp.Value.BaseWeaponProfile != null && !_weaponProfileLevels.ContainsKey(weaponKvp.Value.BaseWeaponProfile.GameItemId))
            {
                WeaponProfileLevels newWeaponLevel = new WeaponProfileLevels();
                newWeaponLevel.levels.Add(weaponKvp.Value.BaseWeaponProfile);
                // Walks the NextLevelProfile links, so levels[i] is the i-th step of the chain.
                for (WeaponProfile profile = weaponKvp.Value.BaseWeaponProfile.NextLevelProfile; profile != null; profile = profile.NextLevelProfile)
                {
                    newWeaponLevel.levels.Add(profile);
                }
                _weaponProfileLevels.Add(weaponKvp.Value.BaseWeaponProfile.GameItemId, newWeaponLevel);
            }
        }

        foreach (var weaponKvp in ProfileManager.Instance.Weapons)
        {
            if (UserInventoryManager.HasGameItem(weaponKvp.Key))
            {
                // An owned entry with no base profile is looked up by its own dictionary key.
                String baseWeaponKey = weaponKvp.Value.BaseWeaponProfile == null ? weaponKvp.Key : weaponKvp.Value.BaseWeaponProfile.GameItemId;

                WeaponProfileLevels weaponLevel;
                if (_weaponProfileLevels.TryGetValue(baseWeaponKey, out weaponLevel))
                {
                    for (int i = 0; i < weaponLevel.levels.Count; ++i)
                    {
                        // Keeps the highest matching index; for example, owning levels 0 and 2
                        // sets ownedLevel to 2.
                        if (weaponLevel.levels[i].GameItemId == weaponKvp.Value.GameItemId &&
                            i > weaponLevel.ownedLevel)
                        {
                            weaponLevel.ownedLevel = i;
                        }
                    }
                }
            }
        }
    }
}
