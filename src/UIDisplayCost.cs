/*
 * Writes the profile's cost in the inspector-chosen currency into the text; when the profile has
 * no cost in that currency, the previous text stays.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDisplayCost : BaseProfileHandler
{
    [SerializeField]
    private Text _costText;

    [SerializeField]
    private Enums.CurrencyType _currencyType;

    public override void HandleBaseProfile(BaseProfile profile)
    {
        if (profile.Cost.ContainsKey(_currencyType))
        {
            _costText.text = profile.Cost[_currencyType].ToString();
        }
    }
}
