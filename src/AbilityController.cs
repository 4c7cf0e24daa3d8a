/*
 * Routes per-slot ability calls to four serialized slot controllers, for three ability slots and
 * jump, through a dictionary built in Awake. Local use goes through UseAbility, which checks
 * achievements and raises AbilityUsed only when the slot reports that the ability actually fired.
 * The RPC methods forward calls received from other clients to the same slot controller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AbilityController : MonoBehaviour 
{
    public event Action<Enums.AbilitySlot> AbilityUsed;

    [SerializeField]
    private AbilitySlotController _abilitySlot1Controller;
    [SerializeField]
    private AbilitySlotController _abilitySlot2Controller;
    [SerializeField]
    private AbilitySlotController _abilitySlot3Controller;
    [SerializeField]
    private AbilitySlotController _jumpController;

    private Dictionary<Enums.AbilitySlot, AbilitySlotController> _abilitySlotControllersBySlot;

    private void Awake()
    {
        // A slot value with no entry makes the indexer throw KeyNotFoundException, and an
        // unassigned serialized field leaves a null entry that fails when that slot is used.
        _abilitySlotControllersBySlot = new Dictionary<Enums.AbilitySlot, AbilitySlotController>();
        _abilitySlotControllersBySlot.Add( Enums.AbilitySlot.Slot1, _abilitySlot1Controller );
        _abilitySlotControllersBySlot.Add( Enums.AbilitySlot.Slot2, _abilitySlot2Controller );
        _abilitySlotControllersBySlot.Add( Enums.AbilitySlot.Slot3, _abilitySlot3Controller );
        _abilitySlotControllersBySlot.Add( Enums.AbilitySlot.Jump, _jumpController );
    }

    public void EquipAbility( Enums.AbilitySlot slot, AbilityProfile profile )
    {
        _abilitySlotControllersBySlot[slot].Setup( profile );
    }

    public void UseAbility( Enums.AbilitySlot slot )
    {
        if( _abilitySlotControllersBySlot[slot].UseAbility() )
        {
            AchievementManager.Instance.CheckAbilityAchievement();
            
            if( null != AbilityUsed )
            {
                AbilityUsed( slot );
            }
        }
    }

    public void UseAbilityRPC( Enums.AbilitySlot slot, string profile )
    {
        _abilitySlotControllersBySlot[slot].UseAbilityRPC( profile );
    }

    public void ComponentEventRPC( Enums.AbilitySlot slot, int index, string key, string profileLabel )
    {
        _abilitySlotControllersBySlot[slot].ComponentEventRPC( index, key, profileLabel );
    }
}
