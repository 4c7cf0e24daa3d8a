/*
 * Cancels enemy projectiles that enter this object's trigger, and takes its lifetime from an
 * ability profile when it is spawned over the network. Awake caches the PhotonView and
 * DestroyAfterSeconds that the other two paths use: OnTriggerEnter compares the view owner's team
 * with the projectile owner's team, and OnPhotonInstantiate rewrites the destroy timer.
 */
using System.Globalization;
using UnityEngine;


public class BlockEnemyProjectiles : MonoBehaviour
{
    private PhotonView _photonView;
    private DestroyAfterSeconds _destroyScript;


    void Awake()
    {
        _photonView = GetComponent<PhotonView>();
        _destroyScript = GetComponent<DestroyAfterSeconds>();
    }

    void OnTriggerEnter(Collider obj)
    {
        if (obj.GetComponent<Projectile>() != null && CollidedObjectIsEnemy(obj))
        {
            Projectile projectile = obj.GetComponent<Projectile>();
            projectile.DisableLocally();
        }
    }

    private bool CollidedObjectIsEnemy(Collider obj)
    {
        PhotonPlayer otherPlayer = obj.GetComponent<PhotonView>().owner;
        // A projectile whose view has no owner counts as not an enemy, so it passes through
        // untouched.
        if (otherPlayer != null)
        {
            return _photonView.owner.TeamId() != otherPlayer.TeamId();
        }
        return false;
    }

    void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        if (_photonView != null && _photonView.instantiationData.Length > 0) {
          AbilityProfile ability;
          if ((ability = ProfileManager.Instance.GetAbilityProfile((string)_photonView.instantiationData[0])) != null) {
            if (ability.PropertyValues.ContainsKey(Enums.GameItemAttributeTypes.AbilityDuration)) {
              // The duration text is parsed with the invariant culture, so "2.5" reads as 2.5 on
              // any locale. The timer is then stopped and started again so the countdown runs with
              // the new TimeToLive.
              _destroyScript.TimeToLive = float.Parse(ability.PropertyValues[Enums.GameItemAttributeTypes.AbilityDuration], CultureInfo.InvariantCulture);
              _destroyScript.StopTimedDestroy();
              _destroyScript.Start();
            }
          }
        }
    }
}
