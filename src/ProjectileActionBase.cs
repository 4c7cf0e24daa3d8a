/*
 * Base of a singly linked chain of projectile actions. Each link points to _nextAction, and the
 * base methods pass hits, profiles, callbacks and satisfaction resets down the chain. Subclasses
 * override PerformAction to act on a hit and usually call the base to continue.
 */
using System;
using UnityEngine;

public abstract class ProjectileActionBase : MonoBehaviour
{
	[SerializeField]
	protected ProjectileActionBase _nextAction;

	protected Action<bool> _explode; // Bool param represents whether it pierced or not.
	protected DealDamageDelegate _damage;
	protected Action<GameObject> _statusEffect;
	protected Action _disableProjectile;

	/// <summary>
	/// Subclasses set this when their step has completed; ResetSatisfaction clears it on this link
	/// and on every later one.
	/// </summary>
	public bool Satisfied
	{
		get;
		set;
	}

	public virtual void ResetSatisfaction()
	{
		Satisfied = false;
		if (_nextAction != null)
		{
			_nextAction.ResetSatisfaction();
		}
	}

	/// <summary>
	/// Every link stores the same four callbacks, so this must run on the head of the chain before
	/// any hit; a chain that loops back on itself would recurse without end.
	/// </summary>
	public void RegisterCallbacks(Action<bool> explode, DealDamageDelegate damage, Action<GameObject> statusEffect, Action disableProjectile)
	{
		_explode = explode;
		_damage = damage;
		_statusEffect = statusEffect;
		_disableProjectile = disableProjectile;

		if (_nextAction != null)
		{
			_nextAction.RegisterCallbacks(explode, damage, statusEffect, disableProjectile);
		}
	}

	public virtual void ResetToStart()
	{

	}

	public virtual void PerformAction(GameObject objectHit, bool didPierce)
	{
		if (_nextAction != null)
		{
			_nextAction.PerformAction(objectHit, didPierce);
		}
	}

	public virtual void PerformAction(Collision collision, bool didPierce)
	{
		if (_nextAction != null)
		{
			_nextAction.PerformAction(collision, didPierce);
		}
	}

	public virtual void SetWeaponProfile(WeaponProfile profile)
	{
		if (_nextAction != null)
		{
			_nextAction.SetWeaponProfile(profile);
		}
	}

	public delegate bool DealDamageDelegate(Collider other);
}
