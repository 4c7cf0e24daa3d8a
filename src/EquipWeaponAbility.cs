/*
 * Swaps in a temporary weapon for AbilityDuration and then restores the original. The coroutine
 * saves the current weapon state and profile, picks up the profile named WeaponProfileName, waits,
 * and re-equips the original. The death handler performs the same restore early.
 * _originalWeaponProfile is non-null only while a swap is pending, so it tells both paths whether
 * a restore is still due.
 */
using System.Collections;
using UnityEngine;


public class EquipWeaponAbility : AbilityBase
{
  public string WeaponProfileName { get; set; }

  WeaponProfile _weaponProfile;
    WeaponProfile _originalWeaponProfile;

  public override void Use()
  {
    if (_equipmentController != null)
    {
      StartCoroutine(EquipWeaponForSeconds());
    }
  }

  IEnumerator EquipWeaponForSeconds()
  {
        LoadWeaponProfile();

        if (_equipmentController.CurrentWeapon != null) {
            _originalWeaponProfile = _equipmentController.CurrentWeapon.Profile;
        } else {
            Logger.Error("Current weapon is null");   
        }

        // Saved before the swap so that LoadCurrentWeaponState can bring the original weapon back
        // to this state afterwards.
        _equipmentController.SaveCurrentWeaponState();
        _equipmentController.PickUpLocal(_weaponProfile);

        yield return new WaitForSeconds(AbilityDuration);

        if (_originalWeaponProfile != null) 
        {
            _equipmentController.UnEquipCurrentWeapon();
            _equipmentController.PickUpLocal(_originalWeaponProfile);
      _equipmentController.LoadCurrentWeaponState();
            // Cleared so that a restore on death, followed by the end of the coroutine, does not
            // restore a second time.
            _originalWeaponProfile = null;
        } else {
            Logger.Error("No profile to equip back to after special ability ended!");   
        }
    }

    protected override void OnDeathHandler(DamageInfo info)
    {
        base.OnDeathHandler(info);

        if (_originalWeaponProfile != null) {
            _equipmentController.UnEquipCurrentWeapon();
            _equipmentController.PickUpLocal(_originalWeaponProfile);
      _equipmentController.LoadCurrentWeaponState();
            _originalWeaponProfile = null;
        }
    }

    void LoadWeaponProfile()
    {
        _weaponProfile = ProfileManager.Instance.GetWeaponProfile(WeaponProfileName);
        if (_weaponProfile == null)
        {
            Debug.LogWarning("Could not load weapon profile at EquipWeaponAbility, label: " + WeaponProfileName);
        }
    }
}
