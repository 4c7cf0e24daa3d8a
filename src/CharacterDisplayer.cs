/*
 * Builds and shows a menu character under the anchor inherited from ObjectDisplayer.
 * CreateChampion instantiates a champion model and makes it the display object, and ApplySkin,
 * CreateWeapon, ShowArmor and the animation calls then act on that model through
 * _characterModelComponent, so most of them do nothing until a champion exists; DisplayLoadout
 * keeps that order. A weapon, boost or purchase item is a second object attached to the model's
 * hand and held in _currentChampionDisplayObject, and _currentBaseProfile remembers which profile
 * produced it so that a repeated request is skipped. _currentAnimationType records the last
 * animation started, so Show can replay it.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class CharacterDisplayer : ObjectDisplayer
{
	/// <summary>
	/// Field-of-view constants in degrees, the unit Camera.fieldOfView uses.
	/// </summary>
	public const int DEFAULT_FOV = 60;
	public const int TIGHT_FOV = 45;
	
    /// <summary>
    /// Local position given to each champion model under the anchor when SetupChampionModel places
    /// it.
    /// </summary>
    [SerializeField]
    private Vector3 _characterOffset;

    /// <summary>
    /// CharacterModel of the current champion, null until the first successful CreateChampion; most
    /// methods that use it check for null first.
    /// </summary>
    private CharacterModel _characterModelComponent;
    private WeaponModel _currentWeaponModel;

    /// <summary>
    /// Profile behind the object in the hand. Setting up a new champion model or
    /// ClearCurrentChampionObject resets it to null, so the same weapon profile is built again for
    /// a new model instead of being skipped.
    /// </summary>
    private BaseProfile _currentBaseProfile;
    /// <summary>
    /// The object attached to the hand (weapon, boost or purchase icon), destroyed by
    /// ClearCurrentChampionObject.
    /// </summary>
    private GameObject _currentChampionDisplayObject;

    /// <summary>
    /// Last type passed to PlayAnimation while an animation component existed; Show replays it
    /// unless it is None.
    /// </summary>
    private Enums.AnimationType _currentAnimationType;

    #region private functions

    /// <summary>
    /// Attaches the object to the hand and resets its local transform, so it sits at the hand's
    /// origin at unit scale whatever its prefab transform was; callers must ensure a character
    /// model exists.
    /// </summary>
    private void PositionObject(GameObject gameObject)
    {
        gameObject.transform.parent = _characterModelComponent.HandTransform;
        gameObject.transform.localPosition = Vector3.zero;
        gameObject.transform.localRotation = Quaternion.identity;
        gameObject.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Loads and instantiates the resource at path as the hand object with the displayer's layer; a
    /// failed load or a missing model leaves nothing in the hand, and callers clear the previous
    /// object first.
    /// </summary>
    private void CreateObject(string path)
    {
        var itemRes = ObmeLorResources.Instance.Load(path);

        if (itemRes != null && _characterModelComponent != null)
        {
            var go = Instantiate(itemRes) as GameObject;

            if (go != null)
            {
                _currentChampionDisplayObject = go;
                this.SetupRenderers(go);
                this.PositionObject(go);
            }
        }
    }

    #endregion //private functions

    #region public functions

    public override void Show()
    {
        base.Show();

        if (_currentAnimationType != Enums.AnimationType.None)
        {
            // Restarts on the upper body whatever the last PlayAnimation call started.
            this.PlayAnimation(_currentAnimationType, -1, Enums.AnimationListType.UpperBody);

            if (_currentAnimationType == Enums.AnimationType.MenuSpecial)
            {
                // the lower body will do some funky stuff to the hips and then
                // ease in. so just turn off the lower body
                this.PlayAnimation(Enums.AnimationType.MenuSpecial, 0, Enums.AnimationListType.FullBody);
            }

            if (_currentAnimationType == Enums.AnimationType.Idle)
            {
                // Idle is restarted on both halves so the legs come back into the pose along with
                // the torso.
                this.PlayAnimation(Enums.AnimationType.Idle, -1, Enums.AnimationListType.UpperBody);
                this.PlayAnimation(Enums.AnimationType.Idle, -1, Enums.AnimationListType.LowerBody);
            }
        }
    }	
	
	/// <summary>
	/// Instantiates the model of every champion profile, makes each visible for
	/// Shader.WarmupAllShaders, then hides them and schedules their destruction. Nothing catches
	/// errors here, so a missing prefab or Player component throws partway through the loop.
	/// </summary>
	public void PreLoadAllChampionsToGpu()
	{
		List<CharacterModel> models = new List<CharacterModel>();
		
		foreach (var championProfile in ProfileManager.Instance.Champions.Values)
		{
			GameObject playerGO = ObmeLorResources.Instance.Load("Characters/" + championProfile.PrefabName) as GameObject;
			GameObject characterModelGO = Instantiate(playerGO.GetComponent<Player>().ModelPrefab) as GameObject;
			CharacterModel model = characterModelGO.GetComponent<CharacterModel>();
			model.MakeVisible(true);
			models.Add(model);
		}
		
		Shader.WarmupAllShaders();
		
		foreach (var model in models)
		{
			model.MakeVisible(false);
		}

		// Destruction is deferred through the coroutine, so the hidden models stay alive until the
		// next frame.
		StartCoroutine(DestroyModelsNextFrame(models));
	}

	private IEnumerator DestroyModelsNextFrame(List<CharacterModel> models)
	{
		// Yielding null resumes the coroutine on the next frame.
		yield return null;

		foreach (var model in models)
		{
			Destroy(model.gameObject);
		}
	}

	public void DisplayLoadout(Loadout loadout)
	{
		// The champion comes first because the skin, weapon and armor calls act on its model and
		// do nothing without one.
		CreateChampion(loadout.Character);
		ApplySkin(loadout.Skin);
		CreateWeapon(loadout.PrimaryWeapon);

		foreach (var armorPiece in loadout.Armor.AllArmor)
		{
			ShowArmor(armorPiece);
		}
	}

	#region changing visuals
	
	/// <summary>
	/// A null profile or a failed load yields a null object, and then the current model is left
	/// in place.
	/// </summary>
	public void CreateChampion(ChampionProfile championProfile)
	{
		GameObject modelGameObject = null;
	
		if (championProfile != null)
		{
			modelGameObject = ChampionModelFromResources(championProfile);
		}		
		
        if (modelGameObject != null)
        {
            SetupChampionModel(modelGameObject);
        }
	}

	/// <summary>
	/// Loads the "Characters/" player prefab for the profile, takes its Player.ModelPrefab and
	/// instantiates that. Any exception on the way, such as a load that yields no GameObject, is
	/// logged and turned into a null return, which CreateChampion treats as leaving the current
	/// model alone.
	/// </summary>
	private GameObject ChampionModelFromResources(ChampionProfile championProfile)
	{
        try
        {
            
            GameObject playerGO = ObmeLorResources.Instance.Load("Characters/" + championProfile.PrefabName) as GameObject;
            Player playerScript = playerGO.GetComponent<Player>();
            GameObject prefab = playerScript.ModelPrefab;

            return Instantiate(prefab) as GameObject;
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Could not load character model.");
            Debug.LogException(ex);
            return null;
        }
	}

    /// <summary>
    /// Clearing _currentBaseProfile first lets the next CreateWeapon call rebuild the weapon for
    /// this model. SetupDisplayGameObject destroys the previous display object (the old model) and
    /// places the new one at _characterOffset; the object must carry a CharacterModel, or the scale
    /// call throws. The model is then scaled, set to idle and made visible.
    /// </summary>
    private void SetupChampionModel(GameObject modelGameObject)
    {
        _currentBaseProfile = null;
        this.SetupDisplayGameObject(modelGameObject, _characterOffset);
        _characterModelComponent = modelGameObject.GetComponent<CharacterModel>();
        _characterModelComponent.SetScaleToCharacterDisplayScale();
        PlayAnimation(Enums.AnimationType.Idle, -1, Enums.AnimationListType.UpperBody);

        this.MakeVisible();
    }

    /// <summary>
    /// Same setup as the profile overload but from a prefab the caller already holds; a null prefab
    /// changes nothing.
    /// </summary>
    public void CreateChampion(GameObject characterModelPrefab)
    {
        if (characterModelPrefab != null)
        {
            GameObject modelGameObject = Instantiate(characterModelPrefab) as GameObject;
            SetupChampionModel(modelGameObject);
        }
    }

    private void MakeVisible()
    {
        _characterModelComponent.MakeVisible(true);
    }
	
	/// <summary>
	/// Loads the skin material from "Characters/Skins/&lt;owner&gt;/&lt;name&gt;". The tint starts
	/// as the owner's neutral color and is replaced by the material's own _TeamColor when it has
	/// one. A null profile, a failed load or no model leaves the skin unchanged.
	/// </summary>
	public void ApplySkin(SkinProfile skinProfile)
	{
        if (skinProfile != null)
		{
			var skin = ObmeLorResources.Instance.Load("Characters/Skins/" + skinProfile.ChampionOwner + "/" + skinProfile.SkinPrefabName) as Material;

			if (_characterModelComponent != null && skin != null)
			{
				var color = ColorUtils.GetCharacterNeutralColor(skinProfile.ChampionOwner);
				if (skin.HasProperty("_TeamColor"))
				{
					color = skin.GetColor("_TeamColor");
				}

				_characterModelComponent.SetSkin(skin, color);
			}
		}
	}

    /// <summary>
    /// Forwards to the model's animation component and returns its clip, or null when there is no
    /// model or component; only in the first case is _currentAnimationType updated, so Show replays
    /// the last request the component received.
    /// </summary>
    public AnimationClip PlayAnimation(Enums.AnimationType animationType, int index = -1, Enums.AnimationListType listType = Enums.AnimationListType.UpperBody)
    {
        AnimationClip animation = null;

        if (_characterModelComponent != null && _characterModelComponent.CharacterAnimationComponent != null)
        {
            animation = _characterModelComponent.CharacterAnimationComponent.PlayAnimation(
                animationType,
                listType,
                index,
                false);

            _currentAnimationType = animationType;
        }

        return animation;
    }

    public void StopAnimations()
    {
        if (_characterModelComponent != null && _characterModelComponent.CharacterAnimationComponent != null)
        {
            _characterModelComponent.CharacterAnimationComponent.Stop();
        }
    }

    public AudioClip PlaySound(Enums.AudioEventType audioEvent)
    {
        return _characterModelComponent != null ? _characterModelComponent.PlaySound(audioEvent) : null;
    }
	
    public void SetCharacterTeamColor(Color color)
    {
        if (_characterModelComponent != null)
        {
            _characterModelComponent.SetTeamColor(color);
        }
    }

    /// <summary>
    /// Removes only the hand object; the champion model under the anchor stays.
    /// </summary>
    public void ClearCurrentChampionObject()
    {
        _currentBaseProfile = null;

        if(_currentChampionDisplayObject != null)
        {
            GameObject.Destroy(_currentChampionDisplayObject);
        }
    }

    /// <summary>
    /// Returns early when the same profile reference is already recorded, including two null calls
    /// in a row. Otherwise the hand object is cleared and the profile is recorded before the model
    /// check, so a call made while no model exists still counts as current until SetupChampionModel
    /// resets it.
    /// </summary>
    public void CreateWeapon(WeaponProfile profile, bool disableParticles = false)
    {
        if (_currentBaseProfile == profile)
        {
            return;
        }

        this.ClearCurrentChampionObject();
        _currentBaseProfile = profile;

        // Without a character model no weapon is created.
        if (profile != null && _characterModelComponent != null)
        {
            // A weapon with a WeaponModel swaps the animation set to its AnimationsLabel, and idle
            // is restarted on both halves so the pose matches the new weapon.
            GameObject go = GameObjectManager.Instance.CreateWeapon(profile);

            if (go != null)
            {
                _currentChampionDisplayObject = go;
                this.SetupWeaponRenderers(go);
                this.PositionObject(go);
                if (disableParticles)
                {
                    this.DisableParticles(go);
                }

                _currentWeaponModel = go.GetComponent<WeaponModel>();
                if (_currentWeaponModel != null && _characterModelComponent.CharacterAnimationComponent != null)
                {
                    _characterModelComponent.CharacterAnimationComponent.PopulateAnimations(_currentWeaponModel.AnimationsLabel);
                    this.PlayAnimation(Enums.AnimationType.Idle, -1, Enums.AnimationListType.UpperBody);
                    this.PlayAnimation(Enums.AnimationType.Idle, -1, Enums.AnimationListType.LowerBody);
                }
            }
        }
    }

    /// <summary>
    /// Same as SetupRenderers but always puts the weapon on the "MenuWeapon" layer, including
    /// inactive children, with light probes off.
    /// </summary>
    public void SetupWeaponRenderers(GameObject displayGameObject)
    {
        foreach (var r in displayGameObject.GetComponentsInChildren<Renderer>(true))
        {
            r.gameObject.layer = LayerMask.NameToLayer("MenuWeapon");
            r.useLightProbes = false;
        }

        displayGameObject.layer = LayerMask.NameToLayer("MenuWeapon");
    }

    /// <summary>
    /// Shows the boost icon from the profile's icon path in the hand and starts the MenuSpecial
    /// animation, which Show later also runs on the full body; repeated or null profiles follow the
    /// same rules as CreateWeapon.
    /// </summary>
    public void CreateBoost(BoostProfile profile)
    {
        if (_currentBaseProfile == profile)
        {
            return;
        }

        this.ClearCurrentChampionObject();
        _currentBaseProfile = profile;

        if (profile != null)
        {
            this.CreateObject(profile.GetIconPath());
            this.PlayAnimation(Enums.AnimationType.MenuSpecial, -1, Enums.AnimationListType.UpperBody);
        }
    }

    /// <summary>
    /// Same flow as CreateBoost, loading the icon from "GUI/MenuObjects/IAP/" plus the profile's
    /// IconName.
    /// </summary>
    public void CreateIap(InAppPurchaseProfile profile)
    {
        if (_currentBaseProfile == profile)
        {
            return;
        }

        this.ClearCurrentChampionObject();
        _currentBaseProfile = profile;

        if (profile != null)
        {
            this.CreateObject("GUI/MenuObjects/IAP/" + profile.IconName);
            this.PlayAnimation(Enums.AnimationType.MenuSpecial, -1, Enums.AnimationListType.UpperBody);
        }
    }

    public void ShowArmor(ArmorProfile armor)
    {
        if(_characterModelComponent != null)
        {
            _characterModelComponent.EnableArmor(armor);
        }
    }

    /// <summary>
    /// Clears the armor slot named by the profile; a null profile throws when a model exists.
    /// </summary>
    public void HideArmor(ArmorProfile profile)
    {
        if(_characterModelComponent != null)
        {
            _characterModelComponent.RemoveArmor(profile.Slot);
        }
    }

    public void HideArmor(Enums.ArmorSlots slot)
    {
        if(_characterModelComponent != null)
        {
            _characterModelComponent.RemoveArmor(slot);
        }
    }

    #endregion //changing visuals
    #endregion //public fuctions
}
