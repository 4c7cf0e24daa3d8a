/*
 * Base for one profile check that an Inspector flag can invert: with the flag false,
 * ProfileMeetsRequirement returns the opposite of MeetsRequirement.
 */
using UnityEngine;

public abstract class ProfileRequirement : MonoBehaviour
{
    [SerializeField]
    private bool _trueIfMeetsRequirement = true;

    public bool ProfileMeetsRequirement(BaseProfile profile)
    {
        return _trueIfMeetsRequirement == MeetsRequirement(profile);
    }

    protected abstract bool MeetsRequirement(BaseProfile profile);
}
