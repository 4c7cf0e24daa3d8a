/*
 * Clicking equips the account icon built from the configured game item id and then saves the
 * equipped icon.
 */
using UnityEngine;

public class UIProfileIconEquipperOnClickHandler : UIButtonOnClickHandler
{
    [SerializeField]
    private string _profileIconGameItemId;


    protected override void HandleOnClick()
    {
        LoadoutManager.Instance.EquipAccountIcon(new AccountIconProfile(GameItemManager.Instance.GetGameItem(_profileIconGameItemId)));
        LoadoutManager.Instance.SaveEquippedAccountIcon();
    }
}
