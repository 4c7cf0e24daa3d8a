using UnityEngine;

/// <summary>
/// Drops coins when the owning player dies and shows coin pickup particles on all clients.
/// </summary>
public class KillCoinDropper : MonoBehaviour
{
    private const string KILL_COIN_FILE_NAME                = "KillCoin";
    private const string KILL_COIN_PARTICLE_FILE_NAME       = "KillCoinParticle";
    private const string FAKE_COIN_PARTICLE_FILE_NAME       = "FakeCoinParticle";
    private const string SPAWN_KILL_COIN_PARTICLE_RPC_METHOD_NAME = "SpawnKillCoinParticleRPC";

    #region Script Properties

    [SerializeField]
    private Player _player;

    [SerializeField]
    private Health _health;

    [SerializeField]
    private PhotonView _photonView;

    #endregion

    #region Drop Properties

    [SerializeField]
    private int _numberOfCoins;

    [SerializeField]
    private Vector3 _randomRange;

    /// <summary>
    /// Lets other code set how many coins drop on death.
    /// </summary>
    public int KillCoinsDropped { set { _numberOfCoins = value; } }

    #endregion

    #region Private Methods

    private void Awake()
    {
        // Offline mode removes this component, though Awake still finishes this call.
        if (PhotonNetwork.offlineMode)
        {
            Destroy(this);
        }

        _health = _health != null ? _health : GetComponent<Health>();
        _player = _player != null ? _player : GetComponent<Player>();
        _photonView = _photonView != null ? _photonView : GetComponent<PhotonView>();
    }

    private void Start()
    {
        // Only the owner subscribes, so each death drops its coins once for the match rather than
        // once per client.
        if (_health != null && _photonView != null)
        {
            // Only drop for the owner's objects
            if (_photonView.isMine)
            {
                // Subscribe to the health component's delegate for when the player dies
                _health.OnDeath += DropKillCoins;
            }
        }
    }

    private void DropKillCoins(DamageInfo info)
    {
        // Spawn the number of kill coins determined
        for (int ndx = 0; ndx < _numberOfCoins; ndx++)
        {
            // Determine the random forces to add
            Vector3 forces = new Vector3(Random.Range(-_randomRange.x, _randomRange.x), Random.Range(0, _randomRange.y), Random.Range(-_randomRange.z, _randomRange.z));

            // Spawn a kill coin with some force
            GameObjectManager.Instance.CreateObject("KillCoinConsumables/" + KILL_COIN_FILE_NAME, transform.position + new Vector3(0, ndx + 1, 0), Quaternion.identity, forces, true);
        }
    }

    #endregion

    #region Kill Coin Particle

    public void ActivateSpawnKillCoinParticle(bool realCoin)
    {
        // The particle plays locally first, then on the other clients.
        SpawnKillCoinParticleRPC( realCoin );

        // Call the RPC only if a. offline mode is off, and b. the player is visible (to other players)
        // Offline mode doesn't have an RPC to call and other consumables do the same
        if (_photonView != null)
        {
            // Hidden players send no RPC, so others see no particle that would give them away.
            if (_player == null || _player.IsVisible)
            {
                // Others only, because the local copy has already been spawned above.
                _photonView.RPC(SPAWN_KILL_COIN_PARTICLE_RPC_METHOD_NAME, PhotonTargets.Others, realCoin);
            }
        }
    }

    [PunRPC]
    void SpawnKillCoinParticleRPC(bool realCoin)
    {
        GameObject particleParent;
        GameObject particle;

        if ( realCoin )
        {
            // Instantiate the particle
            particle = ObmeLorResources.Instance.Load("KillCoinConsumables/" + KILL_COIN_PARTICLE_FILE_NAME) as GameObject;

            if (particle != null)
            {
                // Instantiate the spawned object
                particleParent = Instantiate(particle, transform.position, Quaternion.identity) as GameObject;

                // Set the spawned object as a child of this player
                particleParent.transform.parent = transform;
            }
        }
        else
        {
            // Instantiate the particle
            particle = ObmeLorResources.Instance.Load("KillCoinConsumables/" + FAKE_COIN_PARTICLE_FILE_NAME) as GameObject;

            if (particle != null)
            {
                // Instantiate the spawned object
                particleParent = Instantiate(particle, transform.position, Quaternion.identity) as GameObject;

                // Set the spawned object as a child of this player
                particleParent.transform.parent = transform;
            }
        }

    }
    #endregion
}
