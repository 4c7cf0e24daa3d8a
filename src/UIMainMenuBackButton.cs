/*
 * Back button that raises BackButtonPressed when clicked. It hides and disables itself once a
 * match countdown starts or the player joins a room already marked Started.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIMainMenuBackButton : UIBaseComponentController
{
    [SerializeField]
    private Button _backButton;

    public event System.Action BackButtonPressed;

    private void Awake()
    {
        _backButton.onClick.AddListener(RaiseBackButtonPressed);
        GameMode.CountdownToMatchStarted += DisableBackButton;
        PhotonConnectionManager.Instance.OnJoinedRoomEvent += TryDisableBackButton;
    }

    private void TryDisableBackButton(Room notUsed)
    {
        // Casts the room's Started property to bool, so the property must exist and hold a bool
        // whenever a room is joined.
        if((bool)PhotonNetwork.room.customProperties["Started"])
        {
            DisableBackButton();
        }
    }

    private void DisableBackButton()
    {
        HideAndDisableInteractionAndRaycasts();
    }

    private void OnDestroy()
    {
        GameMode.CountdownToMatchStarted -= DisableBackButton;
        PhotonConnectionManager.Instance.OnJoinedRoomEvent -= TryDisableBackButton;
    }

    private void RaiseBackButtonPressed()
    {
        if(BackButtonPressed != null)
        {
            BackButtonPressed();
        }
    }
}
