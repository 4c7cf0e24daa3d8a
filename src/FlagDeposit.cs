/*
 * Lets a team capture at its own deposit point: when the local living player enters the trigger
 * and belongs to the deposit's team, an RPC tells every client to ask the game manager to check
 * the capture. The deposit's team comes from instantiation data element 0.
 */
using UnityEngine;

public class FlagDeposit : MonoBehaviour
{
    private const string TRY_TO_CAPTURE_RPC = "TryToCapture";

    private int _teamId;

    private PhotonView _photonView;

    private void Awake()
    {
        _photonView = _photonView ?? GetComponent<PhotonView>();
    }

    private void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        _photonView = _photonView ?? GetComponent<PhotonView>();
        if (_photonView != null && _photonView.instantiationData != null && _photonView.instantiationData.Length > 0)
        {
            _teamId = ObmeLor.Common.Parsers.ParseInt(_photonView.instantiationData[0]).Value;
        }
    }

    // Called when we're capturing the flag.
    private void OnTriggerEnter(Collider other)
    {
        Player localPlayer = GameObjectManager.Instance.LocalPlayerComponent;
        if (GameObjectManager.Instance.LocalPlayer == other.gameObject &&
            localPlayer != null && localPlayer.IsAlive)
        {
            PhotonView photonView = other.gameObject.GetPhotonView();
            Team playerTeam = BBLGameManager.Instance.GetPlayerTeam(photonView.ownerId);

            // Only players of the deposit's team can try a capture here.
            if (playerTeam.TeamId == _teamId)
            {
                _photonView.RPC(TRY_TO_CAPTURE_RPC, PhotonTargets.All, photonView.viewID);
            }
        }
    }

    [PunRPC]
    private void TryToCapture(int viewId)
    {
        // we try to capture and the game manager will check to see if our team is winning.  If the our team is, we'll end the match.
        BBLGameManager.Instance.FlagCaptureCheck(viewId);
    }

    [PunRPC]
    private void ReturnFlagToBase(int viewId, Vector3 position)
    {
        // Moves the Flag on the given view's object to the position, shows it and marks it as no
        // longer carried.
        GameObject otherPlayerGameObject = PhotonView.Find(viewId).gameObject;
        Flag flag = otherPlayerGameObject.GetComponent<Flag>();
        if (flag != null)
        {
            flag.SetPosition(position);
            flag.SetFlagVisibility(true);
            flag.IsPickedUp = false;
        }
    }
}
