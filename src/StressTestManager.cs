/*
 * Drives a test scene by spawning one instance of the current character prefab under each child
 * spawn point. Every instance gets the same weapon and armor piece and keeps replaying the
 * upper-body attack with a muzzle flash. An OnGUI panel of four buttons cycles skins, weapons,
 * characters and armor, each wrapping back to index 0 after the last entry. Changing character
 * destroys and respawns every player and resets the armor index. Skins are reloaded for each
 * champion after spawning, while weapons are loaded once in Start.
 */
using System.Collections;
using UnityEngine;

public class StressTestManager : MonoBehaviour
{
	
	#region Members 
	/// <summary>
	/// Appended to the champion type's name to form the name of the child that groups a character's
	/// armor pieces.
	/// </summary>
	private const string ARMOR_NAME = "_Armor_GRP";
	
	//************************************
	// Serialized fields
    [SerializeField]
    private GameObject[] _characterPrefabs;
	/// <summary>
	/// Indexed in step with _characterPrefabs through _characterIndex, so it needs at least as many
	/// entries as there are prefabs.
	/// </summary>
	[SerializeField]
	private Enums.ChampionType[] _character;
	
	//************************************
	// Private fields
	
	private Object[] _skins;
	/// <summary>
	/// Loaded once from the Resources folder "Weapons". Entries that are not GameObjects leave the
	/// player unequipped.
	/// </summary>
	private Object[] _weapons;	
	
	private Material _currentSkin;
	private GameObject _currentWeapon;
    /// <summary>
    /// One slot per spawn point, filled in the order of the manager's children.
    /// </summary>
    private GameObject[] _players;
	/// <summary>
	/// Holds the armor group found on the player equipped last. Cycle Armor wraps the index using
	/// that group's child count.
	/// </summary>
	private Transform _armorGroup;
	
	
	/// <summary>
	/// Selection indices into the prefab, skin, weapon and armor collections. Each starts at 0 and
	/// is advanced with wrap-around by the OnGUI buttons.
	/// </summary>
	private int _characterIndex;
	private int _skinIndex;
	private int _weaponIndex;
	private int _armorIndex;
	#endregion Members 
	
	#region Unity 
	void Start()
	{
		//************************************
		// Initialize fields
		_characterIndex = 0;
		_skinIndex = 0;
		_weaponIndex = 0;
		_armorIndex = 0;
		
		// Seven slots; spawn points are assigned in child order.
		_players = new GameObject[7];
		// Spawning has to come first because EquipNewWeapon and EquipArmorSet read components and
		// children of the spawned players. Weapons are loaded before the equip loop reads
		// _weapons.
		SpawnNewCharacters();
		_weapons = Resources.LoadAll("Weapons");
        foreach (GameObject player in _players)
	    {
            EquipNewWeapon(player);
            EquipArmorSet(player);
	    }
	}

	//************************************
    // Serialized fields
	[SerializeField]
	private Vector2 _boxDimensions;
	[SerializeField]
	private Vector2 _buttonDimensions;
	[SerializeField]
	private Vector2 _boxPos;
	/// <summary>
	/// Horizontal step between panels: box i starts at _boxPos.x + i * _boxBuffer, with i from 0
	/// (Skins) to 3 (Armor).
	/// </summary>
	[SerializeField]
	private float _boxBuffer;
	[SerializeField]
	private float _buttonBuffer;
	
