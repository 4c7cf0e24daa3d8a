/*
 * Keeps one menu character display in step with the equip menu and the main menu state. Init
 * creates the singleton, spawns the display prefab, attaches handlers to the grid selection,
 * category and state events, and records the saved loadout. The _displayed fields track what is on
 * screen, which can differ from the LoadoutManager loadout while the player previews a champion
 * not owned; each selection handler compares against them and calls the CharacterDisplayer only on
 * a change. Entering the Home state redraws the saved loadout whenever the two differ.
 */
using UnityEngine;

//manages the main menu champion displayer. creates the actual object and controls what gets shown based on game state changes
public class MainMenuCharacterDisplayerController
{
    #region FIELDS
    
    /// <summary>
    /// Name of the display prefab, loaded from under "GUI/".
    /// </summary>
    private const string CHAMPION_DISPLAY_PREFAB_NAME = "EquipMenuCharacterDisplayer";
    /// <summary>
    /// Anchor and rotation-collider local positions for the equip menu, used in the
    /// CustomizeChampion and Home states; the matchmaking pair below is used only in the
    /// Matchmaking state.
    /// </summary>
    private readonly Vector3 _originalChampionPosition = new Vector3(-2.32f, -0.12f, 0.0f);
    private readonly Vector3 _originalRotateColliderPosition = new Vector3(0.0f, 0.0f, 1.9f);
    private readonly Vector3 _matchmakingChampionPosition = new Vector3(-8.48f, -1.55f, -3.31f);
    private readonly Vector3 _matchmakingRotateColliderPosition = new Vector3(1.0f, -0.17f, 1.9f);
    /// <summary>
    /// Display component built by CreateChampionDisplay; each Init destroys and replaces it.
    /// </summary>
    private CharacterDisplayer _championDisplayComponent;
    /// <summary>
    /// What is on screen, not necessarily what is equipped; HandleChampionSelected can set these to
    /// a champion's defaults while previewing.
    /// </summary>
    private SkinProfile _displayedSkin;
    private WeaponProfile _displayedWeapon;
    private ChampionProfile _displayedChampion;
    /// <summary>
    /// HandleArmorSelected writes selected pieces into this object through SetArmor.
    /// </summary>
    private ArmorLoadout _displayedArmor;
    /// <summary>
    /// Created by the first Init and kept for later calls.
    /// </summary>
    private static MainMenuCharacterDisplayerController _instance;
    #endregion
    #region PROPERTIES

    public ChampionProfile DisplayedChampion
    {
        get { return _displayedChampion; }
    }

    public static MainMenuCharacterDisplayerController Instance
    {
        get { return _instance; }
    }

    #endregion
    #region METHODS
    /// <summary>
    /// Detaches every handler that Init attached when the instance is garbage collected.
    /// </summary>
    ~MainMenuCharacterDisplayerController()
    {
        UIEquipMenuChampionGridController.ChampionSelected -= HandleChampionSelected;
        UIEquipMenuWeaponGridController.WeaponSelected -= HandleWeaponSelected;
        UIEquipMenuSkinGridController.SkinSelected -= HandleSkinSelected;
        UIEquipMenuArmorGridController.ArmorSelected -= HandleArmorSelected;
        MainMenuSceneController.MainMenuStateChanged -= HandleMainMenuStateChanged;
        UIEquipMenu.LoadoutCategorySelected -= HandleSwitchingToDifferentLoadoutCategory;
    }
    /// <summary>
    /// Safe to call more than once: each call reuses the instance, rebuilds the display object and
    /// re-attaches the handlers.
    /// </summary>
    public static void Init()
    {
        if (_instance == null)
        {
            _instance = new MainMenuCharacterDisplayerController();
        }
        _instance.CreateChampionDisplay();

        // Removing before adding keeps exactly one subscription per event however many times Init
        // runs.
        MainMenuSceneController.MainMenuStateChanged -= _instance.HandleMainMenuStateChanged;
        MainMenuSceneController.MainMenuStateChanged += _instance.HandleMainMenuStateChanged;

        UIEquipMenuChampionGridController.ChampionSelected -= _instance.HandleChampionSelected;
        UIEquipMenuChampionGridController.ChampionSelected += _instance.HandleChampionSelected;

        UIEquipMenuWeaponGridController.WeaponSelected -= _instance.HandleWeaponSelected;
        UIEquipMenuWeaponGridController.WeaponSelected += _instance.HandleWeaponSelected;

        UIEquipMenuSkinGridController.SkinSelected -= _instance.HandleSkinSelected;
        UIEquipMenuSkinGridController.SkinSelected += _instance.HandleSkinSelected;

        UIEquipMenuArmorGridController.ArmorSelected -= _instance.HandleArmorSelected;
        UIEquipMenuArmorGridController.ArmorSelected += _instance.HandleArmorSelected;

        UIEquipMenu.LoadoutCategorySelected -= _instance.HandleSwitchingToDifferentLoadoutCategory;
        UIEquipMenu.LoadoutCategorySelected += _instance.HandleSwitchingToDifferentLoadoutCategory;

        // The fields are filled last, after the display has been drawn from LoadoutManager
        // directly.
        _instance.SetDisplayedLoadoutToSavedLoadout();
    }

