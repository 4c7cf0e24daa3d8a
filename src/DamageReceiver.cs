using UnityEngine;
using System;

/// <summary>
/// Attached to a gameObject (usually contains a health component) that determine a victim has been dealt damage
/// </summary>
public class DamageReceiver : MonoBehaviour
{
    public const string TAKE_DAMAGE_RPC = "TakeDamageRPC";

    /// <summary>
    /// Invoked whenever this gameObject is dealt damage
    /// </summary>
    public event Action<DamageInfo> OnDamage;

    public int OwnerId { get; set; }

    [SerializeField]
    private PhotonView _photonView;

    void Awake()
    {
        // Attempt to auto-fetch the photon view
        if (_photonView == null)
        {
            _photonView = GetComponent<PhotonView>();
        }

        // If we still could not fetch
        if (_photonView == null)
        {
            OwnerId = -1;
        }
        else
        {
            OwnerId = _photonView.ownerId;
        }
    }

    /// <summary>
    /// Invoked when the gameObject takes the specified damage
    /// </summary>
    public void TakeDamage(DamageInfo info)
    {
        // If we are the owner of the photon view (offline) 
        // and damage is greater than zero, notify the OnDamage event 
        if (_photonView == null || _photonView.isMine)
        {
            if (info.DamageAmount > 0 && OnDamage != null)
            {
                OnDamage(info);
            }
        }
    }

    public void TellReceiverToTakeDamage(DamageInfo info)
    {
        if (_photonView != null && !PhotonNetwork.offlineMode)
        {
            _photonView.RPC(TAKE_DAMAGE_RPC, PhotonTargets.All, info.VictimId, info.AttackerId, info.DamageAmount, (int)info.TypeOfDamage, info.IsCritical, info.DamagingGameItemLabel, (int)info.ElementOfDamage);
        }
        else
        {
            TakeDamage(info);
        }
    }

    [PunRPC]
    void TakeDamageRPC(int victimId, int attackerId, float damage, int damageTypeAsInt, bool criticalHit, string weaponLabel, int elementAsInt)
    {
        var damageInfo = new DamageInfo { VictimId = victimId, AttackerId = attackerId, DamageAmount = damage, IsCritical = criticalHit, DamagingGameItemLabel = weaponLabel, TypeOfDamage = (Enums.DamageType)damageTypeAsInt, ElementOfDamage = (Enums.DamageElement)elementAsInt };
        TakeDamage(damageInfo);
    }
}
