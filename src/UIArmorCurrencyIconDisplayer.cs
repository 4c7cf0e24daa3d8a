/*
 * Shows the currency icon for an armor's first cost entry, loaded from Resources using the path in
 * the currency table at the key's integer value; the image is disabled when there is no cost.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class UIArmorCurrencyIconDisplayer : ArmorProfileHandler
{
    #region private variables
    [SerializeField] Image _armorCurrencyIcon;
    #endregion

    #region public methods
    public override void HandleArmorProfile(ArmorProfile armorProfile)
    {
        if (armorProfile.HasCost)
        {
            Sprite iconSprite = Resources.Load<Sprite>(Constants.PlayFabConstants.CURRENCY_DICTIONARY[(int)armorProfile.Cost.FirstOrDefault().Key].iconPath);
            _armorCurrencyIcon.sprite = iconSprite;
            _armorCurrencyIcon.enabled = true;
        }
        else
            _armorCurrencyIcon.enabled = false;
    }
    #endregion
}