    /// <summary>
    /// Only an owned champion has equipped items to show; while an unowned champion is previewed
    /// the display stays as it is, and a null displayed champion throws here.
    /// </summary>
    private void HandleSwitchingToDifferentLoadoutCategory()
    {
        //if we have one of this category, display equipped custom items
        if (UserInventoryManager.HasGameItem(_displayedChampion.GameItemId))
        {
            DisplayEquippedItems();
        }
    }

    //this will instantly (no easings/animations) show whatever loadout is currently saved in LoadoutManager
    private void DisplayEquippedItems()
    {
        // Each handler only redraws what changed. With an owned champion that differs from the
        // displayed one, HandleChampionSelected redraws everything and resets the fields from the
        // saved loadout, so the skin, weapon and armor calls that follow find equal values and do
        // nothing.
        HandleChampionSelected(LoadoutManager.Instance.GetCurrentPlayerProfile());
        HandleSkinSelected(LoadoutManager.Instance.GetEquippedSkin());
        HandleWeaponSelected(LoadoutManager.Instance.GetEquippedWeapon(Enums.WeaponSlots.Primary));
        foreach (ArmorProfile armorPiece in LoadoutManager.Instance.GetArmor().AllArmor)
        {
            HandleArmorSelected(armorPiece);
        }
    }

    //sets what we're currently displaying to the saved loadout (though no visual display changes happen in this function)
    private void SetDisplayedLoadoutToSavedLoadout()
    {
        _displayedSkin = LoadoutManager.Instance.GetEquippedSkin();
        _displayedWeapon = LoadoutManager.Instance.GetEquippedWeapon(Enums.WeaponSlots.Primary);
        _displayedChampion = LoadoutManager.Instance.GetCurrentPlayerProfile();
        _displayedArmor = LoadoutManager.Instance.GetArmor();
    }

    //determines what should be displayed based on the new game state
    private void HandleMainMenuStateChanged(Enums.MainMenuState updatedState)
    {
        // IAP hides the character, CustomizeChampion and Home show it at the equip-menu position,
        // Matchmaking shows it at the matchmaking position, and any other state throws.
        switch (updatedState)
        {
            case Enums.MainMenuState.IAP:
                {
                    //hide champion
                    _championDisplayComponent.Hide();
                    break;
                }
            case Enums.MainMenuState.CustomizeChampion:
                {
                    //show champion
                    _championDisplayComponent.Show();
                    //move object back to equip menu position
                    _championDisplayComponent.SetDisplayObjectPosition(_originalChampionPosition, _originalRotateColliderPosition);
                    break;
                }
            case Enums.MainMenuState.Home:
                {
                    //if what we're displaying differs from our loadout, display the loadout
                    if (DisplayDiffersFromLoadout())
                    {
                        SetDisplayedLoadoutToSavedLoadout();
                        ShowChampion();
                    }
                    //show champion
                    _championDisplayComponent.Show();
                    //move object back to equip menu position
                    _championDisplayComponent.SetDisplayObjectPosition(_originalChampionPosition, _originalRotateColliderPosition);
                    break;
                }
            case Enums.MainMenuState.Matchmaking:
                {
                    //show champion
                    _championDisplayComponent.Show();
                    //move object to matchmaking position
                    _championDisplayComponent.SetDisplayObjectPosition(_matchmakingChampionPosition, _matchmakingRotateColliderPosition);
                    break;
                }
            default:
                throw new UnityException("No case for state " + updatedState.ToString() + " FIX IT!");
        }
    }

    //determines if we're displaying different things than the active loadout.
    //its possible that we don't own any versions of the currently displayed items, in which case we need to display our loadout
    private bool DisplayDiffersFromLoadout()
    {
        // True as soon as any one of the four displayed items compares unequal with the saved
        // loadout.
        return (_displayedChampion != LoadoutManager.Instance.GetCurrentPlayerProfile() ||
            _displayedSkin != LoadoutManager.Instance.GetEquippedSkin() ||
            _displayedWeapon != LoadoutManager.Instance.GetEquippedWeapon(Enums.WeaponSlots.Primary) ||
            _displayedArmor != LoadoutManager.Instance.GetArmor());
    }

    private void HandleSkinSelected(SkinProfile selectedSkin)
    {
        // Selecting the already displayed skin does nothing; ownership is not checked here.
        if (_displayedSkin != selectedSkin)
        {
            _displayedSkin = selectedSkin;
            this._championDisplayComponent.ApplySkin(selectedSkin);
        }
    }

