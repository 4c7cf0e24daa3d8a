/*
 * Spawns a sandbag drop at the player's position and rotation, only on the owning client or when
 * there is no PhotonView, then removes this component at once through Finish.
 */
using UnityEngine;

public class SandbagDropConsumable : KillCoinConsumableBase
{
    //constants
    private const string SANDBAG_DROP_FILE_NAME = "SandbagDrop";

    private void Start()
    {
        // If local player
        if (_photonView != null)
        {
            if (!_photonView.isMine)
            {
                return;
            }
        }
        GameObjectManager.Instance.CreateObject("KillCoinConsumables/" + SANDBAG_DROP_FILE_NAME, transform.position, transform.rotation);
        Finish(new DamageInfo());
    }

    protected override void Finish(DamageInfo info)
    {
        Destroy(this);
    }
}
