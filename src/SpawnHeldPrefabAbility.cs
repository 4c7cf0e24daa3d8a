/*
 * Spawns a prefab and parents it to the mount its MountPointComponent names. For
 * WeaponDisabledDuration the current weapon is disabled and faded out, then the held object is
 * destroyed. After the wait the weapon fades back in if the player is visible. The prefab is
 * loaded whenever HeldPrefabName changes, and Start retries the load if it is still missing.
 */
using UnityEngine;
using System.Collections;
/// <summary>
/// Takes a prefab and mounts it to the player's hand. Disables weapon while it is held.
/// </summary>
public class SpawnHeldPrefabAbility : AbilityBase
{
    public float WeaponDisabledDuration { get; set; }

    private string _heldPrefabName;
    public string HeldPrefabName
    {
        set 
        {
            // Reloads only on a changed name; assigning the same name keeps the already loaded
            // prefab.
            if (this._heldPrefabName != value)
            {
                this._heldPrefabName = value;
                this._heldPrefab = ObmeLorResources.Instance.Load("Abilities/" + this._heldPrefabName) as GameObject;
            }
        }
    }
    private GameObject _heldPrefab;

    private const string LOAD_ERROR_MESSAGE = "Held Prefab was null! Tried to load ";

    private void Start()
    {
        // Covers the case where no name change triggered a load before Start.
        if (this._heldPrefab == null)
        {
            this._heldPrefab = ObmeLorResources.Instance.Load("Abilities/" + this._heldPrefabName) as GameObject;
        }
    }
    
    public override void Use()
    {
        if (this._heldPrefab != null)
        {
            GameObject heldObject = GameObject.Instantiate(_heldPrefab) as GameObject;

            // Parenting happens before the local reset so the object sits exactly at the mount
            // point. Without a mount component, or for LeftHand, it stays unparented and these
            // zeros place it at the world origin.
            MountObject(heldObject);
            
            heldObject.transform.localPosition = Vector3.zero;
            heldObject.transform.localRotation = Quaternion.identity;

            StartCoroutine(DisableWeaponRoutine());

            // Uses the same duration as the weapon-disable wait so the held object and the
            // disabled weapon end together.
            GameObjectManager.Instance.DestroyGameObject(heldObject, WeaponDisabledDuration);
        }
        else
        {
            Logger.Error(LOAD_ERROR_MESSAGE + "Abilities/" + this._heldPrefabName);
        }
    }

    private void MountObject(GameObject heldObject)
    {
        MountPointComponent mpComp = heldObject.GetComponent<MountPointComponent>();
        if (mpComp == null)
        {
            Logger.Warning("SpawnHeldPrefabAbility, mount point component is null!");
            return;
        }

        CharacterModel model = this._player.CharacterModelComponent;

        switch (mpComp.MountPoint)
        {
            case Enums.MountType.Player:
                heldObject.transform.parent = this.transform;
                break;

            case Enums.MountType.AngleTransform:
                heldObject.transform.parent = model.AngleTransform;
                break;

            case Enums.MountType.RightHand:
                heldObject.transform.parent = model.HandTransform;
                break;

            case Enums.MountType.LeftHand:
                Logger.Warning("SpawnHeldPrefabAbility, TODO: left hand mounting");
                break;
        }
    }

    protected override void OnDeathHandler(DamageInfo info)
    {
        // Clears the disabled flag on death so the weapon is not left disabled regardless of where
        // DisableWeaponRoutine's wait stands.
        base.OnDeathHandler(info);
        if (this._equipmentController != null)
        {
            this._equipmentController.WeaponDisabled = false;
        }
    }

    private IEnumerator DisableWeaponRoutine()
    {
        if (this._equipmentController != null)
        {
            this._equipmentController.WeaponDisabled = true;
            this._equipmentController.CurrentWeapon.FadeOutWeapon(false);
        }

        yield return new WaitForSeconds(this.WeaponDisabledDuration);    

        if (this._equipmentController != null)
        {
            // The fade-in is skipped for an invisible player, but the disabled flag is cleared
            // either way.
            if (this._player.IsVisible)
            {
                this._equipmentController.CurrentWeapon.FadeInWeapon(false, true);
            }
            this._equipmentController.WeaponDisabled = false;
        }
    }
}
