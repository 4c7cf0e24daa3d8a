/*
 * Keeps an object's motion in step across a Photon room. The master client writes its position and
 * rotation into each serialization pass, and other clients store them as targets and ease toward
 * them every frame.
 */
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public partial class NetworkAnimatedObject : Photon.MonoBehaviour
{
    [SerializeField]
    private PhotonView _photonView;

    #region MonoBehaviours

    private void Awake()
    {
        _photonView = _photonView != null ? _photonView : GetComponent<PhotonView>();
    }

    private void Update()
    {
        if (PhotonNetwork.isMasterClient == false)
        {
            // Each frame covers a Time.deltaTime share of the remaining gap, about a sixtieth at
            // 60 fps, so corrections are smoothed rather than snapped.
            transform.position = Vector3.Lerp(transform.position, _correctPosition, Time.deltaTime);
            transform.rotation = Quaternion.Slerp(transform.rotation, _correctRotation, Time.deltaTime);
        }
    }

    #endregion

    #region Photon RPCs

    protected void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            if (PhotonNetwork.isMasterClient)
            {
                stream.SendNext(transform.position);
                stream.SendNext(transform.rotation);
            }
        }
        else if (PhotonNetwork.isMasterClient == false)
        {
            // Values must be read in the order they were written: position, then rotation.
            _correctPosition = (Vector3)stream.ReceiveNext();
            _correctRotation = (Quaternion)stream.ReceiveNext();
        }
    }
    #endregion
}
