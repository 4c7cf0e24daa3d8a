/*
 * Heals each object inside this trigger once, with the amount and radius taken from network
 * instantiation data and the ability profile. Enter and stay events both go through Trigger, which
 * records every object it sees so none is processed twice. Trigger only heals objects owned by
 * this client or objects with no PhotonView.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;


public class HealOnTrigger : MonoBehaviour
{
  [SerializeField] PhotonView _photonView;
  [SerializeField] float _healAmount = 100.0f;

  private List<GameObject> _objectsTriggered = new List<GameObject>();

  void OnTriggerStay(Collider other)
  {
    Trigger(other.gameObject);
  }

  void OnTriggerEnter(Collider other)
  {
    Trigger(other.gameObject);
  }

  private void Trigger(GameObject other)
  {
    if (!_objectsTriggered.Contains(other))
    {
      // Objects are recorded before the ownership check, so an object owned by another client is
      // never healed by this client's copy, even later.
      _objectsTriggered.Add(other);

      PhotonView photonView = other.GetComponent<PhotonView>();
      if (photonView != null && !photonView.isMine)
      {
        return;
      }

      Health health = other.GetComponent<Health>();
      if (health != null)
      {
        health.Heal(_healAmount);
      }
    }
  }

  void OnPhotonInstantiate(PhotonMessageInfo info)
  {
    _photonView = _photonView != null ? _photonView : GetComponent<PhotonView>();

    // Expects [0] as the ability name and [1] as a boxed float amount; otherwise the serialized
    // _healAmount stays.
    if (_photonView.instantiationData != null && _photonView.instantiationData.Length > 1)
    {
      string AbilityName = _photonView.instantiationData[0].ToString();
      if (ProfileManager.Instance.Abilities.ContainsKey(AbilityName))
      {
        AbilityProfile ability = ProfileManager.Instance.Abilities[AbilityName];
        if (ability.PropertyValues.ContainsKey(Enums.GameItemAttributeTypes.Damage))
        {
          _healAmount = (float)_photonView.instantiationData[1];
        }

        if (ability.PropertyValues.ContainsKey(Enums.GameItemAttributeTypes.ProjectileImpactPrefab))
        {
          string[] prefabArray = ability.PropertyValues[Enums.GameItemAttributeTypes.ProjectileImpactPrefab].Split(',');
          if (prefabArray.Length >= 2)
          {
            // Uses the first comma-separated entry of the impact prefab setting, so "2.5,X" gives
            // a radius of 2.5.
            gameObject.GetComponent<SphereCollider>().radius = float.Parse(prefabArray[0], CultureInfo.InvariantCulture);
          }
        }
      }
    }
  }
}
