using UnityEngine;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// Raycast-based projectile class
/// </summary>
public class RaycastProjectile : Projectile
{
    private const string ENABLE_LOCALLY_MESSAGE = "EnableLocally";				// Name for locally enabling meshes and colliders
    private const string DISABLE_LOCALLY_MESSAGE = "DisableLocally";				// Name for locally disabling meshes and colliders
    /// <summary>
    /// Sweep radius in world units.
    /// </summary>
    private const float RADIUS = 0.15f;

    /// <summary>
    /// Position of the cast object's start during activation
    /// </summary>
    private Vector3 _startPosition;

    /// <summary>
    /// On local activation, set the start of the cast object location
    /// to its initialization location.
    /// </summary>
    public override void EnableLocally()
    {
        base.EnableLocally();
        _startPosition = transform.position;


        // Only the owning client sweeps and deals damage; other clients just enable visuals.
        if (IsMine)
        {
            StartCoroutine(DelayedCalculateDamage());
        }

        // Skipped when the parent is this object, which would otherwise get the message twice.
        if( _lingeringEffectsParent != null && _lingeringEffectsParent.gameObject != this.gameObject) {
            _lingeringEffectsParent.SendMessage(ENABLE_LOCALLY_MESSAGE, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Locally deactivates the projectile.
    /// </summary>
    public override void DisableLocally()
    {
        if( _lingeringEffectsParent != null && _lingeringEffectsParent.gameObject != this.gameObject) {
            _lingeringEffectsParent.SendMessage(DISABLE_LOCALLY_MESSAGE, SendMessageOptions.DontRequireReceiver);
        }
        base.DisableLocally();
    }

    /// <summary>
    /// Waits one frame, then sweeps a sphere along the projectile's path and
    /// damages what it hits, nearest first, until something is not pierced.
    /// </summary>
    /// <returns></returns>
    IEnumerator DelayedCalculateDamage()
    {
        // Waits one frame after EnableLocally so the sweep runs from the position captured there
        // along the forward direction of the next frame.
        yield return null;
        List<RaycastHit> raycastAll = new List<RaycastHit>(
            Physics.SphereCastAll(new Ray(_startPosition, transform.forward), RADIUS, Mathf.Infinity, (int)_damageMask));

        // find the object that was hit first
        raycastAll.Sort( (x,y) => (Vector3.Distance(x.point, _startPosition) < Vector3.Distance(y.point, _startPosition)) ? -1 : 1 );

        // Stays false when there is no _piercable, so the loop stops after the first hit.
        bool didPierce = false;

        foreach (RaycastHit hitInfo in raycastAll)
        {
            if (_piercable != null)
                didPierce = _piercable.CanPierce(hitInfo.collider.gameObject.layer);

            if (DealDamage(hitInfo.collider))
            {
                CreateHitEffect(hitInfo.point, Quaternion.identity);

                foreach (ProjectileTrigger trigger in _triggerTriggers)
                {
                    trigger.Trigger(hitInfo.collider.gameObject, didPierce);
                }
            }

            // Checked whether or not damage was dealt, so a hit that takes no damage still stops
            // the sweep unless its layer can be pierced.
            if (!didPierce)
                break;
        }
    }

    protected override void MakeReceiverTakeDamage(DamageReceiver damageReceiver, DamageInfo info)
    {
        if (damageReceiver != null)
        {
            damageReceiver.TellReceiverToTakeDamage(info);
        }
        else
        {
            Logger.Error("cannot damage a null receiver");
        }
    }
}
