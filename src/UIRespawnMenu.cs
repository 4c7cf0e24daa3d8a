/*
 * Respawn countdown popup. ShowRespawnMenu disables the in-game settings and stores the killer id.
 * It instantiates the prefab once and reactivates that instance afterwards. Each OnEnable
 * subscribes to match end, refreshes the score, resets the timer, shows killer info and enables
 * the death camera; OnDisable undoes the subscription and the camera.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIRespawnMenu : UIBaseComponentController
{
	private const string RESPAWN_MENU_PREFAB_NAME = "UI_RespawnPopUp";
	private const string GO_TEXT = "GO";
	
	[SerializeField]
	private float _secondsUntilRespawn = 10f;

	[SerializeField]
	private Text _respawnTimeLabel;

	[SerializeField]
	private ActionReportKillerInfoMenu _actionReportKillerInfo;
	
	private static int _lastKillerId;
	private static PhotonPlayer _killerPhotonPlayer;
	private static GameObject _respawnMenu;
	
	public static float ModifiedRespawnSeconds
	{
		get;
		set;
	}
	
	private float _currentRespawnTimeLeft;

	public static void ShowRespawnMenu(int lastKillerId = 0)
	{
		UIInGameSettings.Disable();
		
		_lastKillerId = lastKillerId;
		
		if (_respawnMenu == null)
		{
			GameObject respawnMenuPrefab = ObmeLorResources.Instance.Load<GameObject>("GUI/UI_RespawnPopUp");

			if (respawnMenuPrefab != null)
			{
				// Spawned at -10000 on every axis.
				_respawnMenu = Instantiate(respawnMenuPrefab, Vector3.one * -10000, Quaternion.identity) as GameObject;
			}
			else
			{
				Logger.Error(string.Format("Could not load respawn menu prefab: {0}", "GUI/" + RESPAWN_MENU_PREFAB_NAME));
			}
		}
		else
		{
			_respawnMenu.TrySetActive(true);
		}
	}
	
	void OnEnable()
	{
		BBLGameManager.Instance.OnMatchEnded += HandleMatchEnded;
		BBLGameManager.Instance.UpdateCurrentScore();
		
		// The base plus the modifier, for example 10 + 5 gives 15 seconds.
		_currentRespawnTimeLeft = _secondsUntilRespawn + ModifiedRespawnSeconds;
		TryShowKillerInfo();
		
		CameraManager.Instance.DeathCamera.enabled = true;
	}
	
	private Identification GetKillerId()
	{
		Identification killerIdComponent = null;
		// Searches the Photon players for a matching id and stores the matching player as a side
		// effect for Populate. Returns null when none matches.
		foreach (var p in PhotonNetwork.playerList)
		{
			killerIdComponent = IdManager.Instance.GetPlayerId(p.ID);
			if (killerIdComponent != null &&
			    killerIdComponent.UniqueId == _lastKillerId)
			{
				_killerPhotonPlayer = p;
				return killerIdComponent;
			}
		}
		
		return null;
	}
	
	private void TryShowKillerInfo()
	{
		var killerId = GetKillerId();
		
		if (_actionReportKillerInfo != null && 
		    killerId != null &&
		    killerId.OwnerGameObject != null)
		{
			_actionReportKillerInfo.Populate(killerId, _killerPhotonPlayer);
		}
		else
		{
			_actionReportKillerInfo.HideKillerInfo();
		}
	}

	void OnDisable()
	{
		BBLGameManager.Instance.OnMatchEnded -= HandleMatchEnded;
		if (CameraManager.Instance.DeathCamera != null)
		{
			CameraManager.Instance.DeathCamera.enabled = false;
		}
	}

	void Update()
	{
		UpdateRespawnTimer();
	}

	private void UpdateRespawnTimer()
	{
		if (_currentRespawnTimeLeft > 0f)
		{
			// Clamped at 0. The first frame that sees 0 calls the respawn.
			_currentRespawnTimeLeft = Mathf.Max(0f, _currentRespawnTimeLeft - Time.deltaTime);
		}
		else
		{
			HandleRespawnButtonPressed(0);
		}

		// Rounded seconds are shown, so 2.4 shows "2" and 0.4 shows "0"; only exactly 0 shows GO.
		_respawnTimeLabel.text = _currentRespawnTimeLeft > 0f ? Mathf.Round(_currentRespawnTimeLeft).ToString() : GO_TEXT;
	}

	private void HandleMatchEnded(Enums.TeamNumbers winningTeam)
	{
		// Hiding triggers OnDisable, which unsubscribes and turns off the death camera.
		gameObject.TrySetActive(false);
	}

	private void HandleRespawnButtonPressed(int id)
	{
		if (_currentRespawnTimeLeft <= 0)
		{
			GameObjectManager.Instance.LocalPlayerComponent.Respawn();
			gameObject.TrySetActive(false);
		}
	}
}
