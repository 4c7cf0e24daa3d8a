/*
 * Spawns kill coins above this object at random intervals while a match runs, and clears them when
 * the match ends. Enabling starts the spawn coroutine and disabling stops it, so the match-end and
 * match-start handlers control spawning just by toggling enabled. Every client runs the timer, but
 * only the master client creates coins and records them for cleanup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class KillCoinSpawner : MonoBehaviour
{
    private const string KILL_COIN_FILE_NAME = "KillCoin";


    private List<GameObject> _killCoinList;

    [SerializeField]
    private float _minimumCoinSpawnTime = 30f;

    [SerializeField]
    private float _maxmimumCoinSpawnTime = 60f;



    private void Awake()
    {
        _killCoinList = new List<GameObject>();

        // Keeps the delay at least one second and the maximum no lower than the minimum; for
        // example, 0 and 0.5 become 1 and 1.
        _minimumCoinSpawnTime = Mathf.Max(1, _minimumCoinSpawnTime);
        _maxmimumCoinSpawnTime = Mathf.Max(_minimumCoinSpawnTime, _maxmimumCoinSpawnTime);

        BBLGameManager.Instance.OnMatchEnded += HandleMatchEnd;
        BBLGameManager.Instance.OnStartMatch += HandleMatchStart;
    }

    private void HandleMatchEnd(Enums.TeamNumbers winningTeam)
    {
        // Stop spawning coins
        this.enabled = false;

        // Destroy all living kill coins
        if (_killCoinList != null)
        {
            foreach (GameObject killCoin in _killCoinList)
            {
                // Only coins added on this client while it was master client are in the list.
                GameObjectManager.Instance.DestroyGameObject(killCoin);
            }
            _killCoinList.Clear();
        }
    }

    private void HandleMatchStart()
    {
        // Start spawning coins again
        if (!this.enabled)
        {
            this.enabled = true;
        }
    }


    private void OnEnable()
    {
        StartCoroutine(SpawnKillCoinsRoutine());
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    private IEnumerator SpawnKillCoinsRoutine()
    {
        while (true)
        {
            // Wait some random amount of seconds before spawning the next coin
            yield return new WaitForSeconds(Random.Range(_minimumCoinSpawnTime, _maxmimumCoinSpawnTime));

            // Spawn one kill coin over the spawner
            if (PhotonNetwork.isMasterClient)
            {
                _killCoinList.Add(SpawnKillToken(transform.position));
            }
        }
    }

    public static GameObject SpawnKillToken(Vector3 position)
    {
        return GameObjectManager.Instance.CreateObject("KillCoinConsumables/" + KILL_COIN_FILE_NAME, position, Quaternion.identity, Vector3.zero, true);
    }

    private void OnDestroy()
    {
        // Unsubscribe from the manager's event
        BBLGameManager.Instance.OnMatchEnded -= HandleMatchEnd;
        BBLGameManager.Instance.OnStartMatch -= HandleMatchStart;
    }
}
