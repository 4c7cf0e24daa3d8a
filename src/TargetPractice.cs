/*
 * Runs a challenge of destroying targets placed along the level's paths. Entries set how many
 * targets to place, which prefabs to draw them from and how much time each destroyed target adds.
 * StartChallenge places one randomly chosen prefab per path, up to the configured number, and sets
 * both counts to the number actually placed. Each reported death then lowers the count and extends
 * _duration, and the last one wins.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TargetPractice : QuantityBasedChallenge
{    
    #region Entry Data

    public const string TARGET_NUMBER_PROPERTY = "targetnumber";
    public const string OBJECT_PREFAB_PROPERTY = "targetobjects";
    public const string OBJECT_TIME_AMOUNT = "targettime";

    private float _timeToAward;
    private List<GameObject> _objectPrefabs;

    #endregion

    #region Unity

    private void Awake()
    {
        _timeToAward = 0.0f;
        _objectivesLeft = 0;
        _totalObjectives = 0;
        _objectPrefabs = new List<GameObject>();
    }

    #endregion

    #region Public Functions

    public override void StartChallenge()
    {
        base.StartChallenge();

        // Subscribed before the checks below, so it stays subscribed even when placement is
        // skipped.
        SpawningManager.Instance.EnemyDiedCallback += HandleTargetDestroyed;

        int active = 0;
        
        // With no paths, both counts become zero and nothing is placed.
        if (Level.Instance.GetMapObjects(typeof(PathObject)) == null)
        {
            _objectivesLeft = 0;
            _totalObjectives = 0;

            Logger.Error("Level Paths were null. Did you set up your level component properly?");
            return;
        }

        if (_objectPrefabs.Count == 0)
        {
            Logger.Error("No Prefab selected for targets!");
            return;
        }

        PathObjectManager pathManager =
            (PathObjectManager)Level.Instance.LevelPart.GetManager(typeof(PathObject));

        // If no target number is specified, place an object wherever possible:
        foreach (LevelPath path in pathManager.Paths)
        {
            // A target number of 0, the Awake default, means one target on every path; otherwise
            // placement stops at that number, so 3 requested over 5 paths places 3, while 10
            // requested places 5.
            if (active < _objectivesLeft || _objectivesLeft == 0)
            {
                SpawningManager.Instance.SpawnEnemyAtPath(_objectPrefabs[UnityEngine.Random.Range(0,_objectPrefabs.Count)], path);
                active++;
            }
        }

        // The counts reflect what was placed, so progress never asks for more targets than exist.
        _objectivesLeft = active;
        _totalObjectives = _objectivesLeft;
    }

    #endregion

    #region Private Functions

    protected override void ReadDictionaryEntry(DictionaryEntry entry)
    {
        base.ReadDictionaryEntry(entry);

        switch ((string)entry.Key)
        {
            case TARGET_NUMBER_PROPERTY:
                int? value = ObmeLor.Common.Parsers.ParseInt(entry.Value);
                if (value.HasValue)
                {
                    _objectivesLeft = value.Value;
                    _totalObjectives = _objectivesLeft;
                }
                break;
            case OBJECT_TIME_AMOUNT:
                float? bonus = ObmeLor.Common.Parsers.ParseFloat(entry.Value);
                if (bonus.HasValue)
                {
                    _timeToAward = bonus.Value;
                }
                break;
            case OBJECT_PREFAB_PROPERTY:
                // Names are not trimmed, and names that load no prefab from Characters are
                // skipped.
                string[] names = ((string)entry.Value).Split(',');

                foreach (string name in names)
                {
                    GameObject prefab = ObmeLorResources.Instance.Load("Characters/" + name) as GameObject;
                    if (prefab != null)
                    {
                        _objectPrefabs.Add(prefab);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Counts every death reported by SpawningManager as a destroyed target.
    /// </summary>
    private void HandleTargetDestroyed(DamageInfo info)
    {
        _objectivesLeft--;
        this.CallProgressUpdatedEvent();
        // Each destruction adds _timeToAward, read from the targettime entry, to _duration.
        _duration += _timeToAward;

        if (this.IsComplete())
        {
            // Unsubscribes on a win, so later deaths no longer count.
            SpawningManager.Instance.EnemyDiedCallback -= HandleTargetDestroyed;

            this.CallWinCallback();
        }
    }

    protected override void CallLoseCallback()
    {
        base.CallLoseCallback();

        SpawningManager.Instance.EnemyDiedCallback -= HandleTargetDestroyed;
    }

    #endregion
}
