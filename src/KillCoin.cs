using UnityEngine;

/// <summary>
/// A real coin that adds to the team coin count on the collecting player's client.
/// </summary>
public class KillCoin : Pickupable
{
    private Vector3 _initialForce;

    [SerializeField]
    private int _awardAmount = 1;

    private void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        if (_photonView.instantiationData != null && _photonView.instantiationData.Length >= 2)
        {
            // Instantiation data must hold the launch force as a Vector3 followed by the
            // auto-destroy flag as a bool.
            _initialForce = (Vector3)_photonView.instantiationData[0];
            _autoDestroy = (bool)_photonView.instantiationData[1];
        }
        else
        {
            Logger.Warning("object array on KillCoin was not fully assigned for KillCoin.");
        }
    }

    protected override void Start()
    {
        base.Start();

        if (GetComponent<Rigidbody>() != null)
        {
            // The launch force is applied once in Start, after the instantiation data has set it.
            GetComponent<Rigidbody>().AddForce(_initialForce);
        }
    }

    protected override void Update()
    {
        base.Update();

        if (_pickedUp)
        {
            // The coin is hidden locally even on clients where the network destroy has not taken
            // effect yet.
            gameObject.SetActive(false);
        }
    }

    protected override void TriggerEntered(Player player)
    {
        // Don't let the coin collide with the Player
        Physics.IgnoreCollision( GetComponent<Collider>(), player.GetComponent<Collider>() );

        // Collision with the player is ignored even when the player is dead, so the coin does not
        // block bodies.
        if (player.IsAlive)
        {
            if (player.IsMine)
            {
                // Increment the kill coin count on the player.
                BBLGameManager.Instance.IncrementTeamKillCoins( _awardAmount );

                // Play picup sound
                AudioManager.Instance.PlayAudioClip( _collectionSound, _collectionSoundVolume );

                // Spawn a real particle effect coming this way
                player.PlayKillCoinParticle( true );
            }

            // Set the flag so the update loop will deactivate this object
            _pickedUp = true;
            GameObjectManager.Instance.DestroyGameObject(gameObject);
        }
    }
}
