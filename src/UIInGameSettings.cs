/*
 * In-match settings panel that adds close and leave buttons to the shared settings behaviour and
 * asks for confirmation before leaving. The last instance to run Awake is kept statically, so
 * Disable can hide it from elsewhere. Leaving destroys the local player's HUD, resets the game
 * state, leaves the game and closes the panel.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIInGameSettings : UISettingsBase
{
    private const string CONFIRM_LEAVE = "Are you sure you want to leave this game?";
    private const string CONFIRM_LEAVE_RANKED = "You will lose ranked points if you do not return by the end of the match. Are you sure you want to leave this game?";

    private static UIInGameSettings _instance;

    [SerializeField]
    private Button _leaveButton;
    [SerializeField]
    private Button _closeButton;

    protected override void Awake()
    {
        base.Awake();
        _instance = this;
    }

    public static void Disable()
    {
        if (_instance != null)
        {
            _instance.TrySetGameObjectActive(false);
        }
    }

    protected override void AddListenersToInputComponents()
    {
        base.AddListenersToInputComponents();

        _closeButton.onClick.AddListener(DestroyPopup);
        _leaveButton.onClick.AddListener(PromptLeaveGame);
    }

    private void PromptLeaveGame()
    {
        bool isRankedMatch = false;
        if(PhotonNetwork.room != null)
        {
            // A room counts as ranked when its custom properties hold a Rank key; with no room the
            // plain warning is used.
            isRankedMatch = PhotonNetwork.room.customProperties.ContainsKey("Rank");
        }

        if(!isRankedMatch)
        {
            UIConfirmMenu.CreateTwoOptionsPopup(CONFIRM_LEAVE, LeaveGame, DestroyPopup, "Ok");
        }
        else
        {
            UIConfirmMenu.CreateTwoOptionsPopup(CONFIRM_LEAVE_RANKED, LeaveGame, DestroyPopup, "Ok");
        }
    }

    private void LeaveGame()
    {
        // The HUD is destroyed and the state is set to waiting before LeaveGame runs, then the
        // panel closes last.
        HudManager.Instance.Destroy(Enums.LocalPlayerType.PlayerOne);

        BBLGameManager.Instance.SetGameState(ObmeLorEngine.Core.Enums.GameState.WaitingPlayer);
        BBLGameManager.Instance.LeaveGame();

        DestroyPopup();
    }
}
