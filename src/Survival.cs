/*
 * Runs a challenge built on event objects that are spawned one at a time from the profiles listed
 * in an eventprofile entry. With no spawn index set, the event appears at the default enemy spawn
 * location; each death lowers the objective count and spawns the next profile in the list,
 * wrapping at the end, until the count reaches zero and the challenge is won. When SetSpawnIndex
 * has set an index, the event appears at that indexed location, its first death wins, and
 * IsComplete always returns true.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class Survival : QuantityBasedChallenge
{
    #region Fields

    public const string ENEMY_AMOUNT_PROPERTY = "enemyamount";
    public const string EVENT_PROFILE_PROPERTY = "eventprofile";

    private int _currentEventIndex;
    private float _minimumSpawnTime;
    private float _maximumSpawnTime;

    private EventBase _currentEventComponent;
    private List<EventProfile> _eventProfiles;

    /// <summary>
    /// A value below zero selects count mode; it is set through SetSpawnIndex, which must be called
    /// before StartChallenge for the location to be used.
    /// </summary>
    private int _spawnIndex =-1;


    #endregion

    #region Unity

    private void Awake()
    {
        _currentEventIndex = 0;
        _eventProfiles = new List<EventProfile>();
    }

    #endregion

    public void SetSpawnIndex(int index)
    {
        this._spawnIndex = index;
    }

    #region Public Functions

    public override void StartChallenge()
    {
        SetupSurvivalEvent();
        base.StartChallenge();
    }

    #endregion

    #region Private Functions

    private void SetupSurvivalEvent()
    {
        if (_eventProfiles.Count > 0)
        {
            Transform spawnPoint = null;

            if (_spawnIndex < 0)
            {
                spawnPoint = Level.Instance.GetMapObject(typeof(EnemySpawn));
            }
            else
            {
                spawnPoint = Level.Instance.GetMapObject(typeof(EnemySpawn), this._spawnIndex);
            }

            if (spawnPoint == null)
            {
                Logger.Error("Could not get an enemy or event spawn point to spawn survival event! For index: " + this._spawnIndex);
                return;
            }

            // The profile at _currentEventIndex is loaded from the Events resource folder, and
            // that index is passed to CreateObject.
            EventProfile profile = _eventProfiles[_currentEventIndex];
            GameObject eventObject = GameObjectManager.Instance.CreateObject(
                "Events/" + profile.PrefabName,
                spawnPoint.position,
                spawnPoint.rotation,
                profile.GameItemId,
                _currentEventIndex,
                true);

            _currentEventComponent = eventObject.GetComponent<EventBase>();
            // Only events with an EventBase component report deaths; without one, the challenge
            // never advances.
            if (_currentEventComponent != null)
                _currentEventComponent.EventDeath += HandleEventComponentDeath;
        }
        else
        {
            Logger.Error("No event profiles present! Cannot spawn an event!");
        }
    }

    private void HandleEventComponentDeath(GameObject obj)
    {
        // Ignores death notices unless the current event reports IsDead.
        if (_currentEventComponent != null && _currentEventComponent.IsDead)
        {
            //start again through the list of event profiles
            if (this._spawnIndex < 0)
            {
                _objectivesLeft--;
                CallProgressUpdatedEvent();

                if (_objectivesLeft > 0)
                {
                    // Cycles through the profiles: with 3 profiles, index 2 goes back to 0.
                    _currentEventIndex = (_currentEventIndex + 1) % _eventProfiles.Count;
                    SetupSurvivalEvent();
                }
                else if(!this._hasEnded)
                {
                    // Marked as ended before the win callback, so the win is reported once.
                    this._hasEnded = true;
                    CallWinCallback();
                }
            }
            else
            {
                // A single event at an indexed location wins outright on its death, without
                // touching the count.
                if (!this._hasEnded)
                {
                    CallWinCallback();
                }
            }

        }
    }

    #endregion

    #region Entry Data

    protected override void ReadDictionaryEntry(DictionaryEntry entry)
    {
        base.ReadDictionaryEntry(entry);

        switch ((string)entry.Key)
        {
            case EVENT_PROFILE_PROPERTY:
                if (entry.Value != null)
                {
                    // Ids are comma-separated and trimmed; ids missing from
                    // ProfileManager.Instance.Events are skipped, and the list order becomes the
                    // spawn order.
                    string[] ids = entry.Value.ToString().Split(',');
                    foreach (string id in ids)
                    {
                        EventProfile profile = null;
                        ProfileManager.Instance.Events.TryGetValue(id.Trim(), out profile);
                        if (profile != null) _eventProfiles.Add(profile);
                    }
                }
                break;
            case ENEMY_AMOUNT_PROPERTY:
                // Sets both counts only when the value parses.
                int? amount = ObmeLor.Common.Parsers.ParseInt(entry.Value);
                if (amount.HasValue)
                {
                    _objectivesLeft = amount.Value;
                    _totalObjectives = _objectivesLeft;
                }
                break;
            case "description":
                break;
        }
    }

    #endregion

    #region Private Functions

    protected override void CallLoseCallback()
    {
        base.CallLoseCallback();
    }

    public override bool IsComplete()
    {
        // Index mode reports complete at all times; otherwise the challenge is complete once no
        // objectives are left, as in the base class.
        return (this._spawnIndex >= 0?true:(this._objectivesLeft > 0?false:true));
    }

    #endregion
}
