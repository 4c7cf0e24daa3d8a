/*
 * Base for one effect of an equipped ability. The slot controller adds subclasses as components,
 * sets Profile, Controller and Index, and later calls Use. CallRPCEvent passes a key through the
 * controller, which runs OnRPCEvent locally and sends it to other clients for the component with
 * the same Index.
 */
using UnityEngine;

public abstract class AbilityBase : MonoBehaviour
{
    // Ability Components
    protected EquipmentController _equipmentController;
    protected Player _player;

    public AbilityProfile Profile
    {
        get;
        set;
    }

    public AbilitySlotController Controller
    {
        get;
        set;
    }

    /// <summary>
    /// The index is how we verify which ability is being propagated in an RPC event
    /// </summary>
    public int Index
    {
        get;
        set;
    }

    public float AbilityDuration
    {
        get
        {
            return Controller.AbilityDuration;
        }
    }

    public abstract void Use();
    public virtual void OnRPCEvent( string key ) { }

    protected void CallRPCEvent( string key )
    {
        Controller.ComponentEvent( Index, key );
    }

    /// <summary>
    /// When AddComponent adds this to an active object, Awake runs before the controller assigns
    /// Profile, Controller and Index, so Awake must not use them. Overrides must call base so the
    /// death subscription made here is removed in OnDestroy.
    /// </summary>
    protected virtual void Awake()
    {
        _player = transform.root.GetComponent<Player>();

        if( _player != null)
        {
            _equipmentController = _player.EquipmentControllerComponent;
            _player.OnDeathEvent += OnDeathHandler;
        }
    }

    protected virtual void OnDestroy()
    {
        if(_player != null)
        {
            _player.OnDeathEvent -= OnDeathHandler;
        }
    }

    /// <summary>
    /// StopAllCoroutines affects only this component's coroutines, so timed effects such as a
    /// delayed auto-fire stop when the player dies.
    /// </summary>
    protected virtual void OnDeathHandler( DamageInfo info )
    {
        StopAllCoroutines();
    }
}
