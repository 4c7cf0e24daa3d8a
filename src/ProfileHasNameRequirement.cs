/*
 * Passes when the profile's name exactly equals the name set in the Inspector.
 */
using UnityEngine;

public class ProfileHasNameRequirement : ProfileRequirement
{
    [SerializeField]
    private string _profileName;
    
    protected override bool MeetsRequirement(BaseProfile profile)
    {
        return profile.Name == _profileName;
    }
}
