using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// GameObject representing the Token Bandit... which doesn't outright steal or do anything as of yet...
/// </summary>
public class TokenBanditEvent : EventBase
{
    #region Private Constants

    // The event will be in effect for this amount of seconds before disappearing...
    private const float EVENT_TIME_SECONDS = 20f;

    #endregion Private Constants

    /// <summary>
    /// Used to setup the event, as well as start it...
    /// </summary>
    protected override void EventSetup()
    {
        // With no profile no enemies spawn, but the event still ends after its timer.
        if (Profile != null)
        {
            List<ChampionProfile> enemyChamps = new List<ChampionProfile>();
            foreach (string championType in Profile.SmallEnemies.Concat(Profile.BigEnemies))
            {
                ChampionProfile enemyChamp = ProfileManager.Instance.GetEnemyProfile(championType);
                if (enemyChamp != null)
                {
                    enemyChamps.Add(enemyChamp);
                }
            }
            if (enemyChamps.Count > 0)
            {
                List<Transform> spawners = new List<Transform>();
                if (Level.Instance != null)
                {
                    List<Transform> spawnerObjects = Level.Instance.GetMapObjects(typeof(EventSpawn));
                    foreach (Transform tran in spawnerObjects)
                    {
                        // Each map spawn point is picked with about half odds until BigEnemyAmount
                        // is reached, so fewer may be picked.
                        if (Random.value > 0.5f)
                        {
                            spawners.Add(tran);

                            if (spawners.Count >= Profile.BigEnemyAmount)
                            {
                                break;
                            }
                        }
                    }
                }

                // If no spawn point was picked, one enemy spawns at the event's own position.
                if (spawners.Count == 0)
                {
                    spawners.Add(transform);
                }
                foreach (Transform spawner in spawners)
                {
                    CreateEnemy(enemyChamps[Random.Range(0, enemyChamps.Count)], spawner);
                }
            }
        }

        // The timer only destroys the event object; enemies already created are not removed by it.
        StartCoroutine(EndEvent());
    }

    /// <summary>
    /// Waits for the event duration, then destroys the event
    /// </summary>
    private IEnumerator EndEvent()
    {
        yield return new WaitForSeconds(EVENT_TIME_SECONDS);

        GameObjectManager.Instance.DestroyGameObject(gameObject, false);
    }

    /// <summary>
    /// Creates an enemy to run around the map as a gimmic
    /// </summary>
    /// <param name="profile">Champion profile of the enemy</param>
    /// <param name="targetTransform">Target to spawn the object at</param>
    private void CreateEnemy(ChampionProfile profile, Transform targetTransform)
    {
        // Every client runs setup, but only the view owner creates enemies, so each is made once.
        if (_photonView.isMine)
        {
            GameObjectManager.Instance.CreateEnemy(profile, 1,
                                                      targetTransform.position,
                                                      targetTransform.rotation);
        }
    }
}
