/*
 * Shows an item's price in one currency: it looks up that currency's icon path in the constants
 * table by the enum's integer value, loads the sprite, and prints the item's cost in that
 * currency.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICostDisplayer : UIBaseComponentController {
	[SerializeField]
	protected Text _costText;
	[SerializeField]
	protected Image _currencyIcon;

	public virtual void Populate(BaseProfile itemProfile, Enums.CurrencyType currencyType) {
		Constants.CurrencyInfo currencyInfo = Constants.PlayFabConstants.CURRENCY_DICTIONARY[(int)currencyType];

		Sprite iconTexture = ObmeLorResources.Instance.Load<Sprite>(currencyInfo.iconPath);
		_currencyIcon.sprite = iconTexture;
		_costText.text = itemProfile.Cost[currencyType].ToString();
	}
}
