/*
 * Tests a profile against a list of requirement components, combined by AllTrue or AnyTrue, and
 * calls one of two overridable actions with the result. HandleBaseProfile leaves the decision to
 * ProfileSatisfiesComparer, which picks the combining loop from the comparison set in the
 * Inspector. An empty list logs an error and counts as not met. Both loops log null entries in the
 * list and skip them.
 */
using System;
using UnityEngine;

public abstract class ProfileRequirementsBasedActions : BaseProfileHandler
{
    [SerializeField]
    private Enums.CompareType _comparison;

    [SerializeField]
    protected ProfileRequirement[] _requirements;

    public override void HandleBaseProfile(BaseProfile profile)
    {
        if (ProfileSatisfiesComparer(profile))
        {
            MeetsRequirementsAction(profile);
        }
        else
        {
            DoesntMeetRequirementsAction(profile);
        }
    }

    private bool ProfileSatisfiesComparer(BaseProfile profile)
    {
        if(_requirements.Length > 0)
        {
            bool meetsRequirements = false;

            switch (_comparison)
            {
                case Enums.CompareType.AllTrue:
                    {
                        meetsRequirements = MeetsAllRequirements(profile);
                        break;
                    }
                case Enums.CompareType.AnyTrue:
                    {
                        meetsRequirements = MeetsAnyRequirement(profile);
                        break;
                    }
                default:
                    {
                        // Any comparison other than AllTrue or AnyTrue throws here instead of
                        // choosing an action, and only when the list is not empty.
                        throw new ArgumentException("CompareType " + _comparison.ToString() + " not handled in ProfileRequirementsBasedAction");
                    }
            }

            return meetsRequirements;
        }
        else
        {
            Debug.LogError("No requirements set.  Why even use this then?");
            return false;
        }        
    }

    /// <summary>
    /// Stops at the first requirement that fails; if every non-null entry passes, or all entries
    /// are null, the result is true.
    /// </summary>
    private bool MeetsAllRequirements(BaseProfile profile)
    {
        for (int i = 0; i < _requirements.Length; i++ )
        {
            if (_requirements[i] == null)
            {
                Debug.LogWarning("Requirement number " + i.ToString() + " is null on gameobject " + name);
            }
            else if (!_requirements[i].ProfileMeetsRequirement(profile))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Returns true at the first requirement that passes; a list of only null entries gives false,
    /// unlike the all-true loop.
    /// </summary>
    private bool MeetsAnyRequirement(BaseProfile profile)
    {
        for (int i = 0; i < _requirements.Length; i++)
        {
            if (_requirements[i] == null)
            {
                Debug.LogWarning("Requirement number " + i.ToString() + " is null on gameobject " + name);
            }
            else if (_requirements[i].ProfileMeetsRequirement(profile))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Both actions do nothing here; subclasses override whichever they need.
    /// </summary>
    protected virtual void MeetsRequirementsAction(BaseProfile profile)
    {

    }

    protected virtual void DoesntMeetRequirementsAction(BaseProfile profile)
    {

    }      
}
