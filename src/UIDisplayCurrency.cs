/*
 * Keeps a text showing the player's amount of one currency. The text is optionally filled in
 * Awake, then updated from CurrencyManager.CurrencyUpdated until the component is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDisplayCurrency : UIBaseComponentController
{
    [SerializeField] private Text _pieceCount;

    public Enums.CurrencyType Currency;

    [SerializeField] private bool _displayOnAwake = true;

    private void Awake()
    {
        if (_displayOnAwake)
        {
            TryUpdatePieceCount(Currency, CurrencyManager.AmountOfCurrency(Currency));
        }

        CurrencyManager.CurrencyUpdated += TryUpdatePieceCount;
    }

    /// <summary>
    /// Every currency change arrives here and changes for other currencies are ignored. Currency
    /// can be reassigned at runtime, as UIDisplayCharacterPieceCount does, but reassigning it does
    /// not refresh the text by itself.
    /// </summary>
    private void TryUpdatePieceCount(Enums.CurrencyType currency, int amount)
    {
        if (currency == Currency)
        {
            _pieceCount.text = amount.ToString();
        }
    }

    private void OnDestroy()
    {
        CurrencyManager.CurrencyUpdated -= TryUpdatePieceCount;
    }
}
