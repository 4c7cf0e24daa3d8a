/*
 * Bar version of the armor stat preview. A champion profile is stored, and a later armor profile
 * redraws the bar from that champion's stat and the armor's total modifier for it.
 */
using UnityEngine;

public class UIChampionArmorStatFilledSpriteDisplayer : UIChampionBaseStatFilledSpriteDisplayer
{
    #region private variables
    [SerializeField] bool _addPositiveModifiers;
    [SerializeField] Color _positiveModColor;
    [SerializeField] Color _negativeModColor;

    protected float _totalModifiersForStat;
    protected ChampionProfile _currentChamp;
    #endregion

    #region public methods
    public override void HandleBaseProfile(BaseProfile profile)
    {
        ArmorProfile armorProfile = profile as ArmorProfile;
        if(armorProfile != null)
        {
            HandleArmorProfile(armorProfile);
        }
        else
        {
            ChampionProfile championProfile = profile as ChampionProfile;
            if(championProfile != null)
            {
                _currentChamp = championProfile;
            }
        }
    }
    #endregion

    #region protected methods
    protected void HandleArmorProfile(ArmorProfile armorProfile)
    {
        _totalModifiersForStat = armorProfile.TotalArmorModifiersForStat(_statKey);

        // The modifier is added only when its sign matches the flag. With the flag set, 5 with +2
        // gives 7 and 5 with -2 stays 5. With the flag clear, 5 with -2 gives 3.
        _currentValue = _currentChamp.DisplayStatForGameItemAttribute(_statKey) + ((_addPositiveModifiers == _totalModifiersForStat >= 0) ? _totalModifiersForStat : 0);

        UpdateBar();
    }

    protected override void UpdateBar()
    {
        base.UpdateBar();
        if (_addPositiveModifiers)
        {
            // The bar colour follows the modifier's sign only in positive mode.
            _statBar.Color = _totalModifiersForStat>=0 ? _positiveModColor : _negativeModColor;
        }
    }
    #endregion
}
