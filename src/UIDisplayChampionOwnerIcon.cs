using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the icon of the hero who owns the selected item.
/// </summary>
public class UIDisplayChampionOwnerIcon : UIProfileSelectedHandler 
{
    [SerializeField] private Image _icon;

    protected override void HandleProfileSelected(BaseProfile profile)
    {
        base.HandleProfileSelected(profile);

        var championProfile = profile as ChampionSpecificProfile;

        // Items without an owner, or owned by None, leave the last icon in place.
        if (championProfile != null && championProfile.ChampionOwner != Enums.ChampionType.None)
        {
            _icon.sprite = ProfileManager.Instance.ChampionsByChampion[championProfile.ChampionOwner].LoadSprite();
        }
    }
}
