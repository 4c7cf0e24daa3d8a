using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the currency icon of the hero who owns the selected item.
/// </summary>
public class UIDisplayChampionOwnerPieceIcon : UIProfileSelectedHandler
{
    [SerializeField] private Image _icon;

    protected override void HandleProfileSelected(BaseProfile profile)
    {
        base.HandleProfileSelected(profile);

        var championProfile = profile as ChampionSpecificProfile;

        // None owners have no currency entry, so they are skipped and the old icon stays.
        if (championProfile != null && championProfile.ChampionOwner != Enums.ChampionType.None)
        {
            var info = CurrencyManager.CURRENCYINFO_BY_CHAMPION[championProfile.ChampionOwner];
            var sprite = ObmeLorResources.Instance.Load<Sprite>(info.iconPath);
            _icon.sprite = sprite;
        }
    }
}
