/*
 * Base for text that previews how an armor piece changes one champion stat. A champion profile is
 * stored, and a later armor profile is shown as that champion's base stat followed by a signed,
 * coloured modifier that subclasses compute. Other profile types are ignored.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class UIArmorModifiedStatDisplayer : BaseProfileHandler
{
    #region private variables
    [SerializeField] protected Text _statValue;
    [SerializeField] protected Enums.GameItemAttributeTypes _statKey;
    [SerializeField] Color _positiveModColor;
    [SerializeField] Color _negativeModColor;
    [SerializeField] bool _displayBaseStat = true;
    /// <summary>
    /// Set from a champion profile, which must arrive before any armor profile while
    /// _displayBaseStat is true.
    /// </summary>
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
        _statValue.text = _displayBaseStat ? _currentChamp.DisplayStatForGameItemAttribute(_statKey).ToString() : string.Empty;

        float modValue = ModifierValue(armorProfile);
        if (modValue != 0)
        {
            // The sign is added explicitly: -3 becomes "-3" and 2.5 becomes "+2.5", each coloured
            // by its sign.
            string modString = (modValue > 0 ? "+" : "-") + Mathf.Abs(modValue).ToString();
            _statValue.text += " " + modString.Colorize(modValue > 0 ? _positiveModColor : _negativeModColor);
        }
        else
        {
            // A zero modifier clears the whole text, including the base stat.
            _statValue.text = string.Empty;
        }
    }
    abstract protected float ModifierValue(ArmorProfile armorProfile);

    #endregion

    #region private methods
    #endregion
}