    private void HandleWeaponSelected(WeaponProfile selectedWeapon)
    {
        if (_displayedWeapon != selectedWeapon)
        {
            _displayedWeapon = selectedWeapon;
            // CreateWeapon also skips a profile it already holds, so both checks must pass before
            // a weapon is rebuilt.
            this._championDisplayComponent.CreateWeapon(selectedWeapon);
        }
    }

    //if we dont own the selected champion, show the champion with the default weapon and skin
    //for the selected champion.
    //this function doesnt actually equip the selected champion, but it does change what we're 
    //currently displaying
    private void HandleChampionSelected(ChampionProfile champion)
    {
        if (_displayedChampion != champion)
        {
            _displayedChampion = champion;

            // An owned champion becomes LoadoutManager's current loadout, and the display is
            // redrawn from that loadout with the fields re-read from it. An unowned one only sets
            // the fields to its default skin and weapon from ProfileManager and draws that
            // preview. _displayedArmor is untouched in the second branch, and a null champion that
            // differs from the displayed one throws.
            if (UserInventoryManager.HasGameItem(champion.GameItemId))
            {
                LoadoutManager.Instance.SwitchCurrentLoadout(champion.ChampionOwner);
                SetDisplayedLoadoutToSavedLoadout();
                ShowChampion();
            }
            else
            {
                _displayedSkin = ProfileManager.Instance.GetSkinProfile(champion.DefaultSkin);
                _displayedWeapon = ProfileManager.Instance.GetWeaponProfile(champion.DefaultPrimaryWeaponLabel);
                ShowChampion(champion);
            }
        }
    }

    private void HandleArmorSelected(ArmorProfile armor)
    {
        // Compares against the piece in the same slot, so picking the equipped piece again does
        // nothing; a null armor throws.
        if (_displayedArmor.GetArmorAtSlot(armor.Slot) != armor)
        {
            _displayedArmor.SetArmor(armor);
            _championDisplayComponent.ShowArmor(armor);
        }
    }

    /// <summary>
    /// Destroys any previous display object, instantiates the display prefab, warms every champion
    /// model on the GPU, then draws the saved loadout. If the prefab fails to load, nothing new is
    /// created.
    /// </summary>
    private void CreateChampionDisplay()
    {
        if (_championDisplayComponent != null)
        {
            UnityEngine.Object.Destroy(_championDisplayComponent.gameObject);
        }

        GameObject prefab = ObmeLorResources.Instance.Load("GUI/" + CHAMPION_DISPLAY_PREFAB_NAME) as GameObject;
        if (prefab != null)
        {
            GameObject displayGameObject = GameObject.Instantiate(prefab) as GameObject;
            _championDisplayComponent = displayGameObject.GetComponent<CharacterDisplayer>();
            _championDisplayComponent.PreLoadAllChampionsToGpu();
            
            this.ShowChampion();
        }
    }

    //this entirely refreshes whats displayed, and redisplays the LoadoutManager's active loadout
    private void ShowChampion()
    {
        if (_championDisplayComponent != null)
        {
            // Clearing the hand object first also resets the displayer's recorded weapon profile,
            // so CreateWeapon below rebuilds even the same weapon on the new model;
            // ClearCurrentDisplayObject then removes the old champion model.
            this._championDisplayComponent.ClearCurrentChampionObject();
            this._championDisplayComponent.ClearCurrentDisplayObject();
			
			_championDisplayComponent.CreateChampion(LoadoutManager.Instance.GetCurrentPlayerProfile());
			_championDisplayComponent.ApplySkin(LoadoutManager.Instance.GetEquippedSkin());
			_championDisplayComponent.CreateWeapon(LoadoutManager.Instance.GetEquippedWeapon(Enums.WeaponSlots.Primary));
			// Show comes after CreateWeapon so it replays the idle the weapon set up; armor is
			// applied last, onto the new model.
			_championDisplayComponent.Show();

            foreach (var armorPiece in LoadoutManager.Instance.GetArmor().AllArmor)
            {
                _championDisplayComponent.ShowArmor(armorPiece);
            }
        }
    }

    /// <summary>
    /// Draws the preview of a champion with its default skin and primary weapon from
    /// ProfileManager, in the same order and with the same clearing as the overload above.
    /// </summary>
    private void ShowChampion(ChampionProfile champion)
    {
        if (_championDisplayComponent != null)
        {
            this._championDisplayComponent.ClearCurrentChampionObject();
            this._championDisplayComponent.ClearCurrentDisplayObject();

            _championDisplayComponent.CreateChampion(champion);
            _championDisplayComponent.ApplySkin(ProfileManager.Instance.GetSkinProfile(champion.DefaultSkin));
            _championDisplayComponent.CreateWeapon(ProfileManager.Instance.GetWeaponProfile(champion.DefaultPrimaryWeaponLabel));
            _championDisplayComponent.Show();

            //armor is loaded into the loadout manager. display whatever that says.
            foreach (var armorPiece in LoadoutManager.Instance.GetArmor().AllArmor)
            {
                _championDisplayComponent.ShowArmor(armorPiece);
            }
        }
    }
    #endregion
}
