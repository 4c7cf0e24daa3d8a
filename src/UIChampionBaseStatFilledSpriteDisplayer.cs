/*
 * Fills a bar with one champion stat. Any other profile type redraws the bar with the last value
 * kept.
 */
using UnityEngine;

public class UIChampionBaseStatFilledSpriteDisplayer : UIConfigDataBasedStatFilledSpriteDisplayer
{
    #region private variables
    [SerializeField] protected Enums.GameItemAttributeTypes _statKey;
    #endregion

    #region public methods
    public override void HandleBaseProfile(BaseProfile profile)
    {
        ChampionProfile championProfile = profile as ChampionProfile;
        if(championProfile != null)
        {
            _currentValue = championProfile.DisplayStatForGameItemAttribute(_statKey);
        }
        UpdateBar();
    }
    #endregion
}
