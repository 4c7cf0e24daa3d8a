/*
 * Runs a challenge in which a set number of high-value targets must be killed while fodder enemies
 * spawn alongside them. SetupSpawners places spawner objects on a random subset of the map's spawn
 * locations and subscribes to enemy deaths. In each phase, StartSpawningEnemies opens a random
 * subset of those spawners, avoiding the previous phase's spawners where it can, and starts one
 * SpawningManager spawner for targets and one for fodder on them. When the target spawner
 * finishes, all spawning stops, and the next phase begins once no spawned enemy remains. Deaths
 * whose name contains a target profile's PrefabName lower the objective count until it reaches
 * zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class HighValue : QuantityBasedChallenge
{
    #region Fields

    private const string ENEMY_SPAWNER_PREFAB_NAME = "ChallengeEnemySpawner";

    /// <summary>
    /// Serves both as the chance to skip a map location in SetupSpawners and as the chance to drop
    /// a spawner when a phase's subset is picked.
    /// </summary>
    private const float REMOVE_SPAWNPOINT_CHANCE = 0.5f;
    /// <summary>
    /// Spawners are capped at 75% of the map locations, rounded down, but the cap is never below 2:
    /// 8 locations allow 6, and 2 locations allow 2.
    /// </summary>
    private const float MAXIMUM_SPAWNER_AMOUNT_PERCENT = 0.75f;
    private const int MINIMUM_AMOUNT_OF_SPAWNERS = 2;

    public const string TARGET_AMOUNT_PER_PHASE = "targetamountperphase";
    public const string HIGH_VALUE_TARGET_PROPERTY = "highvaluetargets";
    public const string FODDER_PROPERTY = "fodder";
    public const string KILL_AMOUNT_PROPERTY = "amount";
    public const string TARGET_MIN_PROPERTY = "targetminspawntime";
    public const string TARGET_MAX_PROPERTY = "targetmaxspawntime";
    public const string FODDER_MIN_PROPERTY = "fodderminspawntime";
    public const string FODDER_MAX_PROPERTY = "foddermaxspawntime";

    private int _targetAmountPerPhase;
    private float _targetMinSpawnTime = 0;
    private float _targetMaxSpawnTime = 0;
    private float _fodderMinSpawnTime = 0;
    private float _fodderMaxSpawnTime = 0;

    /// <summary>
    /// Set once the current phase's target spawner has finished; HandleEnemyKilled starts a new
    /// phase only while it is true.
    /// </summary>
    private bool _finishedSpawningHighValueTarget = false;

    private List<ChampionProfile> _highValueTargets;
    private List<ChampionProfile> _fodder;
    private List<SpawnPoint> _spawnPoints;
    /// <summary>
    /// The spawners opened for the current phase; they are closed again at the start of the next
    /// phase and on a win.
    /// </summary>
    private List<SpawnPoint> _activeSpawnPoints;

    #endregion

    #region Unity

    private void Awake()
    {
        _targetAmountPerPhase = 3;
        _fodder = new List<ChampionProfile>();
        _spawnPoints = new List<SpawnPoint>();
        _activeSpawnPoints = new List<SpawnPoint>();
        _highValueTargets = new List<ChampionProfile>();
    }

    #endregion

    #region Entry Data

    protected override void ReadDictionaryEntry(DictionaryEntry entry)
    {
        base.ReadDictionaryEntry(entry);

        // Keys are matched exactly, without lowercasing; 'description' is accepted silently, and
        // any other unmatched key logs a warning.
        switch ((string)entry.Key)
        {
            case HIGH_VALUE_TARGET_PROPERTY:
                _highValueTargets = LoadPlayerProfiles((string)entry.Value);
                break;
            case FODDER_PROPERTY:
                _fodder = LoadPlayerProfiles((string)entry.Value);
                break;
            case KILL_AMOUNT_PROPERTY:
                _objectivesLeft = ObmeLor.Common.Parsers.ParseInt(entry.Value).Value;
                _totalObjectives = _objectivesLeft;
                break;
            case TARGET_MIN_PROPERTY:
                _targetMinSpawnTime = ObmeLor.Common.Parsers.ParseFloat(entry.Value).Value;
                break;
            case TARGET_MAX_PROPERTY:
                _targetMaxSpawnTime = ObmeLor.Common.Parsers.ParseFloat(entry.Value).Value;
                break;
            case FODDER_MIN_PROPERTY:
                _fodderMinSpawnTime = ObmeLor.Common.Parsers.ParseFloat(entry.Value).Value;
                break;
            case FODDER_MAX_PROPERTY:
                _fodderMaxSpawnTime = ObmeLor.Common.Parsers.ParseFloat(entry.Value).Value;
                break;
            case TARGET_AMOUNT_PER_PHASE:
                _targetAmountPerPhase = ObmeLor.Common.Parsers.ParseInt(entry.Value).Value;
                break;
            case "description":
                break;
            default:
                Logger.Warning("Unknown entry property: " + entry.Key);
                break;
        }
    }

    #endregion

    #region Public Functions

    public override void StartChallenge()
    {
        base.StartChallenge();

        SetupSpawners();
        StartSpawningEnemies();
    }

    #endregion

    #region Private Functions

    private void SetupSpawners()
    {
        GameObject spawnerPrefab = ObmeLorResources.Instance.Load("Events/ChallengeEnemySpawner") as GameObject;
        List<Transform> spawnPoints = Level.Instance.GetMapObjects(typeof(EnemySpawn));
        // Falls back to event spawn locations only when no enemy spawn list is returned at all.
        spawnPoints = spawnPoints ?? Level.Instance.GetMapObjects(typeof(EventSpawn));

        List<Transform> objects = new List<Transform>();

        int maximumAmountOfSpawners = Mathf.Max((int)(spawnPoints.Count * MAXIMUM_SPAWNER_AMOUNT_PERCENT), MINIMUM_AMOUNT_OF_SPAWNERS);
        for (int i = 0; (i < spawnPoints.Count && _spawnPoints.Count < maximumAmountOfSpawners); i++)
        {
            // Each location is kept on a coin flip. Once only the last two locations remain and
            // fewer than two spawners exist, they are kept unconditionally, so with 8 locations
            // and none kept by index 5, indexes 6 and 7 are both taken.
            if ((UnityEngine.Random.value > REMOVE_SPAWNPOINT_CHANCE) ||
                (_spawnPoints.Count < MINIMUM_AMOUNT_OF_SPAWNERS && i >= (spawnPoints.Count - MINIMUM_AMOUNT_OF_SPAWNERS)))
            {
                GameObject spawnerObject = Instantiate(spawnerPrefab, spawnPoints[i].transform.position, spawnPoints[i].transform.rotation) as GameObject;

                if (spawnerObject != null)
                {
                    var spawnPoint = spawnerObject.GetComponent<SpawnPoint>();
                    objects.Add(spawnerObject.transform);

                    if (spawnPoint != null)
                    {
                        _spawnPoints.Add(spawnPoint);
                    }
                }
            }
        }

        SpawningManager.Instance.EnemyDiedCallback += HandleEnemyKilled;
    }

    /// <summary>
    /// Returns the spawners for a new phase. A lone spawner is always returned, and with none the
    /// list is empty; with two or more, the result keeps at least one spawner and never all of
    /// them.
    /// </summary>
    private List<SpawnPoint> SelectRandomSpawnPoints()
    {
        var activCopy = new List<SpawnPoint>();
        if (_spawnPoints.Count == 1)
        {
            activCopy.Add(_spawnPoints[0]);
        }
        else if (_spawnPoints.Count > 1)
        {
            activCopy.AddRange(_spawnPoints);

            // Drops the previous phase's spawners while more than one remains; for example, 4
            // spawners with A and B active last time leave C and D.
            foreach (SpawnPoint point in _activeSpawnPoints)
            {
                if (activCopy.Count > 1 && activCopy.Contains(point))
                {
                    activCopy.Remove(point);
                }
            }

            // Walking backwards keeps the indexes valid as items are removed; each remaining
            // spawner is dropped on a coin flip, stopping when one is left.
            for (int i = activCopy.Count - 1; i >= 0 && activCopy.Count > 1; i--)
            {
                if (UnityEngine.Random.value <= REMOVE_SPAWNPOINT_CHANCE)
                {
                    activCopy.Remove(activCopy[i]);
                }
            }

            // Only possible when nothing was removed above, as in the first phase; one random
            // spawner is dropped so that not every spawner is open.
            if (activCopy.Count == _spawnPoints.Count)
            {
                activCopy.RemoveAt(UnityEngine.Random.Range(0, activCopy.Count));
            }
        }

        return activCopy;
    }

    private void StartSpawningEnemies()
    {
        // Closes the previous phase's spawners before the empty check, so they are closed even
        // when no new phase can start.
        foreach (var point in _activeSpawnPoints)
        {
            point.StopAnimation();
            point.PlayAnimation(Enums.AnimationType.Close);
        }

        _finishedSpawningHighValueTarget = false;

        if (_spawnPoints.Count == 0)
        {
            Logger.Error("Cannot start spawning enemies.. no Spawn Points!");
            return;
        }

        _activeSpawnPoints = SelectRandomSpawnPoints();

        var activeCopy = new List<Transform>();

        foreach (SpawnPoint point in _activeSpawnPoints)
        {
            point.PlayAnimation(Enums.AnimationType.Open);
            point.PlayAnimation(Enums.AnimationType.Idle);
            activeCopy.Add(point.transform);
        }

        Spawner highValueSpawner = SpawningManager.Instance.StartSpawningRandomEnemies(_highValueTargets, _targetMinSpawnTime, _targetMaxSpawnTime, _targetAmountPerPhase, activeCopy);
        // Fodder uses -1 as its amount and has its own timing range; it is stopped along with
        // everything else when the target spawner finishes.
        SpawningManager.Instance.StartSpawningRandomEnemies(_fodder, _fodderMinSpawnTime, _fodderMaxSpawnTime, -1, activeCopy);

        // The finished handler is attached to the target spawner only, so that spawner alone
        // decides when the phase ends.
        highValueSpawner.OnFinishedSpawning += HandleHighValueFinishedSpawning;
    }

    private void HandleHighValueFinishedSpawning(Spawner obj)
    {
        _finishedSpawningHighValueTarget = true;
        SpawningManager.Instance.StopSpawning();

        // If enemies are still alive, the next phase waits until HandleEnemyKilled sees the count
        // reach zero.
        if (SpawningManager.Instance.SpawnedEnemyCount == 0 && _hasEnded == false)
        {
            StartSpawningEnemies();
        }
    }

    private void HandleEnemyKilled(DamageInfo info)
    {
        if (_hasEnded)
            return;

        Identification identification = IdManager.Instance.GetId(info.VictimId);
        if (identification != null)
        {
            foreach (ChampionProfile profile in _highValueTargets)
            {
                // Matching is by substring of the victim's name, and each matching profile lowers
                // the count once.
                if (identification.Name.Contains(profile.PrefabName))
                {
                    _objectivesLeft--;
                    this.CallProgressUpdatedEvent();

                    if (IsComplete())
                    {
                        _hasEnded = true;

                        SpawningManager.Instance.StopSpawning();
                        SpawningManager.Instance.ClearEnemies();
                        SpawningManager.Instance.EnemyDiedCallback -= HandleEnemyKilled;

                        CallWinCallback();
                    }
                }
            }
        }
        
        // Checked after every death, so the last remaining enemy of a finished phase starts the
        // next phase.
        if (SpawningManager.Instance.SpawnedEnemyCount == 0 && _finishedSpawningHighValueTarget && _hasEnded == false)
        {
            StartSpawningEnemies();
        }
    }

    /// <summary>
    /// Closes the phase's spawners before the base win handling.
    /// </summary>
    protected override void CallWinCallback()
    {
        foreach (var point in _activeSpawnPoints)
        {
            point.StopAnimation();
            point.PlayAnimation(Enums.AnimationType.Close);
        }

        base.CallWinCallback();
    }

    /// <summary>
    /// Stops listening for deaths after the base lose handling.
    /// </summary>
    protected override void CallLoseCallback()
    {
        base.CallLoseCallback();

        SpawningManager.Instance.EnemyDiedCallback -= HandleEnemyKilled;
    }

    #endregion
}
