/*
 * Base scene behaviour for an arena. On Start it switches Photon to offline mode when not
 * connected and starts its music and ambient loops; a frame later it spawns the local player and
 * sets up the current game mode. Subclasses hook in by overriding Start or
 * DelayedInitializeCompleted, and can call SpawnEnemies to start timed enemy spawning from the
 * configured profile labels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// ReSharper disable once CheckNamespace
public class Arena : MonoBehaviour
{
    [SerializeField]
    private AudioClip _musicAudioClip;

    [SerializeField]
    private AudioClip _ambientAudioClip;

    [SerializeField]
    private List<string> _enemyProfileLabels;

    [SerializeField]
    private float _musicVolumeScale = 1; 

    [SerializeField]
    private float _ambientAudioVolumeScale = 0.5f; 

    [SerializeField]
    private float _minimumSecondsBetweenSpawn = 10f;

    [SerializeField]
    private float _maximumSecondsBetweenSpawn = 20f;

	protected virtual void Start()
	{
		if (!PhotonNetwork.connected)
		{
			PhotonConnectionManager.Instance.SetOfflineMode(true);
		}

	    StartCoroutine(DelayedInitialize());

		PlayMusicAudio();
		PlayAmbientAudio();
	}

    /// <summary>
    /// Runs one frame after Start. The player is spawned before the game mode is set up, and
    /// DelayedInitializeCompleted is called last so overrides see both done.
    /// </summary>
    private IEnumerator DelayedInitialize()
    {
		// Do one frame delay (for objects to initialize correctly)
		yield return null;

	    SpawningManager.Instance.SpawnPlayer(GameObjectManager.Instance.CreateLocalPlayer(), true);

        SetupCurrentGameMode();

        DelayedInitializeCompleted();
    }

    protected virtual void DelayedInitializeCompleted()
    {
    }

    /// <summary>
    /// Only capture the flag and training get setup; any other mode does nothing here.
    /// </summary>
    protected void SetupCurrentGameMode()
    {
        if (BBLGameManager.Instance.CurrentGameModeType == Enums.GameModeType.CaptureTheFlag)
        {
            SetupCaptureTheFlag();
        }
        else if (BBLGameManager.Instance.CurrentGameModeType == Enums.GameModeType.Training)
        {
            SpawningManager.Instance.SpawnTargets();
        }
    }

    protected void SetupCaptureTheFlag()
    {
        BBLGameManager.Instance.SetupLevel();
    }

	protected void PlayAmbientAudio()
	{
		if(_ambientAudioClip != null)
		{
			AudioManager.Instance.PlayAmbientLoop(_ambientAudioClip, _ambientAudioVolumeScale);
		}
	}

	protected void PlayMusicAudio()
	{
		if(_musicAudioClip != null)
		{
			AudioManager.Instance.PlayMusic(_musicAudioClip, _musicVolumeScale);
		}
	}

	protected virtual void OnDestroy()
	{
		// iTweenPath.paths is reached through the type, so it outlives this arena unless cleared
		// here when the arena is destroyed.
		iTweenPath.paths.Clear();
	}

	protected void SpawnEnemies()
	{
        if (BBLGameManager.Instance.CurrentGameModeType == Enums.GameModeType.Training)
        {
            return;
        }

        List<ChampionProfile> chosenEnemies = new List<ChampionProfile>();
        
		foreach (string label in _enemyProfileLabels)
		{
			ChampionProfile enemyProfile = ProfileManager.Instance.GetEnemyProfile(label);
			if (enemyProfile != null)
			{
				chosenEnemies.Add(enemyProfile);
			}
		}

		// Profiles are looked up on every client, but only the master client starts spawning, and
		// an empty result just logs a warning.
		if (PhotonNetwork.isMasterClient)
		{
			if (chosenEnemies.Count == 0)
			{
				Logger.Warning("Enemy Profiles could not be loaded!");
			}
			else
			{
				int maximumNumberOfSpawnedEnemies = -1; // Unlimited

				SpawningManager.Instance.StartSpawningRandomEnemies(chosenEnemies,
					_minimumSecondsBetweenSpawn, _maximumSecondsBetweenSpawn, maximumNumberOfSpawnedEnemies);
			}
		}
	}
}
