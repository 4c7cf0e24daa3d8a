using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Simple text component of the profile name. 
/// </summary>
public class UIProfileNameDisplayer : BaseProfileHandler
{
    #region private variables
    [SerializeField] protected Text _title;
    #endregion

    #region public methods
    public override void HandleBaseProfile(BaseProfile profile)
    {
        // Overwritten on every selection, whatever the profile type.
        _title.text = profile.Name;
    }
    #endregion
}
