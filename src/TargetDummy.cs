/*
 * Keeps a practice target alive no matter how it is hit. Each hit is healed back at twice its
 * amount and plays a damage sound and a hurt animation. Update switches back to the idle animation
 * once the hurt clip's length has passed.
 */
using UnityEngine;

/// <summary>
/// Target dummy object that can be damaged, but never dies
/// </summary>
public class TargetDummy : MonoBehaviour
{
    private const int LIFE = 1000;

    [SerializeField]
    private Health _health;
    [SerializeField]
    private AudioComponent _audio;
    [SerializeField]
    private AnimationComponent _animation;
    private float _hitStun;

    private void Awake()
    {
        // A reference set in the inspector takes priority, and GetComponent fills only the ones
        // left empty.
        _health = _health != null ? _health : GetComponent<Health>();
        _audio = _audio != null ? _audio : GetComponent<AudioComponent>();
        _animation = _animation != null ? _animation : GetComponent<AnimationComponent>();
    }

    private void Start()
    {
        _health.Init(LIFE, LIFE, 0.0f);
        _health.OnDamage += HandleOnDamage;
    }

    private void HandleOnDamage(Health health, float damage, bool crit)
    {
        // A 50-point hit is answered with a 100-point heal.
        _health.Heal(damage * 2);
        _audio.PlaySound(Enums.AudioEventType.Damage);
        AnimationClip hurtClip = _animation.PlayAnimation(Enums.AnimationType.DeathAux);
        if(hurtClip != null)
        {
            // Holds the time at which the hurt clip ends; until then Update leaves that clip
            // playing.
            _hitStun = hurtClip.length + Time.time;
        }
    }

    private void Update()
    {
        if(Time.time > _hitStun)
        {
            _animation.PlayAnimation(Enums.AnimationType.Idle);
        }
    }
}
