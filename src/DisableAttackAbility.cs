/*
 * Temporarily blocks melee, the ranged weapon and, optionally, lock-on for DisableForSeconds. Use
 * starts a separate coroutine for each enabled part. Both coroutines set flags on the equipment
 * controller, but only for the owning player. The weapon routine also hides the weapon and
 * restores lock-on from _lockOn, which WeaponSwitched keeps current. The death handler clears
 * everything at once.
 */
using System.Collections;
using UnityEngine;


public class DisableAttackAbility : AbilityBase
{
  public bool DisableMelee { get; set; }
  public bool DisableWeapon { get; set; }
  public bool DisableLockOn { get; set; }
  public float DisableForSeconds { get; set; }

    private bool _lockOn;

    protected override void Awake()
    {
        base.Awake();

        if (_equipmentController != null)
        {
            // Reads CurrentWeapon directly, so a weapon must exist when Awake runs.
            _lockOn = _equipmentController.CurrentWeapon.LockOnAllowed;
          _equipmentController.CurrentWeapon.OnWeaponEquip += WeaponSwitched;
        }
    }

    public override void Use()
    {
        if (DisableMelee)
        {
            StartCoroutine(DisableMeleeRoutine());
        }
        // DisableLockOn only takes effect through this weapon routine.
        if (DisableWeapon)
        {
            StartCoroutine(DisableWeaponRoutine());
        }
    }

    void WeaponSwitched()
    {
        _lockOn = _equipmentController.CurrentWeapon.LockOnAllowed;
    }

    protected override void OnDeathHandler(DamageInfo info)
    {
        base.OnDeathHandler(info);

        // Coroutines that are still running are not stopped, and they clear the same flags again
        // when their wait ends.
        SetWeaponDisabledState(false);
        SetMeleeDisabledState(false);
        if (DisableLockOn)
        {
            _equipmentController.CurrentWeapon.LockOnAllowed = _lockOn;
        }
    }

    void SetMeleeDisabledState(bool state)
    {
        if (_player.IsMine && _equipmentController != null)
        {
          _equipmentController.MeleeDisabled = state;
        }
    }

    void SetWeaponDisabledState(bool state)
    {
        if (_player.IsMine && _equipmentController != null)
        {
          _equipmentController.WeaponDisabled = state;
        }
    }

    IEnumerator DisableMeleeRoutine()
    {
      SetMeleeDisabledState(true);

      yield return new WaitForSeconds(DisableForSeconds);

      SetMeleeDisabledState(false);
    }

    IEnumerator DisableWeaponRoutine()
    {
      if (DisableLockOn)
      {
        _equipmentController.CurrentWeapon.LockOnAllowed = false;
      }

      if (_player.CharacterModelComponent != null)
      {
        _player.CharacterModelComponent.SetReloadActive(false);
      }

      SetWeaponDisabledState(true);
      _equipmentController.CurrentWeapon.FadeOutWeapon(false);

      yield return new WaitForSeconds(DisableForSeconds);

      SetWeaponDisabledState(false);
      _equipmentController.CurrentWeapon.ResetShotsFired();

      // The weapon is only faded back in while the player is visible.
      if (_player.IsVisible)
      {
        _equipmentController.CurrentWeapon.FadeInWeapon(useIntegrationEffect: false, forceEnable: true);
      }

      if (DisableLockOn)
      {
        _equipmentController.CurrentWeapon.LockOnAllowed = _lockOn;
      }
    }
}
