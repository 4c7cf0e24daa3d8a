/*
 * Hides the player for AbilityDuration, either for the whole time or only on frames where the
 * player stands still. Use picks one of two coroutines. Both hide and show the player through
 * SetRenderers, which toggles the player and every renderer under this object. Both also keep
 * _cloaked up to date so WeaponEquipped can re-hide a newly equipped weapon. Death and destruction
 * force the player visible again.
 */
using System.Collections;
using UnityEngine;


public class CloakingAbility : AbilityBase
{
    public bool CloakWhileMoving { get; set; }

    bool _cloaked;
    Vector3 _lastPosition;
    float _abilityInitialTime;
    GameObject _vanishEffectPrefab;
    public string VanishEffectPrefabName;


    void Start()
    {
        if (_equipmentController != null && _equipmentController.CurrentWeapon != null)
        {
            _equipmentController.CurrentWeapon.OnWeaponEquip += WeaponEquipped;
        }
        // Only CloakWhileStillRoutine uses this prefab; if it fails to load, useEffect is false
        // and no vanish effect is shown.
        if (VanishEffectPrefabName != null)
        {
            _vanishEffectPrefab = ObmeLorResources.Instance.Load(string.Concat("Abilities/", VanishEffectPrefabName)) as GameObject;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (_equipmentController != null && _equipmentController.CurrentWeapon != null)
        {
            _equipmentController.CurrentWeapon.OnWeaponEquip -= WeaponEquipped;
        }
        // Visibility is restored before the coroutines stop, so the player is not left hidden when
        // the ability is destroyed.
        SetRenderers(true);

        StopAllCoroutines();
    }

    public override void Use()
    {
        _abilityInitialTime = Time.time;

        if (CloakWhileMoving)
        {
            StartCoroutine(FullCloakRoutine());
        }
        else
        {
            StartCoroutine(CloakWhileStillRoutine());
        }
    }

    protected override void OnDeathHandler(DamageInfo info)
    {
        base.OnDeathHandler(info);

        _cloaked = false;
        SetRenderers(true);
    }

    void WeaponEquipped()
    {
        if (_cloaked)
        {
            SetRenderers(false);
        }
    }

    IEnumerator FullCloakRoutine()
    {
        _cloaked = true;
        SetRenderers(false);

        yield return new WaitForSeconds(AbilityDuration);

        _cloaked = false;
        SetRenderers(true);
    }

    IEnumerator CloakWhileStillRoutine()
    {
        bool useEffect = _vanishEffectPrefab != null;
        // Measured against the position left over from the previous use, or the zero vector on
        // first use, because _lastPosition is only refreshed below.
        bool previousStateWasMoving = !IsStandingStill();

        // This runs in the same frame as the first loop pass, so the first pass always counts as
        // standing still and cloaks at once.
        _lastPosition = _player.transform.position;

        // Loops once per frame until the duration has passed; for example, used at 10 s with a
        // duration of 5, it runs until 15 s.
        while (_abilityInitialTime + AbilityDuration > Time.time)
        {
            if (IsStandingStill())
            {
                // The effect only plays on the frame where the player goes from moving to still.
                if (previousStateWasMoving && useEffect)
                {
                    //  This will only happen locally so its safe to use local vis
                    CreateVanishEffect();
                }

                _cloaked = true;
                SetRenderers(false);

            }
            else
            {
                _cloaked = false;
                SetRenderers(true);
            }

            previousStateWasMoving = !IsStandingStill();
            _lastPosition = _player.transform.position;

            yield return null;
        }

        _cloaked = false;
        SetRenderers(true);
    }

    private void CreateVanishEffect()
    {
        Transform playerTransform = _player.transform;
        GameObject.Instantiate(_vanishEffectPrefab, playerTransform.position, playerTransform.rotation);
    }

    private bool IsStandingStill()
    {
        // Exact comparison: any movement since the last frame, however small, counts as moving.
        return Vector3.Distance(_player.transform.position, _lastPosition) == 0.0f;
    }

    private void SetRenderers(bool visible)
    {
        if (_player != null)
        {
            _player.MakeVisible(visible);
        }

        Renderer[] renderers = GetComponentsInChildren<Renderer>();

        for (int i = 0; i < renderers.Length; ++i)
        {
            Renderer renderer = renderers[i];
            renderer.enabled = visible;
        }
    }
}
