/*
 * Starts an offline daily challenge game when this component wakes. It removes any existing local
 * player, sets the game state to StartGame and waits for level loading to finish. It then drops
 * any online Photon connection, switches to offline mode and loads the first challenge profile's
 * level.
 */
using System.Collections;
using ObmeLorEngine.Core.Enums;
using UnityEngine;

public class DailyChallengeInitializer : MonoBehaviour
{
	private void Awake()
	{
		StartCoroutine(SetupDailyChallengeRoutine());
	}

	private IEnumerator SetupDailyChallengeRoutine()
	{
		// Destroy old player if we've been here before.
		if (GameObjectManager.Instance.LocalPlayer != null)
		{
			GameObjectManager.Instance.DestroyGameObject(GameObjectManager.Instance.LocalPlayer, false);
		}

		BBLGameManager.Instance.GameState = GameState.StartGame;

		while (Application.isLoadingLevel)
		{
			yield return null;
		}

		// We'll just start a complete separate offline game.
		if (PhotonNetwork.connected && !PhotonNetwork.offlineMode)
		{
			// Subscribing before disconnecting lets setup continue once the disconnect completes.
			// The handler unsubscribes itself, so repeat visits don't stack handlers.
			PhotonConnectionManager.Instance.OnDisconnectedFromPhotonEvent += HandleDisconnectedFromPhoton;
			PhotonConnectionManager.Instance.DisconnectFromPhoton();
		}
		else
		{
			HandleDisconnectedFromPhoton();
		}
	}

	private void HandleDisconnectedFromPhoton()
	{
		PhotonConnectionManager.Instance.OnDisconnectedFromPhotonEvent -= HandleDisconnectedFromPhoton;

		PhotonConnectionManager.Instance.SetOfflineMode(true);

		// Without a daily challenge in the profile, offline mode is set but no level loads.
		if (ProfileManager.Instance.DailyChallenge != null)
		{
			GameMode gameMode = BBLGameManager.Instance.CreateGameMode(1, Enums.GameModeType.Challenge, false);
			
			gameMode.LoadLevel(ProfileManager.Instance.DailyChallenge.ChallengeProfiles[0].LevelName);
		}
	}
}
