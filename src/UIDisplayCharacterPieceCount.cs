/*
 * On each profile selection, points the currency display at the currency of the selected item's
 * owning champion and writes the player's amount of that currency into the text. Profiles without
 * an owner, or owned by None, leave both as they were.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDisplayCharacterPieceCount : UIProfileSelectedHandler 
{
    [SerializeField] private Text _pieceCount;
    [SerializeField] private UIDisplayCurrency _currencyDisplayer;

    protected override void HandleProfileSelected(BaseProfile profile)
    {
        base.HandleProfileSelected(profile);

        var championProfile = profile as ChampionSpecificProfile;

        if (championProfile != null && championProfile.ChampionOwner != Enums.ChampionType.None)
        {
            var currency = CurrencyManager.CURRENCY_BY_CHAMPION[championProfile.ChampionOwner];
            _currencyDisplayer.Currency = currency;
            _pieceCount.text = CurrencyManager.AmountOfCurrency(currency).ToString();
        }
    }
}
