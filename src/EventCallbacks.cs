/*
 * Declares a three-size enum and DamageInfo, a struct copied on assignment that bundles victim,
 * attacker and damage fields.
 */
using UnityEngine;

public enum DynamicElementSize
{
	Small,
	Medium,
	Large
}
public struct DamageInfo
{
    public int VictimId;
    public int AttackerId;
    public float DamageAmount;
    public bool IsCritical;
    public Enums.DamageElement ElementOfDamage;
    public string DamagingGameItemLabel;
    public Enums.DamageType TypeOfDamage;
}
