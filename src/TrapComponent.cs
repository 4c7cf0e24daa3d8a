/*
 * A networked trap takes its settings from an ability profile at spawn and fires once when a
 * qualifying object enters its trigger. OnPhotonInstantiate reads the profile label from the first
 * instantiation data item. It copies duration, damage and slow settings into the attached
 * DamageDealer and MovementModifier. A player on a different team from the trap's owner, or an AI
 * when enabled, activates the trap locally and sends the same RPC to other clients. Activation
 * shows the trap object, sets the damage owner, disables the collider so it cannot fire again, and
 * schedules destruction after the active duration.
 */
using System.Globalization;
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
[RequireComponent(typeof(Collider))]
public class TrapComponent : MonoBehaviour
{
    /// <summary>
    /// Must match the method name marked PunRPC below, since the RPC is sent by name.
    /// </summary>
    private const string ACTIVATE_TRAP_RPC = "ActivateTrapRPC";
   
    [SerializeField]
    private GameObject _trapGameObject;
    
    [SerializeField]
    private float _activeDuration = 5f;
    
    [SerializeField]
    private PhotonView _photonView;

    [SerializeField]
    private DamageDealer _damageDealer;

    [SerializeField]
    private MovementModifier _movementModifier;

    [SerializeField]
    private bool _enemiesCanTrigger;

    private void OnTriggerEnter(Collider other)
    {
        // The AI lookup is skipped entirely unless enemies may trigger, so ai stays null.
        AIInput ai = this._enemiesCanTrigger ? other.gameObject.GetComponent<AIInput>() : null;
        Player player = other.gameObject.GetComponent<Player>();

        if ((player != null && CheckTriggeringPlayer(player)) || ai != null)
        {
            if (this._photonView != null)
            {
                // Activates locally and sends to Others only, so this client does not run the RPC
                // a second time.
                ActivateTrapRPC();

                this._photonView.RPC(ACTIVATE_TRAP_RPC, PhotonTargets.Others);
            }
        }
    }

    /// <summary>
    /// Checks triggering player for FFA and Teams games.
    /// </summary>
    /// <returns><c>true</c>, if triggering player should set off the trap, <c>false</c> otherwise.</returns>
    /// <param name="triggeringPlayer">Triggering player.</param>
    private bool CheckTriggeringPlayer(Player triggeringPlayer)
    {
        // Without a PhotonView or a known owner id the trap never triggers for players.
        if (this._photonView != null)
        {
            Identification ownerId = IdManager.Instance.GetPlayerId(this._photonView.ownerId);
            if (ownerId != null)
            {
                // -1 marks a team not found in the player list.
                int trapOwnerTeamNum = -1;
                int triggeringPlayerTeamNum = -1;
                foreach (PhotonPlayer p in PhotonNetwork.playerList)
                {
                    Identification curPlayerId = IdManager.Instance.GetPlayerId(p.ID);
                    if (curPlayerId == null)
                    {
                        Logger.Debug("could not find player: " + p.ID);
                        continue;
                    }

                    // The owner and the triggering player are matched by UniqueId; one player
                    // entry can set both numbers.
                    if (curPlayerId.UniqueId == ownerId.UniqueId)
                    {
                        trapOwnerTeamNum = (int)p.customProperties["Team"];
                    }
                    if (curPlayerId.UniqueId == triggeringPlayer.OwnerId)
                    {
                        triggeringPlayerTeamNum = (int)p.customProperties["Team"];
                    }
                }

                // Both teams must be found and differ. Owner team 1 with trigger team 2 returns
                // true. Team 1 against team 1, or a missing team, returns false.
                if (trapOwnerTeamNum != triggeringPlayerTeamNum && trapOwnerTeamNum != -1 && triggeringPlayerTeamNum != -1)
                {
                    return true;
                }
            }
        }

        return false;
    }

    private void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        // Falls back to GetComponent; RequireComponent guarantees a PhotonView exists.
        this._photonView = _photonView != null ? _photonView : GetComponent<PhotonView>();

        if (this._photonView.instantiationData != null && this._photonView.instantiationData.Length > 0)
        {
            // The first instantiation data item is the ability label used to look up the profile;
            // an unknown label leaves the serialized defaults in place.
            string itemLabel = this._photonView.instantiationData[0].ToString();
            if (ProfileManager.Instance.Abilities.ContainsKey(itemLabel))
            {
                AbilityProfile profile = ProfileManager.Instance.Abilities[itemLabel];

                foreach (GameItemAttribute att in profile.Properties)
                {
                    switch (att.GameItemAttributeType)
                    {
                        case Enums.GameItemAttributeTypes.AbilityDuration:
                            this._activeDuration = float.Parse(att.Value, CultureInfo.InvariantCulture);
                            break;

                        case Enums.GameItemAttributeTypes.Damage:
                            if (this._damageDealer != null)
                            {
                                this._damageDealer.DamagingItemProfileLabel = itemLabel;
                                this._damageDealer.Damage = float.Parse(att.Value, CultureInfo.InvariantCulture);
                            }
                            break;

                        case Enums.GameItemAttributeTypes.PrefabDealsConstantDamage:
                            if (this._damageDealer != null)
                            {
                                this._damageDealer.ConstantDamage = bool.Parse(att.Value);
                            }
                            break;

                        case Enums.GameItemAttributeTypes.ModifyCharacterMovementSpeed:
                            if (this._movementModifier != null)
                            {
                                string[] values = att.Value.Split(',');
                                this._movementModifier.MovementSpeedPercent = float.Parse(values[0], CultureInfo.InvariantCulture);
                                // Expects "percent,flag". For example, "50,true" sets
                                // MovementSpeedPercent to 50 and ConstantTrigger to true.
                                this._movementModifier.ConstantTrigger = bool.Parse(values[1]);
                            }
                            break;

                        case Enums.GameItemAttributeTypes.AppliedEffectDuration:
                            if (this._movementModifier != null)
                            {
                                this._movementModifier.SecondsModified = float.Parse(att.Value, CultureInfo.InvariantCulture);
                            }
                            break;

                        default:
                            break;
                    }
                }
            }
        }
    }

    [PunRPC]
    private void ActivateTrapRPC()
    {
        // The enabled collider acts as a once-only latch. A later call on the same client, from
        // another trigger or the RPC, finds it disabled and does nothing.
        if (GetComponent<Collider>().enabled)
        {
            Identification ownerId = IdManager.Instance.GetPlayerId(this._photonView.ownerId);
            
            if (ownerId != null && _damageDealer != null)
            {
                // Sets the damage owner to the trap's owner so hits count for that player.
                this._damageDealer.OwnerId = ownerId.UniqueId;
            }

            this._trapGameObject.SetActive(true);
            this.GetComponent<Collider>().enabled = false;
            // The trap object stays active for _activeDuration seconds before the whole trap is
            // destroyed.
            GameObjectManager.Instance.DestroyGameObject(this.gameObject, this._activeDuration);
        }
    }
}