	void OnGUI() {
		//***********************************************
		// Skins
		//***********************************************
	    // Make a background box
	    GUI.Box(new Rect(_boxPos.x + 0 * _boxBuffer, _boxPos.y, _boxDimensions.x, _boxDimensions.y), "Skins");
	    // The button is placed at x = box width - button width and y = box height - button height
	    // + _buttonBuffer. For example, a 200x100 box with an 80x30 button and a buffer of 10
	    // gives (120, 80).
	    if(GUI.Button(new Rect(_boxDimensions.x - _buttonDimensions.x / 2 - _buttonDimensions.x / 2,
	                           _boxDimensions.y - _buttonDimensions.y / 2 - _buttonDimensions.y / 2 + _buttonBuffer,
	                           _buttonDimensions.x, 
	                           _buttonDimensions.y), "Cycle Skin"))
		{
			if(_skinIndex < _skins.Length - 1)
				_skinIndex++;
			else
				_skinIndex = 0;
			foreach (GameObject player in _players)
			{
				// The same material is assigned to each player's CharacterExpression renderer. No
				// coroutines are stopped, because the fire loops are unaffected by skins.
				_currentSkin = _skins[_skinIndex] as Material;
        	    player.GetComponent<CharacterExpression>().CharacterRenderer.material = _currentSkin;
			}
		}

		//***********************************************
		// Weapons
		//***********************************************
		float weaponX = _boxPos.x + 1*_boxBuffer + (_boxDimensions.x - _buttonDimensions.x) - ((_boxDimensions.x - _buttonDimensions.x) / 2);
		// Make a background box
	    GUI.Box(new Rect(_boxPos.x + 1*_boxBuffer, _boxPos.y, _boxDimensions.x, _boxDimensions.y), "Weapons");
	    // weaponX reduces to the box's left edge plus (box width - button width) / 2, which
	    // centres the button. For example, a 200-wide box with an 80-wide button gives an offset
	    // of 60.
	    if(GUI.Button(new Rect(weaponX,
	                           _boxDimensions.y - _buttonDimensions.y / 2 - _buttonDimensions.y / 2 + _buttonBuffer,
	                           _buttonDimensions.x,
	                           _buttonDimensions.y), "Cycle Weapons"))
	    {
			// Stops every fire loop and pending muzzle-flash wait before re-equipping, so only the
			// loops started for the new weapons keep running.
			StopAllCoroutines();
			if(_weaponIndex < _weapons.Length - 1)
				_weaponIndex++;
			else
				_weaponIndex = 0;

            foreach (GameObject player in _players)
			{
				EquipNewWeapon(player);
			}
	    }

		//***********************************************
		// Character
		//***********************************************
		float characterX = _boxPos.x + 2*_boxBuffer + (_boxDimensions.x - _buttonDimensions.x) - ((_boxDimensions.x - _buttonDimensions.x) / 2);
        // Make a background box
        GUI.Box(new Rect(_boxPos.x + 2 * _boxBuffer, _boxPos.y, _boxDimensions.x, _boxDimensions.y), "Character");
        if (GUI.Button(new Rect(characterX,
                           _boxDimensions.y - _buttonDimensions.y / 2 - _buttonDimensions.y / 2 + _buttonBuffer,
                           _buttonDimensions.x, 
                           _buttonDimensions.y), "Cycle Character"))
        {
            // Stops the loops before their players are destroyed, since those loops hold the
            // players' components.
            StopAllCoroutines();
			
			if(_characterIndex < _characterPrefabs.Length - 1)
				_characterIndex++;
			else
				_characterIndex = 0;
			// Reset because the new character's armor group can have a different number of pieces.
			_armorIndex = 0;
			
            foreach (GameObject player in _players)
            {
                // Destroy is deferred to the end of the frame, while the replacements are spawned
                // immediately below.
                Destroy(player);
            }

            SpawnNewCharacters();
			
            foreach (GameObject player in _players)
			{
				EquipNewWeapon(player);
				EquipArmorSet(player);
			}
        }


        //***********************************************
        // Armor
        //***********************************************
		float armorX = _boxPos.x + 3 * _boxBuffer + (_boxDimensions.x - _buttonDimensions.x) - ((_boxDimensions.x - _buttonDimensions.x) / 2);
        // Make a background box
        GUI.Box(new Rect(_boxPos.x + 3 * _boxBuffer, _boxPos.y, _boxDimensions.x, _boxDimensions.y), "Armor");
        if (GUI.Button(new Rect(armorX,
                           _boxDimensions.y - _buttonDimensions.y / 2 - _buttonDimensions.y / 2 + _buttonBuffer,
                           _buttonDimensions.x,
                           _buttonDimensions.y), "Cycle Armor"))
        {
			// Wraps using the child count of the last player's armor group.
			if(_armorIndex < _armorGroup.childCount - 1)
				_armorIndex++;
			else
				_armorIndex = 0;
				
			foreach (GameObject player in _players)
			{
				EquipArmorSet(player);	
			}
        }
	}
	#endregion Unity 
	
