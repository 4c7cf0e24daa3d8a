/*
 * Applies values passed in a Photon instantiation to the attached DamageDealer: slot 0 is parsed
 * as Damage, slot 1 as OwnerId and slot 2 as the item profile label, each only if the array
 * reaches that slot.
 */
using ObmeLor.Common;
using UnityEngine;

public class NetworkDamageDealer : MonoBehaviour 
{
    [SerializeField]
    private DamageDealer _damageDealer;

    [SerializeField]
    private PhotonView _photonView;

    #region Photon RPCs

    private void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        if (_damageDealer != null)
        {
            if (_photonView.instantiationData != null)
            {
                if (_photonView.instantiationData.Length > 0)
                {
                    _damageDealer.Damage = Parsers.ParseFloat(_photonView.instantiationData[0]).Value;
                }

                if (_photonView.instantiationData.Length > 1)
                {
                    _damageDealer.OwnerId = Parsers.ParseInt(_photonView.instantiationData[1]).Value;
                }

                if (_photonView.instantiationData.Length > 2)
                {
                    // If slot 2 is not a string, the label is set to the empty string.
                    _damageDealer.DamagingItemProfileLabel = _photonView.instantiationData[2] as string ?? string.Empty;
                }
            }
        }
    }

    #endregion
}
