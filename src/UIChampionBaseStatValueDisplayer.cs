/*
 * Writes one champion stat, taken from the profile's display-stat lookup, into a text field using
 * the value's default ToString.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIChampionBaseStatValueDisplayer : ChampionProfileHandler
{
    #region private variables
    [SerializeField] protected Text _statValue;
    [SerializeField] protected Enums.GameItemAttributeTypes _statKey;
    #endregion

    #region public methods
    public override void HandleChampionProfile(ChampionProfile championProfile)
    {        
        _statValue.text = championProfile.DisplayStatForGameItemAttribute(_statKey).ToString();
    }
    #endregion
}