	#region Helpers 
    /// <summary>
    /// Spawns a new character at each child spawn point.
    /// </summary>
    private void SpawnNewCharacters()
    {
        // Stays empty if no instance was created, which leaves the skins path at
        // "Characters/Skins/".
        string champion = string.Empty;
		int i = 0;
		// Iterating a Transform visits its direct children in order, and each child is used as a
		// spawn point.
		foreach (Transform spawn in transform)
		{		
	        GameObject newPlayer = Instantiate(_characterPrefabs[_characterIndex], spawn.position, spawn.rotation) as GameObject;
		    if(newPlayer != null)
	        {
	            // Get the name of the character for the skin spawning
	            champion = _character[_characterIndex].ToString();
	            newPlayer.transform.parent = spawn;
	            // i advances even when instantiation fails, so slot i always matches child i.
	            _players[i] = newPlayer;
	        }		
			i++;
		}
		
        // Skins are reloaded for the champion that was spawned; _skinIndex keeps its value.
        _skins = Resources.LoadAll("Characters/Skins/" + champion);
    }

    /// <summary>
    /// Destroys the current weapon and spawns a new weapon
    /// </summary>
    private void EquipNewWeapon(GameObject player)
    {
        CharacterModel characterModel = player.GetComponent<CharacterModel>();
        AnimationComponent animationComponent = player.GetComponent<AnimationComponent>();

        // Both components are required. If either is missing, the error is logged and this player
        // gets no weapon or fire loop.
        if (characterModel == null)
        {
            Logger.Error(player.name + " doesn't have a CharacterModel component.");
            return;
        }
        if (animationComponent == null)
        {
            Logger.Error(player.name + " doesn't have a AnimationComponent component.");
            return;
        }

        // Destroy any existing weapons
        if (characterModel.HandTransform.childCount > 0)
        {
            // We can only look one child deep since we know weapons don't ever have anything parented underneath it
            Destroy(characterModel.HandTransform.GetChild(0).gameObject);
        }
        
        // Get the current weapon prefab
        _currentWeapon = _weapons[_weaponIndex] as GameObject;
        // The loaded entry can be a non-GameObject asset, in which case nothing is equipped.
        if (_currentWeapon != null)
        {
            // Spawn new weapon
            GameObject newWeapon = Instantiate(Resources.Load("Weapons/" + _currentWeapon.name), 
                transform.position, transform.rotation) as GameObject;
            // The weapon is instantiated from "Weapons/" plus the prefab's name at the manager's
            // position, then re-parented to the hand below.
            if (newWeapon != null)
            {
                // Parent in new weapon
                newWeapon.transform.parent = characterModel.HandTransform;
                // Resetting the local transform puts the weapon exactly at the hand socket with
                // unit scale, whatever its spawn pose was.
                newWeapon.transform.localPosition = Vector3.zero;
                newWeapon.transform.localRotation = Quaternion.identity;
                newWeapon.transform.localScale = Vector3.one;

                WeaponModel weaponScript = newWeapon.GetComponent<WeaponModel>();
                if (weaponScript == null)
                {
                    Logger.Error(newWeapon.name + " has no WeaponModel component!");
                    return;
                }

                // equip the animations for the new weapon
                animationComponent.PopulateAnimations(weaponScript.AnimationsLabel);

                // set the animation to the shimmy box pose
                animationComponent.PlayAnimation(Enums.AnimationType.Attack, Enums.AnimationListType.UpperBody);
                // The upper body plays the attack while the lower body idles, so the two layers
                // run independently.
                animationComponent.PlayAnimation(Enums.AnimationType.Idle,   Enums.AnimationListType.LowerBody);

                // This clip's length sets the repeat period of the fire loop.
                AnimationClip fireClip = animationComponent.GetAnimationClip(Enums.AnimationType.Attack, Enums.AnimationListType.UpperBody);
                if (fireClip == null)
                {
                    Logger.Error("Fire animation doesn't exist.");
                    return;
                }

                PlayMuzzleFlash(weaponScript);
                // One flash and one loop start per player, and the loop restarts itself.
                StartCoroutine(ReplayFireAnimation(fireClip.length, animationComponent, weaponScript));
            }
        }
    }
	
