/*
 * Shows the player's account icon in an Image. It can show the equipped icon at startup, then
 * shows whichever icon the icon grid reports as selected, through a static event joined in Awake
 * and left in OnDestroy.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIAccountIconDisplayer : UIBaseComponentController
{
    #region Inspector Variables

    [SerializeField]
    private Image _accountIcon;

    [SerializeField]
    private bool _setOnStart = true;

    #endregion

    #region Init


    /// <summary>
    /// Runs in Awake, so when _setOnStart is true LoadoutManager.Instance must already hold an
    /// equipped icon, whose profile is dereferenced here.
    /// </summary>
    private void Awake()
    {
        if (_setOnStart){
            UpdateAccountIcon(LoadoutManager.Instance.EquippedAccountIcon);
        }
        UIAccountIconGridController.IconSelected += UpdateAccountIcon;

    }

    private void OnDestroy()
    {
        UIAccountIconGridController.IconSelected -= UpdateAccountIcon;
    }

    #endregion

    #region Private Functions

    private void UpdateAccountIcon(AccountIconProfile profile)
    {
        _accountIcon.sprite = profile.LoadSprite();
    }

    #endregion

}
