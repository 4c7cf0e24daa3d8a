/*
 * Fires projectiles from two fixed spawn points, using a weapon profile named in the inspector,
 * and plays sounds. Awake resolves the profile once. AnimationFireMethodA and AnimationFireMethodB
 * each pass their own transform to FireProjectile, which fires through the player's current
 * weapon.
 */
using UnityEngine;


public class FireAnimationProjectiles : AbilityPrefabComponent
{
    [SerializeField] AudioComponent _audioComponent;
    [SerializeField] string _weaponProfileLabel;

    [SerializeField] Transform _fireTransformA;
    [SerializeField] Transform _fireTransformB;

    WeaponProfile _weaponProfile;


    void Awake()
    {
        _weaponProfile = ProfileManager.Instance.GetWeaponProfile(_weaponProfileLabel);
    }

    void Start()
    {
        PlaySound(Enums.AudioEventType.Activate);
    }

    void FireProjectile(Transform spawnTransform)
    {
        // Only the owning client fires, and nothing is fired if the label matched no profile. The
        // attack sound plays in every case.
        if (_playerComponent.IsMine && _weaponProfile != null)
        {
            _playerComponent.EquipmentControllerComponent.CurrentWeapon.FireProjectile(spawnTransform, _weaponProfile);
        }
        PlaySound(Enums.AudioEventType.Attack);
    }

    void PlaySound(Enums.AudioEventType audioEvent)
    {
        if (_audioComponent != null)
        {
            _audioComponent.PlaySound(audioEvent, -1);
        }
    }

    public void AnimationFireMethodA()
    {
        FireProjectile(_fireTransformA);
    }

    public void AnimationFireMethodB()
    {
        FireProjectile(_fireTransformB);
    }
}