    /// <summary>
    /// Defers the flash through a coroutine, because the controller on a newly spawned weapon is
    /// not ready until a frame has passed.
    /// </summary>
    private void PlayMuzzleFlash(WeaponModel weaponScript)
    {
        if (weaponScript == null)
        {
            Logger.Error("Couldn't play muzzle flash, WeaponModel script is null.");
            return;
        }

        //// We just spawned a new MuzzleFlashController, so it won't be populated yet since it occurs on Start.
        //// We have to wait a frame for it to be populated :(
        StartCoroutine(WaitForMuzzleFlashToPopulate(weaponScript));
    }

	
	/// <summary>
	/// Re-plays the fire animation and waits till the animation is finished
	/// re-triggers itself.
	/// </summary>
	/// <param name="time">time to wait on each loop.</param>
	private IEnumerator ReplayFireAnimation(float time, AnimationComponent animComponent, WeaponModel weaponScript) 
	{
		// Waits one clip length before each replay; for example, a 0.8 s clip replays every 0.8 s.
		yield return new WaitForSeconds(time);
		
		if (weaponScript == null)
		{
		    Logger.Error("Couldn't replay fire animation, WeaponModel is null.");
            yield break;
		}

        if (animComponent == null)
        {
            Logger.Error("Couldn't replay fire animation, AnimationComponent is null.");
            yield break;
        }
		
		animComponent.PlayAnimation(Enums.AnimationType.Attack, Enums.AnimationListType.UpperBody);
        PlayMuzzleFlash(weaponScript);
		// Each pass starts a fresh coroutine and then ends, so one loop per weapon runs until
		// StopAllCoroutines is called.
		StartCoroutine(ReplayFireAnimation(time, animComponent, weaponScript));
	}
    
    private IEnumerator WaitForMuzzleFlashToPopulate(WeaponModel weaponScript)
    {
        // Yielding null resumes on the next frame, after the new weapon's Start has run.
        yield return null;

        if (weaponScript == null)
        {
            Logger.Error("Couldn't play muzzle flash, WeaponModel script is null.");
            yield break;
        }

        // Searches the weapon object and all of its descendants for the controller.
        MuzzleFlashController muzzleFlashController = weaponScript.gameObject.GetComponentInChildren<MuzzleFlashController>();
        if (muzzleFlashController == null)
        {
            Logger.Error(weaponScript.name + "can't play muzzle flash, MuzzleFlashController is null");
            yield break;
        }

        muzzleFlashController.HandleWeaponFire();
    }
	
	/// <summary>
	/// Finds the child named champion type plus ARMOR_NAME and calls TrySetActive(false) on every
	/// piece in it. It then activates the piece at _armorIndex and each direct child of that piece.
	/// If the group is missing, the player is left unchanged.
	/// </summary>
	private void EquipArmorSet(GameObject player)
	{
        // Figure out the group name and make sure it is valid
        _armorGroup = player.transform.FindChild(_character[_characterIndex] + ARMOR_NAME);
        if (_armorGroup != null)
        {
            // Turn off the existing armor
            for (int i = 0; i < _armorGroup.childCount; i++)
            {
                _armorGroup.GetChild(i).gameObject.TrySetActive(false);
            }

            // Turn on the new armor
            _armorGroup.GetChild(_armorIndex).gameObject.TrySetActive(true);
            if(_armorGroup.GetChild(_armorIndex).gameObject == null)
				return;
				
            // Only direct children of the chosen piece are switched on; deeper descendants keep
            // their current state.
            foreach (Transform t in _armorGroup.GetChild(_armorIndex)) 
            {
                t.gameObject.TrySetActive(true);
            }
        }
	}
	#endregion Helpers 
}
