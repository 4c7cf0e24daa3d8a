/*
 * Runs a wave-based challenge in which lines of enemies walk along the level's enemy paths. Wave
 * definitions are parsed from dictionary entries before the challenge starts. StartChallenge keeps
 * only enemy paths, places an entry and an exit spawner at the ends of each, subscribes to enemy
 * deaths and starts a coroutine that plays the waves in a repeating cycle. Each wave starts one
 * spawning coroutine per listed path, and enemies that reach the exit trigger are destroyed and
 * counted as missed. Kills lower the objective count by the attacker's ChallengePoints, a wave
 * with no misses lowers it by its KillBonus, and reaching zero wins.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using UnityEngine;

public class CongaLine : QuantityBasedChallenge
{
    #region Sub-Classes

    /// <summary>
    /// Chooses how SpawnCongaLineEnemy picks a profile from CongaWave.Enemies; it is parsed from
    /// the enemyspawnorder value as an integer, 0 for LinearOrder and 1 for RandomOrder.
    /// </summary>
    public enum EnemySpawnOrder
    {
        LinearOrder,
        RandomOrder,
    }

    /// <summary>
    /// Settings for one wave, built by ReadWaveData from one dictionary entry; the constructor
    /// values are the defaults kept for any property the entry leaves out or fails to parse.
    /// </summary>
    public class CongaWave
    {
        public CongaWave()
        {
            PathIndexes = new List<int>();
            Enemies = new List<ChampionProfile>();
            SpawnOrder = EnemySpawnOrder.LinearOrder;
            MovementSpeed = 3.0f;
            SpawnRate = 1.0f;
            KillBonus = 100;
            Amount = 12;
        }

        #region Properties

        /// <summary>
        /// Positions in the filtered enemy-path list _levelPaths, not in the level's full path
        /// list; SpawnWave skips indexes at or past its end.
        /// </summary>
        public List<int> PathIndexes { get; set; }

        public List<ChampionProfile> Enemies { get; set; }

        public EnemySpawnOrder SpawnOrder { get; set; }

        /// <summary>
        /// Seconds each line coroutine waits before its first enemy, and also the time
        /// SpawnWavesRoutine waits before it starts checking whether the wave is over; the two
        /// waits run concurrently.
        /// </summary>
        public float Delay { get; set; }

        public float MovementSpeed { get; set; }

        /// <summary>
        /// Seconds between consecutive enemies of one line.
        /// </summary>
        public float SpawnRate { get; set; }

        public int KillBonus { get; set; }

        /// <summary>
        /// Enemies spawned per listed path, so a wave that lists two paths spawns twice this many.
        /// </summary>
        public int Amount { get; set; }

        #endregion
    }

    #endregion

    #region Fields

    private const string ENEMY_SPAWNER_PREFAB_NAME = "ChallengeEnemySpawner";
    private const string BONUS_TEXT_FORMAT = "BONUS! {0}";

    /// <summary>
    /// Keys are compared after lowercasing, and wave property keys also after trimming, so these
    /// values must stay lowercase to match.
    /// </summary>
    public const string POINT_AMOUNT_LABEL = "pointamount";
    public const string WAVE_LABEL = "wave";
    public const string ENEMY_PROFILES_LABEL = "enemies";
    public const string ENEMIES_PER_LINE = "enemiesperline";
    public const string ENEMY_SPAWN_ORDER = "enemyspawnorder";
    public const string ENEMY_MOVEMENT_SPEED = "enemymovementspeed";
    public const string SPAWN_RATE_LABEL = "spawnrate";
    public const string DELAY_LABEL = "delay";
    public const string KILL_BONUS_LABEL = "killbonus";

    /// <summary>
    /// A wave entry value has the form delay=2.5;spawnrate=0.5;wave=0,2, where ';' separates
    /// properties, '=' separates a key from its value and ',' separates path indexes.
    /// </summary>
    public const char PROPERTY_SPLIT_CHARACTER = '=';
    public const char SPAWNER_INDEX_SPLIT_CHARACTER = ',';
    public const char WAVE_PROPERTY_SPLIT_CHARACTER = ';';

    private List<global::CongaLine.CongaWave> _waves;
    private List<LevelPath> _levelPaths;

    /// <summary>
    /// Keyed by position in _levelPaths; each list holds the entry spawner at index 0 and the exit
    /// spawner at index 1.
    /// </summary>
    private Dictionary<int, List<SpawnPoint>> _spawners;

    private int _currentWaveIndex;
    /// <summary>
    /// Number of SpawnWaveRoutine coroutines still running; SpawnWavesRoutine waits for it to reach
    /// zero before it finishes a wave.
    /// </summary>
    private int _wavesCurrentlySpawning;
    /// <summary>
    /// Enemies spawned with an AIInput that have not yet been killed or removed at an exit; every
    /// death reported to HandleEnemyKilled decrements it.
    /// </summary>
    private int _activeEnemies;
    /// <summary>
    /// Enemies of the current wave that reached an exit trigger; it is reset at the start of each
    /// wave and decides whether the bonus is given.
    /// </summary>
    private int _missedEnemies;

    #endregion

    #region Unity

    private void Awake()
    {
        _waves = new List<CongaWave>();
        _spawners = new Dictionary<int, List<SpawnPoint>>();

        _wavesCurrentlySpawning = 0;
        _activeEnemies = 0;

        // Default target, replaced when a pointamount entry parses.
        _objectivesLeft = 250;
        _totalObjectives = 250;
    }

    #endregion

    #region Public Functions

    public override void StartChallenge()
    {
        _currentWaveIndex = 0;

        PathObjectManager pathManager =
            (PathObjectManager)Level.Instance.LevelPart.GetManager(typeof(PathObject));

        _levelPaths = pathManager.Paths;
        // Filtering happens before SetupSpawners, so the path indexes in the wave data and the
        // _spawners keys both refer to this filtered order.
        _levelPaths.RemoveAll(p => p.TypeOfPath != Enums.PathType.Enemy);
        
        SetupSpawners();

        // Subscribed before spawning starts; it is removed again in HandleChallengeComplete and in
        // CallLoseCallback.
        SpawningManager.Instance.EnemyDiedCallback += HandleEnemyKilled;

        SpawnCongaLines();

        base.StartChallenge();
    }

    #endregion

    #region Private Functions

    private void SetupSpawners()
    {
        GameObject spawnerPrefab = ObmeLorResources.Instance.Load("Events/ChallengeEnemySpawner") as GameObject;
        
        // Create a start and end spawner for each path.
        
        foreach (LevelPath path in _levelPaths)
        {
            Transform start = path.StartingPoint;
            // The exit spawner sits on the last point of the path, where its trigger catches
            // arriving enemies.
            Transform end = path.Points[path.Points.Count - 1];

            GameObject startSpawner = Instantiate(spawnerPrefab, start.transform.position, start.transform.rotation) as GameObject;
            GameObject endSpawner = Instantiate(spawnerPrefab, end.transform.position, end.transform.rotation) as GameObject;

            if (startSpawner != null && endSpawner != null)
            {
                var spawnPoints = new List<SpawnPoint>();

                var startPoint = startSpawner.GetComponent<SpawnPoint>();
                var endPoint = endSpawner.GetComponent<SpawnPoint>();

                if (startPoint != null && endPoint != null)
                {
                    spawnPoints.Add(startPoint);
                    spawnPoints.Add(endPoint);
                    // A path gets a _spawners entry only when both instances carry a SpawnPoint; a
                    // path without an entry still spawns enemies, but it has no spawner animations
                    // and no exit trigger.
                    _spawners.Add(_levelPaths.IndexOf(path), spawnPoints);
                }
            }
        }
    }

    /// <summary>
    /// Called by the exit spawner's trigger. Objects without an AIInput are ignored; an enemy is
    /// destroyed here and the counters are adjusted directly, giving one fewer active enemy and one
    /// more miss.
    /// </summary>
    private void HandleEnemyExitTrigger(Collider otherCollider, SpawnPoint endSpawner)
    {
        AIInput input = otherCollider.gameObject.GetComponent<AIInput>();
        if (input != null)
        {
            GameObjectManager.Instance.DestroyGameObject(otherCollider.gameObject);
            _activeEnemies--;
            _missedEnemies++;

            if (endSpawner != null)
            {
                endSpawner.PlaySpawnAnimation();
            }
        }
    }

    #region Spawning

    /// <summary>
    /// Needs at least one parsed wave, because SpawnWavesRoutine takes the wave index modulo the
    /// wave count.
    /// </summary>
    private void SpawnCongaLines()
    {
        if (_waves.Count > 0)
        {
            StartCoroutine(SpawnWavesRoutine());
        }
        else
        {
            Logger.Error("Failed to spawn waves, there is no wave data loaded.");
        }
    }

    private IEnumerator SpawnWavesRoutine()
    {
        while (IsComplete() == false)
        {
            _missedEnemies = 0;

            // Cycles through the waves: with 3 waves the index runs 0, 1, 2, and then 3 % 3 = 0
            // again, until the objectives run out.
            _currentWaveIndex = _currentWaveIndex % _waves.Count;

            // SpawnWaveRoutine increments _wavesCurrentlySpawning before its first yield, and
            // StartCoroutine runs it that far at once, so the counter is already nonzero when the
            // wait loop below starts.
            SpawnWave(_waves[_currentWaveIndex]);

            yield return new WaitForSeconds(_waves[_currentWaveIndex].Delay);
            yield return null;

            // The wave ends only when every line coroutine has closed its spawners and no spawned
            // enemy is left alive.
            while (_wavesCurrentlySpawning > 0 || _activeEnemies > 0)
            {
                yield return null;
            }

            // No enemy reached an exit, so the wave's KillBonus is taken off the remaining
            // objectives and clamped at zero; for example, 150 left with a bonus of 100 leaves 50.
            if (_missedEnemies == 0)
            {
                // Achieved a bonus
                BBLGameManager.Instance.MakeAnnouncement(string.Format(BONUS_TEXT_FORMAT, _waves[_currentWaveIndex].KillBonus));
                _objectivesLeft = Mathf.Max(0, _objectivesLeft - _waves[_currentWaveIndex].KillBonus);
                CallProgressUpdatedEvent();
            }

            _currentWaveIndex++;
            yield return null;
        }

        // Reached when a bonus brings the objectives to zero. When a kill does it instead,
        // HandleEnemyKilled stops this coroutine first, so completion is not handled twice.
        if (IsComplete())
        {
            HandleChallengeComplete();
        }
    }

    /// <summary>
    /// Starts one concurrent line per listed path index; indexes beyond the filtered path list
    /// spawn nothing.
    /// </summary>
    private void SpawnWave(CongaWave wave)
    {
        foreach (int index in wave.PathIndexes)
        {
            if (_levelPaths.Count > index)
            {
                StartCoroutine(SpawnWaveRoutine(wave, _levelPaths[index]));
            }
        }
    }

    private IEnumerator SpawnWaveRoutine(CongaWave wave, LevelPath path)
    {
        _wavesCurrentlySpawning++;

        List<SpawnPoint> spawnPoints = null;
        TriggerHandler exitTriggerHandler = null;

        // Opens both spawners and adds a sphere trigger to the exit spawner; the delegate captures
        // spawnPoints, so the exit's own SpawnPoint plays the animation when an enemy arrives.
        if (_spawners.TryGetValue(_levelPaths.IndexOf(path), out spawnPoints) && spawnPoints.Count > 1)
        {
            spawnPoints[0].StopAnimation();
            spawnPoints[1].StopAnimation();
            spawnPoints[0].PlayAnimation(Enums.AnimationType.Open);
            spawnPoints[1].PlayAnimation(Enums.AnimationType.Open);

            exitTriggerHandler = spawnPoints[1].gameObject.AddComponent<TriggerHandler>();
            exitTriggerHandler.AddCollider(Enums.ColliderTypes.Sphere);
            exitTriggerHandler.TriggerEnter += delegate(Collider obj) { HandleEnemyExitTrigger(obj, spawnPoints[1]); };
        }

        yield return new WaitForSeconds(wave.Delay);

        int spawnedEnemyIndex = 0;
        // Spawns wave.Amount enemies and waits SpawnRate seconds after each one; with the defaults
        // of 12 and 1.0, this takes about 12 seconds after the delay.
        while (spawnedEnemyIndex < wave.Amount)
        {
            SpawnCongaLineEnemy(wave, path, spawnedEnemyIndex);
            yield return new WaitForSeconds(wave.SpawnRate);
            spawnedEnemyIndex++;
        }

        yield return new WaitForSeconds(1.0f);

        // The entry closes once spawning ends, but the exit stays open with its trigger attached
        // until no active enemy remains on any line, plus one more second.
        if (spawnPoints != null && spawnPoints.Count > 1)
        {
            spawnPoints[0].StopAnimation();
            spawnPoints[0].PlayAnimation(Enums.AnimationType.Close);

            while (_activeEnemies > 0)
            {
                yield return null;
            }

            yield return new WaitForSeconds(1.0f);

            spawnPoints[1].StopAnimation();
            spawnPoints[1].PlayAnimation(Enums.AnimationType.Close);

            Destroy(exitTriggerHandler);
        }

        _wavesCurrentlySpawning--;
    }

    private void SpawnCongaLineEnemy(CongaWave wave, LevelPath path, int enemySpawnIndex)
    {
        ChampionProfile enemyProfile = null;
        switch (wave.SpawnOrder)
        {
            case EnemySpawnOrder.LinearOrder:
                // Linear order cycles through the profiles by spawn index: with profiles A, B and
                // C, the fifth enemy (index 4) is B.
                enemyProfile = wave.Enemies[enemySpawnIndex % wave.Enemies.Count];
                break;
            case EnemySpawnOrder.RandomOrder:
                // The integer overload of Random.Range excludes the upper bound, so every valid
                // profile index can be picked.
                enemyProfile = wave.Enemies[UnityEngine.Random.Range(0, wave.Enemies.Count)];
                break;
        }

        // A spawn order that matches neither case leaves no profile, so nothing is spawned for
        // that slot.
        if (enemyProfile != null)
        {
            List<SpawnPoint> spawnPoints = null;

            if (_spawners.TryGetValue(_levelPaths.IndexOf(path), out spawnPoints) && spawnPoints.Count > 0)
            {
                spawnPoints[0].PlaySpawnAnimation();
            }

            GameObject enemyObject = SpawningManager.Instance.SpawnEnemy(
                enemyProfile,
                path.StartingPoint.position,
                path.StartingPoint.rotation);

            if (enemyObject != null)
            {
                AIInput input = enemyObject.GetComponent<AIInput>();
                // Only enemies with an AIInput are sent along the path and counted in
                // _activeEnemies.
                if (input != null)
                {
                    input.FollowLevelPath(path, wave.MovementSpeed);
                    _activeEnemies++;
                }
            }
        }
    }

    #endregion

    #region Reading Data

    protected override void ReadDictionaryEntry(DictionaryEntry entry)
    {
        base.ReadDictionaryEntry(entry);

        // The test is case-sensitive and matches any key that contains 'wave', so each such key,
        // for example wave1 and wave2, adds one wave in the order the entries are read.
        if (entry.Key.ToString().Contains(WAVE_LABEL))
        {
            // Data is split by ';'
            ReadWaveData(entry.Value.ToString());
        }
        else
        {
            switch (entry.Key.ToString().ToLower())
            {
                case POINT_AMOUNT_LABEL:
                    int pointQuantity = 0;
                    if (int.TryParse(entry.Value.ToString(), out pointQuantity))
                    {
                        _objectivesLeft = pointQuantity;
                        _totalObjectives = pointQuantity;
                    }
                    break;
            }
        }
    }

    private void ReadWaveData(string entryValue)
    {
        CongaWave wave = new CongaWave();

        string[] waveProperties = entryValue.Split(WAVE_PROPERTY_SPLIT_CHARACTER);
        foreach (string property in waveProperties)
        {
            string[] splitProperty = property.Split(PROPERTY_SPLIT_CHARACTER);

            // Properties without '=' are skipped; for 'a=b=c', only 'b' is used as the value.
            if (splitProperty.Length > 1)
                ReadWaveDataEntry(wave, splitProperty[0], splitProperty[1]);
        }

        // The wave is added even when no property parsed; it then has no paths or enemies and
        // keeps the constructor defaults.
        _waves.Add(wave);
    }

    private void ReadWaveDataEntry(CongaWave wave, string key, string value)
    {
        // Float values use the invariant culture, so '2.5' parses whatever the device locale is,
        // while integer values use TryParse's default culture. A value that fails to parse leaves
        // the wave's current setting.
        switch (key.Trim().ToLower())
        {
            case ENEMY_PROFILES_LABEL:
                wave.Enemies = LoadPlayerProfiles(value);
                break;
            case DELAY_LABEL:
                float delay = 3f;
                if (float.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out delay))
                    wave.Delay = delay;
                break;
            case ENEMIES_PER_LINE:
                int amount = 0;
                if (int.TryParse(value, out amount))
                    wave.Amount = amount;
                break;
            case ENEMY_MOVEMENT_SPEED:
                float enemyMovementSpeed = 3f;
                if (float.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out enemyMovementSpeed))
                    wave.MovementSpeed = enemyMovementSpeed;
                break;
            case SPAWN_RATE_LABEL:
                float spawnRate = 1f;
                if (float.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out spawnRate))
                    wave.SpawnRate = spawnRate;
                break;
            case KILL_BONUS_LABEL:
                int bonus = 0;
                if (int.TryParse(value, out bonus))
                    wave.KillBonus = bonus;
                break;
            case ENEMY_SPAWN_ORDER:
                int enemySpawnOrder = 0;
                if (int.TryParse(value, out enemySpawnOrder))
                    wave.SpawnOrder = (EnemySpawnOrder)enemySpawnOrder;
                else
                    Logger.Debug("Failed to parse CongaLine enemy order.");
                break;
            // Inside a wave entry, 'wave' lists path indexes; entries that don't parse are skipped
            // and duplicates are kept once, so '0, 2,2,x' gives [0, 2].
            case WAVE_LABEL:
                string[] indexes = value.Split(SPAWNER_INDEX_SPLIT_CHARACTER);
                if (indexes.Length > 0)
                {
                    foreach (string index in indexes)
                    {
                        int waveIndex = 0;
                        if (int.TryParse(index.Trim(), out waveIndex))
                            if (wave.PathIndexes.Contains(waveIndex) == false)
                                wave.PathIndexes.Add(waveIndex);
                    }
                }
                break;
        }
    }

    #endregion

    #region Game State

    /// <summary>
    /// Every death reported by SpawningManager lowers _activeEnemies. Points come from the
    /// attacker's AIInput.ChallengePoints and are clamped at zero; an attacker without an AIInput
    /// awards nothing, but progress is still reported.
    /// </summary>
    private void HandleEnemyKilled(DamageInfo info)
    {
        _activeEnemies--;

        GameObject attacker = GameObjectManager.Instance.Players[info.AttackerId];

        if (attacker != null)
        {
            AIInput attackerInput = attacker.GetComponent<AIInput>();
            if (attackerInput != null)
            {
                _objectivesLeft = Mathf.Max(0, _objectivesLeft - attackerInput.ChallengePoints);
            }
        }

        CallProgressUpdatedEvent();

        if (IsComplete())
        {
            // Stops the wave and line routines; the challenge timer runs on until ChallengeMode stops
            // it at the checkpoint, as for the other challenges.
            StopAllCoroutines();
            StartCoroutine(ChallengeTimer());
            HandleChallengeComplete();
        }
    }

    /// <summary>
    /// Shared by both win paths: it stops listening for deaths, removes the remaining enemies and
    /// reports the win.
    /// </summary>
    private void HandleChallengeComplete()
    {
        SpawningManager.Instance.EnemyDiedCallback -= HandleEnemyKilled;
        SpawningManager.Instance.ClearEnemies();

        CallWinCallback();
    }

    /// <summary>
    /// Unsubscribes after the base lose handling, so later deaths no longer change the count.
    /// </summary>
    protected override void CallLoseCallback()
    {
        base.CallLoseCallback();

        SpawningManager.Instance.EnemyDiedCallback -= HandleEnemyKilled;
    }

    #endregion

    #endregion
}
