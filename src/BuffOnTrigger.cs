/*
 * Applies timed stat modifiers from an ability profile to players inside this trigger, and removes
 * some of them again on exit or on destruction. OnPhotonInstantiate runs first: it records the
 * spawner's team, parses the profile into _buffValues and _abilityDuration, and schedules the
 * object's destruction. OnTriggerEnter then sends each other player to Trigger, which lists them
 * in _affectedPlayers and calls Buff once. OnTriggerExit and OnDestroy read that list to clear
 * modifiers. Whether a value strengthens or weakens a player depends on the target's team and the
 * two AffectPlayerType settings.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;


public class BuffOnTrigger : MonoBehaviour
{
  [SerializeField] PhotonView _photonView;
  /// <summary>
  /// Its integer value becomes the exponent in Buff for targets on the spawner's team; _affectEnemy
  /// plays the same role for players on other teams.
  /// </summary>
  [SerializeField] Enums.AffectPlayerType _affectTeammate;
  [SerializeField] Enums.AffectPlayerType _affectEnemy;
  /// <summary>
  /// When true, leaving the trigger keeps both the modifiers and the list entry, so a player who
  /// re-enters is not buffed a second time.
  /// </summary>
  [SerializeField] bool _keepBuffAfterExit;
  [SerializeField] bool _keepBuffAfterDestroy;

    /// <summary>
    /// Team of the PhotonView owner, set in OnPhotonInstantiate. Buff compares targets against it,
    /// so Buff must not run before instantiation.
    /// </summary>
    int _playerTeamId;
    List<Player> _affectedPlayers = new List<Player>();
    /// <summary>
    /// Maps each attribute type to its parsed multiplier and is filled once in OnPhotonInstantiate.
    /// Dictionary.Add throws if the profile lists the same attribute type twice.
    /// </summary>
    Dictionary<Enums.GameItemAttributeTypes, float> _buffValues = new Dictionary<Enums.GameItemAttributeTypes,float>();
    /// <summary>
    /// Overwritten by a profile AbilityDuration entry. It sets both the length of every modifier
    /// and the delay before this object is destroyed.
    /// </summary>
    [SerializeField] float _abilityDuration = 4.0f;

    void OnTriggerEnter(Collider other)
    {
      Player player = other.GetComponent<Player>();
      // The player owned by the same client as this object is skipped.
      if (player != null && player.OwnerId != _photonView.ownerId)
      {
        Trigger(player);
      }
    }
    void OnTriggerExit(Collider other)
    {
      if (!_keepBuffAfterExit)
      {
        Player player = other.gameObject.GetComponent<Player>();
        if (player != null && _affectedPlayers.Contains(player))
        {
          RemovePlayerModifiers(player);
          _affectedPlayers.Remove(player);
        }
      }
    }

    void OnDestroy()
    {
      // When _keepBuffAfterDestroy is set, modifiers already applied are left in place.
      if (!_keepBuffAfterDestroy)
      {
        foreach (Player player in _affectedPlayers)
        {
          RemovePlayerModifiers(player);
        }
      }
    }

    /// <summary>
    /// Clears the temporary modifiers of fire rate, movement speed, damage and reload speed.
    /// HealthRegen and MaxHealth modifiers added by Buff are not cleared here. The weapon touched
    /// is whichever one is current when this runs.
    /// </summary>
    void RemovePlayerModifiers(Player player)
    {
      player.CurrentWeapon.FireRate.ClearTemporarytModifiers();
      player.MovementSpeed.ClearTemporarytModifiers();
      player.CurrentWeapon.Damage.ClearTemporarytModifiers();
      player.CurrentWeapon.ReloadSpeedModifier.ClearTemporarytModifiers();
    }


    void Trigger(Player player)
    {
      // The list check makes Buff run at most once per player for as long as that player stays
      // listed.
      if (!_affectedPlayers.Contains(player))
      {
        _affectedPlayers.Add(player);
        if (player != null)
        {
          Buff(player);
        }
      }
    }

    void Buff(Player player)
    {
        PhotonView view = player.GetComponent<PhotonView>();
        if (view != null && view.owner != null && _photonView.ownerId != view.ownerId)
        {
            // Compares with the spawner's team that was cached at instantiation, not with a value
            // read again here.
            bool affectingEnemy = view.owner.TeamId() != _playerTeamId;
            // Example: a stored multiplier of 1.5 raised to the setting's integer value gives 1.5
            // for 1, about 0.67 for -1, and 1 for 0.
            int affectValue = (int)(affectingEnemy ? _affectEnemy : _affectTeammate);

            foreach (Enums.GameItemAttributeTypes gameItem in _buffValues.Keys)
            {
                switch (gameItem)
                {
                    case Enums.GameItemAttributeTypes.ModifyRateOfFire:
                        player.CurrentWeapon.FireRate.AddModifier(_abilityDuration, Mathf.Pow(_buffValues[Enums.GameItemAttributeTypes.ModifyRateOfFire], affectValue));
                        break;
                    case Enums.GameItemAttributeTypes.ModifyMovementSpeed:
                        player.MovementSpeed.AddModifier(_abilityDuration, Mathf.Pow( _buffValues[Enums.GameItemAttributeTypes.ModifyMovementSpeed], affectValue) );
                        break;
                    // Both movement speed attribute types feed the same MovementSpeed stat, so a
                    // profile that has both adds two modifiers.
                    case Enums.GameItemAttributeTypes.ModifyCharacterMovementSpeed:
                        player.MovementSpeed.AddModifier(_abilityDuration, Mathf.Pow(_buffValues[Enums.GameItemAttributeTypes.ModifyCharacterMovementSpeed], affectValue));
                        break;
                    case Enums.GameItemAttributeTypes.ModifyDamageForDuration:
                        player.CurrentWeapon.Damage.AddModifier(_abilityDuration, Mathf.Pow(_buffValues[Enums.GameItemAttributeTypes.ModifyDamageForDuration], affectValue));
                        break;
                    case Enums.GameItemAttributeTypes.ModifyReloadSpeed:
                        player.CurrentWeapon.ReloadSpeedModifier.AddModifier(_abilityDuration, Mathf.Pow(_buffValues[Enums.GameItemAttributeTypes.ModifyReloadSpeed], affectValue));
                        break;
                    case Enums.GameItemAttributeTypes.ModifyHealthRegen:
                        player.HealthRegen.AddModifier(_abilityDuration, Mathf.Pow(_buffValues[Enums.GameItemAttributeTypes.ModifyHealthRegen], affectValue));
                        break;
                    case Enums.GameItemAttributeTypes.ModifyMaxHealth:
                        player.MaxHealth.AddModifier(_abilityDuration, Mathf.Pow(_buffValues[Enums.GameItemAttributeTypes.ModifyMaxHealth], affectValue));
                        break;
                    // The material attribute is accepted but changes nothing here.
                    case Enums.GameItemAttributeTypes.ReplaceCharacterMaterial:
                        break;
                }
            }
        }
    }

    void OnPhotonInstantiate(PhotonMessageInfo info)
    {
      // Prefers the serialized view and falls back to this object's own component.
      _photonView = _photonView != null ? _photonView : GetComponent<PhotonView>();
      _playerTeamId = _photonView.owner.TeamId();

      // instantiationData[0] must hold the ability profile label as a string. Without data the
      // defaults stay and only the destroy timer is set.
      if (_photonView.instantiationData != null && _photonView.instantiationData.Length > 0)
      {
        string AbilityProfileLabel = (string)_photonView.instantiationData[0];
        if (!string.IsNullOrEmpty(AbilityProfileLabel))
        {
          AbilityProfile ability;
          if ((ability = ProfileManager.Instance.GetAbilityProfile(AbilityProfileLabel)) != null)
          {
            // Only the attribute types in the switch are read. Each looks up its own text in
            // PropertyValues and parses it with the invariant culture, so "1.25" reads as 1.25 on
            // any locale.
            foreach (GameItemAttribute gameItem in ability.Properties)
            {
              switch(gameItem.GameItemAttributeType)
              {
                case Enums.GameItemAttributeTypes.AbilityDuration:
                    // The order of Properties does not matter here, because the duration is only
                    // used later, in Buff and at the destroy call.
                    _abilityDuration = float.Parse(ability.PropertyValues[Enums.GameItemAttributeTypes.AbilityDuration], CultureInfo.InvariantCulture);
                  break;
                case Enums.GameItemAttributeTypes.ModifyRateOfFire:
                    float newRateOfFire = float.Parse(ability.PropertyValues[Enums.GameItemAttributeTypes.ModifyRateOfFire], CultureInfo.InvariantCulture);
                    _buffValues.Add(Enums.GameItemAttributeTypes.ModifyRateOfFire, newRateOfFire);
                  break;
                case Enums.GameItemAttributeTypes.ModifyCharacterMovementSpeed:
                    float newCharacterMovementSpeed = float.Parse(ability.PropertyValues[Enums.GameItemAttributeTypes.ModifyCharacterMovementSpeed], CultureInfo.InvariantCulture);
                    _buffValues.Add(Enums.GameItemAttributeTypes.ModifyCharacterMovementSpeed, newCharacterMovementSpeed);
                  break;
                case Enums.GameItemAttributeTypes.ModifyMovementSpeed:
                    float newMovementSpeed = float.Parse(ability.PropertyValues[Enums.GameItemAttributeTypes.ModifyMovementSpeed], CultureInfo.InvariantCulture);
                  _buffValues.Add(Enums.GameItemAttributeTypes.ModifyMovementSpeed, newMovementSpeed);
                  break;
                case Enums.GameItemAttributeTypes.ModifyDamageForDuration:
                    float damageModifier = float.Parse(ability.PropertyValues[Enums.GameItemAttributeTypes.ModifyDamageForDuration], CultureInfo.InvariantCulture);
                  _buffValues.Add(Enums.GameItemAttributeTypes.ModifyDamageForDuration, damageModifier);
                  break;
                case Enums.GameItemAttributeTypes.ModifyReloadSpeed:
                    float newReloadSpeed = float.Parse(ability.PropertyValues[Enums.GameItemAttributeTypes.ModifyReloadSpeed], CultureInfo.InvariantCulture);
                  _buffValues.Add(Enums.GameItemAttributeTypes.ModifyReloadSpeed, newReloadSpeed);
                  break;
                case Enums.GameItemAttributeTypes.ModifyHealthRegen:
                    float newHealthRegen = float.Parse(ability.PropertyValues[Enums.GameItemAttributeTypes.ModifyHealthRegen], CultureInfo.InvariantCulture);
                  _buffValues.Add(Enums.GameItemAttributeTypes.ModifyHealthRegen, newHealthRegen);
                  break;
                case Enums.GameItemAttributeTypes.ModifyMaxHealth:
                    float newMaxHealth = float.Parse(ability.PropertyValues[Enums.GameItemAttributeTypes.ModifyMaxHealth], CultureInfo.InvariantCulture);
                  _buffValues.Add(Enums.GameItemAttributeTypes.ModifyMaxHealth, newMaxHealth);
                  break;
                case Enums.GameItemAttributeTypes.ReplaceCharacterMaterial:
                  break;
              }
            }
          }
          else
          {
            Logger.Error("Could not parse ability profile");
          }
        }
        else
        {
          Logger.Error("Could not parse ability profile");
        }
      }
      // Reached whether or not a profile was found, so the object is removed after
      // _abilityDuration, which is 4 seconds by default.
      GameObjectManager.Instance.DestroyGameObject(gameObject, _abilityDuration);
    }
}
