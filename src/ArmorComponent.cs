/*
 * Shows armour meshes by slot and applies an armour profile's stat modifiers to a player. Awake
 * maps each slot to its inspector renderer list and hides every mesh. ShowArmor shows a slot's
 * meshes only when the profile's group name equals this component's label. EnableArmor also
 * applies the modifiers for such a profile and passes the slot's renderers to the caller.
 * ActivateModifiers works on the player stored by EnableArmor.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArmorComponent : MonoBehaviour
{
    [SerializeField] private string _profileLabel;

    [SerializeField] private List<SkinnedMeshRenderer> _arms;
    [SerializeField] private List<SkinnedMeshRenderer> _body;
    [SerializeField] private List<SkinnedMeshRenderer> _head;
    [SerializeField] private List<SkinnedMeshRenderer> _legs;

    private Dictionary<Enums.ArmorSlots, List<SkinnedMeshRenderer>> _parts;
    private Player _player;

    void Awake()
    {
        _parts = new Dictionary<Enums.ArmorSlots, List<SkinnedMeshRenderer>>();
        _parts[Enums.ArmorSlots.Arms] = _arms;
        _parts[Enums.ArmorSlots.Body] = _body;
        _parts[Enums.ArmorSlots.Head] = _head;
        _parts[Enums.ArmorSlots.Legs] = _legs;

        SetGameObjectListActive(_arms, false);
        SetGameObjectListActive(_body, false);
        SetGameObjectListActive(_head, false);
        SetGameObjectListActive(_legs, false);
    }

    private void SetGameObjectListActive(List<SkinnedMeshRenderer> renderers, bool active)
    {
        foreach (SkinnedMeshRenderer mesh in renderers)
        {
            mesh.gameObject.TrySetActive(active, true);
        }
    }

    /// <summary>
    /// Each property becomes one modifier on the stored player. Attributes not handled by the
    /// switch are only logged.
    /// </summary>
    public void ActivateModifiers(ArmorProfile profile)
    {
        Dictionary<Enums.GameItemAttributeTypes, ArmorModifier> props = profile.GetProperties();
        foreach (KeyValuePair<Enums.GameItemAttributeTypes, ArmorModifier> item in props)
        {
            switch (item.Key)
            {
                case Enums.GameItemAttributeTypes.ModifyHealthRegen:
                    _player.HealthRegen.AddAdditiveModifier(-1f, item.Value.FloatValue);
                    break;
                case Enums.GameItemAttributeTypes.ModifyMaxHealth:
                    _player.MaxHealth.AddAdditiveModifier(-1f, item.Value.FloatValue);
                    break;
                case Enums.GameItemAttributeTypes.ModifyMovementSpeed:
                    //change to percent
                    float movementEffected = (item.Value.FloatValue / 100f);
                    _player.MovementSpeed.AddAdditiveModifier(-1f, movementEffected);
                    break;
                case Enums.GameItemAttributeTypes.ModifyProtection:
                    //change to percent
                    float protectionModifier = ((100f - item.Value.FloatValue)/100f);
                    
                    _player.ProtectionModifier.AddModifier(-1f, protectionModifier);
                    break;
                default:
                    Debug.LogWarning("Attribute not supported by armor:" + item.Key);
                    break;
            }
        }
    }

    /// <summary>
    /// A null player keeps whichever player was stored before. Only a profile in this component's
    /// group adds modifiers and renderers.
    /// </summary>
    public void EnableArmor(ArmorProfile profile, Player player, List<SkinnedMeshRenderer> renderers)
    {
        if (player != null)
        {
            _player = player;
        }

        ShowArmor(profile);

        bool isMine = profile.ArmorGroupName == _profileLabel;
        if (isMine)
        {
            ActivateModifiers(profile);
            renderers.AddRange(_parts[profile.Slot]);
        }
    }

    /// <summary>
    /// A profile from another group hides this set's meshes for its slot. A null profile changes
    /// nothing.
    /// </summary>
    public void ShowArmor(ArmorProfile profile)
    {
        if (profile != null)
        {
            bool activate = profile.ArmorGroupName == _profileLabel;
            SetGameObjectListActive(_parts[profile.Slot], activate);
        }
    }

    public void DisableArmor(Enums.ArmorSlots slot)
    {
        SetGameObjectListActive(_parts[slot], false);
    }
}
