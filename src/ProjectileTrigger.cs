using System;
using UnityEngine;

/// <summary>
/// Projectiles may have a list of triggers attached to them that specify
/// secondary actions that are to be taken after successfully hitting an object.
/// Each action has the opportunity to depend on another action occuring as well,
/// which may allow you to chain multiple actions on the same hit.
/// </summary>

[Serializable]
public class ProjectileTrigger
{
	/// <summary>
	/// Chooses whether the action fires on a stopping hit, a pierce, or both.
	/// </summary>
	[SerializeField]
	private Enums.TriggerType _triggerType;

	[SerializeField]
    private ProjectileActionBase _action;

	[SerializeField]
    private ProjectileActionBase _dependency;

	public ProjectileTrigger () { }
	
	public ProjectileTrigger(Enums.TriggerType type, ProjectileActionBase action, ProjectileActionBase dependency)
	{
		_triggerType = type;
		_action = action;
		_dependency = dependency;
	}
	
    public void Initialize(	WeaponProfile profile,
							Action<bool> explosionCallback,
							ProjectileActionBase.DealDamageDelegate damageCallback,
                            Action<GameObject> statusEffectCallback,
							Action disableProjectileCallback)
    {
        // Assumes _action is set; unlike CanActivate, this does not check for null.
        _action.SetWeaponProfile(profile);
        _action.RegisterCallbacks(	explosionCallback,
									damageCallback,
									statusEffectCallback,
									disableProjectileCallback);
        // Both resets run on every Initialize, so reused projectiles start with unsatisfied
        // actions.
        _action.ResetSatisfaction();
        _action.ResetToStart();
    }

    public void Trigger(GameObject hitObject, bool didPierce)
    {
        if (CanActivate(didPierce))
        {
            _action.PerformAction(hitObject, didPierce);
        }
    }

    public void Trigger(Collision collision, bool didPierce)
    {
        if (CanActivate(didPierce))
        {
            _action.PerformAction(collision, didPierce);
        }
    }

    bool PierceStateAllowed(bool didPierce)
    {
        switch (_triggerType)
        {
            case Enums.TriggerType.Both:    return true;
            // Hit triggers fire only when the projectile stopped at this target.
            case Enums.TriggerType.Hit:     return !didPierce;
            case Enums.TriggerType.Pierce:  return didPierce;
            // Any trigger type outside these three never fires.
            default:                        return false;
        }

    }
    
    bool CanActivate(bool didPierce)
    {
        if (_action == null)
            return false;

        // Fires only once the dependency is satisfied (or there is none) and this action has not
        // yet been satisfied, so a satisfied action never runs again until Initialize resets it.
        if (_dependency == null || _dependency.Satisfied)
        {
            if (!_action.Satisfied && PierceStateAllowed(didPierce))
            {
                return true;
            }        
        }

        return false;
    }
}
