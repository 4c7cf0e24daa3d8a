/*
 * Drives a container prop: it shows the open or closed pose, plays the opening with a sound once,
 * and spawns a reward model at the anchor. SpawnItem picks a scale, a height offset and a model
 * source from the profile's entity type. It then parents the model to the anchor, centers it, and
 * starts the idle animation on character models.
 */
using System;
using ObmeLor.Common;
using UnityEngine;

public class ItemContainer : MonoBehaviour
{
    /// <summary>
    /// The character and "riggs" constants override these defaults for champion and skin items, and
    /// weapons use WEAPON_OFFSET; every other supported type keeps 0.7 scale and 0.4 height.
    /// </summary>
    private const float DEFAULT_SCALE = 0.7f;
    private const float CHARACTER_SCALE = 0.5f;
    private const float RIGGS_SCALE = 0.3f;
    private const float RIGGS_OFFSET = 0.7f;
    private const float DEFAULT_OFFSET = 0.4f;
    private const float WEAPON_OFFSET = 0.0f;

    [SerializeField] private Transform _itemAnchorTransform;
    [SerializeField] private Animation _animation;
    [SerializeField] private AnimationClip _openAnimationClip;
    [SerializeField] private AudioComponent _audioComponent;

    private Boolean _containerIsOpen;

    /// <summary>
    /// Shows the open or closed pose without playing it: start the clip, jump to its last or first frame, sample that
    /// pose, then stop, so no sound plays and no animation runs.
    /// </summary>
    public void SetOpen(Boolean isOpen)
    {
        _containerIsOpen = isOpen;
        _animation.Play(_openAnimationClip.name);
        _animation[_openAnimationClip.name].time = isOpen ? _openAnimationClip.length : 0.0f;
        _animation.Sample();
        _animation.Stop();
        return;
    }

    public Boolean IsOpen
    {
        get
        {
            return _containerIsOpen;
        }
    }

    /// <summary>
    /// Guarded by the open flag, so the clip and the Activate sound play only on the first call
    /// after the container was closed.
    /// </summary>
    public void Open()
    {
        if (_containerIsOpen == false)
        {
            _containerIsOpen = true;
            _animation.Play(_openAnimationClip.name);
            _audioComponent.PlaySound(Enums.AudioEventType.Activate, -1);
        }
        return;
    }

    public void SpawnItem(BaseProfile profile)
    {
        GameObject customObject = null;
        GameObject characterObj = null;

        // Example: a riggs champion ends with scale 0.3 and offset 0.7, while a boost keeps 0.7
        // and 0.4.
        var scale = DEFAULT_SCALE;
        var yOffset = new Vector3(0.0f, DEFAULT_OFFSET, 0.0f);

        switch (profile.Type)
        {
            case Enums.EntityType.Champion:
                {
                    scale = CHARACTER_SCALE;
                    ChampionProfile championProfile = profile as ChampionProfile;
                    if (championProfile.ChampionOwner == Enums.ChampionType.riggs)
                    {
                        yOffset = new Vector3(0.0f, RIGGS_OFFSET, 0.0f);
                        scale = RIGGS_SCALE;
                    }
                    characterObj = ObjectDisplayer.SpawnCharacterGameObject(championProfile);
                    break;
                }
            case Enums.EntityType.CharacterSkin:
                {
                    scale = CHARACTER_SCALE;
                    SkinProfile skinProfile = profile as SkinProfile;
                    if (skinProfile.ChampionOwner == Enums.ChampionType.riggs)
                    {
                        yOffset = new Vector3(0.0f, RIGGS_OFFSET, 0.0f);
                        scale = RIGGS_SCALE;
                    }
                    characterObj = ObjectDisplayer.SpawnSkinGameObject(skinProfile);
                    break;
                }
            case Enums.EntityType.Weapon:
                {
                    // Weapon prefabs come from "Weapons/" plus the weapon prefab name, while the
                    // other non-character types load by the profile's icon name from GUI menu
                    // folders.
                    customObject = ObmeLorResources.Instance.Load("Weapons/" + (profile as WeaponProfile).WeaponPrefabName) as GameObject;
                    yOffset = new Vector3(0.0f, WEAPON_OFFSET, 0.0f);
                    break;
                }
            case Enums.EntityType.Boost:
                {
                    customObject = ObmeLorResources.Instance.Load("GUI/MenuObjects/Boosts/" + profile.IconName) as GameObject;
                    break;
                }
            case Enums.EntityType.SoftCurrency:
                {
                    customObject = ObmeLorResources.Instance.Load("GUI/MenuObjects/" + profile.IconName) as GameObject;
                    break;
                }
            case Enums.EntityType.Augment:
                {
                    customObject = ObmeLorResources.Instance.Load("GUI/MenuObjects/Augments/" + profile.IconName) as GameObject;
                    break;
                }
            default:
                {
                    // On an unsupported type both objects stay null, so nothing is spawned after
                    // the error is logged.
                    Logger.Error("Item Container type is not supported: " + profile.Type);
                    break;
                }
        }

        if (customObject != null)
        {
            // Only prefabs loaded from resources are instantiated here; character objects already
            // come spawned from ObjectDisplayer.
            characterObj = Instantiate(customObject, _itemAnchorTransform.position, Quaternion.identity) as GameObject;
        }

        if (characterObj != null)
        {
            // Resetting the anchor's rotation first means the item faces the same way each time it
            // is spawned.
            _itemAnchorTransform.localRotation = Quaternion.identity;

            characterObj.transform.parent = _itemAnchorTransform;
            characterObj.transform.localPosition = Vector3.zero;
            characterObj.transform.localRotation = Quaternion.identity;
            // This multiplies the model's own scale, so a prefab at scale 1 becomes 0.7 under the
            // default.
            characterObj.transform.localScale *= scale;

            ObjectDisplayer.CenterGameObject(characterObj);
            // The offset is added after centering, so it lifts the model relative to its centered
            // position rather than the anchor.
            characterObj.transform.localPosition += yOffset;

            if (profile.Type == Enums.EntityType.CharacterSkin || profile.Type == Enums.EntityType.Champion)
            {
                AnimationComponent animComponent = characterObj.GetComponentInChildren<AnimationComponent>();
                if (animComponent != null)
                {
                    animComponent.PlayAnimation(Enums.AnimationType.Idle, -1, false);
                }
            }
        }
    }
}
