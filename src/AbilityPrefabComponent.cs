/*
 * Base for ability prefab parts; Populate stores the owning player and ability profile for
 * subclasses to read.
 */
using UnityEngine;

public abstract class AbilityPrefabComponent : MonoBehaviour 
{
    protected Player _playerComponent;
    protected AbilityProfile _profile;

    public virtual void Populate( Player playerComponent, AbilityProfile abilityProfile )
    {
        _playerComponent    = playerComponent;
        _profile            = abilityProfile;
    }
}
