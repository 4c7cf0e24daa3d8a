/*
 * Cooperative timed mode for the local player and a partner, with everyone on team 1. It waits for
 * the level, spawns the player, and flags "HitEntrance" when the player passes into the next
 * section. Once the master sees that flag on every player, it starts the shared countdown and four
 * Survival challenges, and rebuilds each one ten seconds after it is won. The match ends through
 * EndMatchRPC, sent to all clients, when the countdown runs out or both players are dead. Scores
 * and kills travel as Photon custom properties and are merged into the remaining player's when
 * someone disconnects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class WeeklyChallengeMode : GameMode
{
	private const string AAR_PREFAB = "WeeklyChallengeAAR";

	private const string CHALLENGE_MUSIC = "BB0_Arcade_TempleComplex";
	private const string TIME_LEFT_WARNING = " Seconds left!";

	private const string UPDATE_SCORE_RPC = "UpdateScoreRPC";
	private const string END_MATCH_RPC = "EndMatchRPC";
	private const string PLAYER_DIED_RPC = "PlayerDiedRPC";

	private const float HURRY_PITCH_VALUE = 1.25f;
	private const float NORMAL_PITCH_VALUE = 1;

	private const float SECONDS_TO_WAIT_TO_RESPAWN = 10;

	private ChallengeProfile _challengeProfile;
	private bool _hasStarted;
	private float _timeLeft;
	private bool _remotePlayerDied;
	private bool _localPlayerDied;

	/// <summary>
	/// Number of challenge slots SetupChallenges fills, each a Survival challenge whose spawn index
	/// is its slot number.
	/// </summary>
	private int _challengesToSpawn = 4;

	private List<ChallengeBase> _challenges = new List<ChallengeBase>();

	/// <summary>
	/// Set in Awake, so it points at the most recently woken instance.
	/// </summary>
	private static WeeklyChallengeMode _instance = null;

	public bool LocalPlayerDied { get { return _localPlayerDied; } }

	public static WeeklyChallengeMode CurrentChallenge
	{
		get { return _instance; }
		set { _instance = value; }
	}

	public WeeklyChallengeMode() : base()
	{

	}

	protected override void Awake()
	{
		base.Awake();

		Type = Enums.GameModeType.WeeklyChallenge;
		_challengeProfile = ProfileManager.Instance.WeeklyChallenge.ChallengeProfile;

		// These handlers are removed in OnDestroy.
		PhotonConnectionManager.Instance.OnPhotonPlayerDisconnectedEvent += HandlePlayerDisconnect;
		PhotonConnectionManager.Instance.OnMasterClientSwitchedEvent += HandleMasterClientSwitch;
		_instance = this;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		PhotonConnectionManager.Instance.OnPhotonPlayerDisconnectedEvent -= HandlePlayerDisconnect;
		PhotonConnectionManager.Instance.OnMasterClientSwitchedEvent -= HandleMasterClientSwitch;
		// Removing this handler is harmless even if WaitForLevel never subscribed it.
		PhotonConnectionManager.Instance.OnPhotonPlayerSettingsChangedEvent -= HandlePlayerSettingsChanged;
	}

	protected override void Start()
	{
		base.Start();

		StartCoroutine(WaitForLevel());

		// The mode uses only team 1; SetPlayerTeam and GetTeam below force it as well.
		if (Teams.ContainsKey(1))
		{
			Teams[1].AddPlayer(PhotonNetwork.player);
			SetPlayerTeam(PhotonNetwork.player, 1);
		}
	}

	/// <summary>
	/// Polls each frame until the level exists, wires its doors and the properties handler, then
	/// waits one more frame before spawning.
	/// </summary>
	private IEnumerator WaitForLevel()
	{
		while (Level.Instance == null)
		{
			yield return null;
		}

		Level.Instance.SetEntrance(0);
		Level.Instance.SetExit(0);
		Level.Instance.RegisterDoorCallbacks(null, NextSectionActivated);
		PhotonConnectionManager.Instance.OnPhotonPlayerSettingsChangedEvent += HandlePlayerSettingsChanged;

		AudioClip music = ObmeLorResources.Instance.Load("Sounds/" + CHALLENGE_MUSIC) as AudioClip;
		AudioManager.Instance.PlayMusic(music, true);

		yield return null;

		SpawnPlayer();
	}

	private void SpawnPlayer()
	{
		// Creates the local player on first entry; an existing player only gets a new HUD.
		if (GameObjectManager.Instance.LocalPlayer == null)
		{
			GameObjectManager.Instance.CreateLocalPlayer();
		}
		else
		{
			Hud.CreateHUD(GameObjectManager.Instance.LocalPlayer, InputStrategyManager.Instance.Strategy.InputType);
		}

		Player player = GameObjectManager.Instance.LocalPlayer.GetComponent<Player>();
		if (player != null)
		{
			player.OnDeathEvent += HandlePlayerDied;
			player.HealthUpdated();
		}

		// Enable exit door
		Level.Instance.ExitDoor.AllowOpen();

		// Spawn player
		SpawningManager.Instance.SpawnPlayer(GameObjectManager.Instance.LocalPlayer, Level.Instance.EnterDoor.PlayerStartTransform);

		MatchHasStarted = true;

		BBLGameManager.Instance.MatchStarted();
	}

	private void HandleChallengeComplete(int index)
	{
		StartCoroutine(WaitToSetupNextChallenge(index));
	}

	/// <summary>
	/// After a challenge is won, waits the respawn delay and then rebuilds the same slot, on the
	/// master only and only if the match has not ended. Example: slot 2 won at 40 s is replaced at
	/// 50 s by a fresh Survival with spawn index 2.
	/// </summary>
	private IEnumerator WaitToSetupNextChallenge(int index)
	{
		yield return new WaitForSeconds(SECONDS_TO_WAIT_TO_RESPAWN);
		Logger.Debug("Master: " + PhotonNetwork.isMasterClient + " : " + _gameEnded);
		if (PhotonNetwork.isMasterClient && !_gameEnded)
		{
			SetupNextChallenge(index);
		}
	}

	/// <summary>
	/// Flags the local player as through the entrance; HandlePlayerSettingsChanged waits for this
	/// flag on all players.
	/// </summary>
	private void NextSectionActivated()
	{
		Hashtable hash = new Hashtable();
		hash.Add("HitEntrance", true);
		PhotonNetwork.player.SetCustomProperties(hash);
	}

	/// <summary>
	/// Folds a leaving player's score and kills into the local player's properties so the totals
	/// survive, with missing keys counted as 0. Example: a leaver with 120 and 5 and a local player
	/// with 80 and 3 leave the local player at 200 and 8. The values must parse as ints.
	/// </summary>
	private void HandlePlayerDisconnect(PhotonPlayer player)
	{
		if (player != null)
		{
			Logger.Debug("Player disconnected: " + player.name);
			int currentScore = 0;
			int kills = 0;
			if (player.customProperties.ContainsKey("ChallengeScore"))
			{
				currentScore = int.Parse(player.customProperties["ChallengeScore"].ToString());
			}
			if (player.customProperties.ContainsKey("Kills"))
			{
				kills = int.Parse(player.customProperties["Kills"].ToString());
			}
			if (PhotonNetwork.player.customProperties.ContainsKey("ChallengeScore"))
			{
				currentScore += int.Parse(PhotonNetwork.player.customProperties["ChallengeScore"].ToString());
			}
			if (PhotonNetwork.player.customProperties.ContainsKey("Kills"))
			{
				kills += int.Parse(PhotonNetwork.player.customProperties["Kills"].ToString());
			}

			Hashtable hash = new Hashtable();
			hash.Add("ChallengeScore", currentScore);
			hash.Add("Kills", kills);

			PhotonNetwork.player.SetCustomProperties(hash);

			// A remote leaver counts as dead. If the local player is dead too, the override lets
			// this client end the match even when it is not master.
			if (!player.isLocal)
			{
				_remotePlayerDied = true;
				if (GameObjectManager.Instance.LocalPlayerComponent != null && !GameObjectManager.Instance.LocalPlayerComponent.IsAlive)
				{
					Logger.Debug("End Challenge");
					ChallengeFinished(true);
				}
			}
		}
	}

	/// <summary>
	/// When this client becomes master mid-run, it rebuilds all challenges, because only the master
	/// sets up challenges.
	/// </summary>
	private void HandleMasterClientSwitch(PhotonPlayer player)
	{
		if (player.isLocal && _hasStarted && !_gameEnded)
		{
			SetupChallenges();
		}
	}

	private void HandlePlayerSettingsChanged(PhotonPlayer photonPlayer)
	{
		// Only the master checks, and only the master sets _hasStarted and _timeLeft here. A
		// single missing or false "HitEntrance" holds the start.
		if(!_hasStarted)
		{
			if (PhotonNetwork.isMasterClient)
			{
				bool allHitEntrance = true;
				print(PhotonNetwork.playerList.Length);
				foreach (PhotonPlayer player in PhotonNetwork.playerList)
				{
					if (!player.customProperties.ContainsKey("HitEntrance") || !bool.Parse(player.customProperties["HitEntrance"].ToString()))
					{
						allHitEntrance = false;
					}
				}

				if (allHitEntrance)
				{
					_hasStarted = true;
					_timeLeft = _challengeProfile.Duration;
					SetupChallenges();
				}
			}
		}
		else
		{
			// After the start, the next properties change unsubscribes this handler.
			PhotonConnectionManager.Instance.OnPhotonPlayerSettingsChangedEvent -= HandlePlayerSettingsChanged;
		}
	}

	protected override void Update()
	{
		if (_hasStarted)
		{
			_timeLeft -= Time.deltaTime;
			if (_timeLeft <= 0)
			{
				// Cleared first so that ChallengeFinished runs only once when time runs out.
				_hasStarted = false;
				ChallengeFinished();
				return;
			}

			if (_updateGameTime != null)
			{
				_updateGameTime(_timeLeft, _hasPlayedTimeWarningSound);
			}

			CheckTimeAnnouncement(_timeLeft);
		}
	}

	public void SetupNextChallenge(int index = 0)
	{
		// Restarts time announcements from the last entry of TimeAnnouncementValues, which must
		// not be empty. Indexes outside the current list are ignored, so this path never appends.
		_displayTimeIndex = BBLGameManager.Instance.TimeAnnouncementValues.Count - 1;
		_nextDisplayTimeAnnouncementTime = BBLGameManager.Instance.TimeAnnouncementValues[_displayTimeIndex];
		_hasPlayedTimeWarningSound = false;

		if (index >= 0 && index < _challenges.Count)
		{
			SetupChallenge(index);
		}
	}

	/// <summary>
	/// The new component replaces the one at index, or is appended when index is past the list end.
	/// </summary>
	private void SetupChallenge(int index)
	{
		print("Setup: " + index);
		ChallengeBase challenge = CreateChallenge(index);
		// Appending is correct only when index equals Count, as in SetupChallenges' in-order loop
		// after Clear.
		if (index < _challenges.Count)
		{
			Destroy(_challenges[index]);
			_challenges[index] = challenge;
		}
		else
		{
			_challenges.Add(challenge);
		}
		// Each win handler captures its own slot index. No lose handler is given, so a challenge
		// timing out ends nothing here; the mode's own countdown ends the match. Populate must
		// precede StartChallenge so the timer has the profile's duration.
		_challenges[index].SetCallbacks(() => { HandleChallengeComplete(index); }, null, TimeWarning);
		_challenges[index].Populate(_challengeProfile);
		_challenges[index].StartChallenge();
	}

	private void SetupChallenges()
	{
		_displayTimeIndex = BBLGameManager.Instance.TimeAnnouncementValues.Count - 1;
		_nextDisplayTimeAnnouncementTime = BBLGameManager.Instance.TimeAnnouncementValues[_displayTimeIndex];
		_hasPlayedTimeWarningSound = false;

		_challenges.Clear();

		for (int i = 0; i < _challengesToSpawn; i++)
		{
			SetupChallenge(i);
		}
	}

	/// <summary>
	/// Callers pass only an index, so the type is always Survival here; an unlisted type logs a
	/// warning and falls back to Survival.
	/// </summary>
	private ChallengeBase CreateChallenge(int index, Enums.ChallengeType type = Enums.ChallengeType.Survival)
	{
		switch (type)
		{
			case Enums.ChallengeType.Survival:
				Survival survival = gameObject.AddComponent<Survival>();
				survival.SetSpawnIndex(index);
				return survival;
			case Enums.ChallengeType.Target:
				return gameObject.AddComponent<TargetPractice>();
			case Enums.ChallengeType.HighValue:
                return gameObject.AddComponent<HighValue>();
            default:
				Logger.Warning("DailyChallenge: No Challenge Type implemented " + type);
				return gameObject.AddComponent<Survival>();
		}
	}

	private void TimeWarning()
	{
		// Example: a TimeWarningAmount of 30 announces "30 Seconds left!".
		MakeAnnouncement(_challengeProfile.TimeWarningAmount + TIME_LEFT_WARNING);
		PlayTimeWarningSound();
		_hasPlayedTimeWarningSound = true;

		if (_displayTimeAnnouncement != null)
		{
			_displayTimeAnnouncement();
		}
	}

	private void ChallengeFinished(bool overrideMaster = false)
	{
		Logger.Debug("Is Master: " + PhotonNetwork.isMasterClient + " Override: " + overrideMaster);
		// A non-master client ends the match only with overrideMaster. The RPC goes to all clients
		// with team 1 as the winner.
		if (PhotonNetwork.isMasterClient || overrideMaster)
		{
			PhotonNetwork.RPC(_photonView, END_MATCH_RPC, PhotonTargets.All, false, 1);
		}
	}

	private void HandleChallengeFailed(int index)
	{

	}

	private void HandlePlayerDied(DamageInfo info)
	{
		Logger.Debug("Player Died");
		// Broadcasts the local player's id so every client updates its own death flags.
		PhotonNetwork.RPC(_photonView, PLAYER_DIED_RPC, PhotonTargets.All, false, GameObjectManager.Instance.LocalPlayerId);
	}

	protected override void HandleOnLeftRoomEvent()
	{
		// Removes the keys from the local property table directly rather than through
		// SetCustomProperties.
		PhotonNetwork.player.customProperties.Remove("Kills");
		PhotonNetwork.player.customProperties.Remove("ChallengeScore");
		PhotonNetwork.player.customProperties.Remove("Ready");
	}

	public override void LeaveGame()
	{
		base.LeaveGame();
	}

	protected override void DisconnectedFromPhoton()
	{
		print("Disconnected");
		LeaveGame();
	}

	public override void UpdateCurrentScore()
	{
		PhotonNetwork.RPC(_photonView, UPDATE_SCORE_RPC, PhotonTargets.All, false);
	}

	public override void SetPlayerTeam(PhotonPlayer player, int teamId)
	{
		// Ignores teamId and always places the player on team 1.
		base.SetPlayerTeam(player, 1);
	}

	public override Team GetTeam(int teamId)
	{
		return Teams[1];
	}

	[PunRPC]
	private void UpdateScoreRPC()
	{
		if (_updateScore != null)
		{
			int localScore = 0;
			int remoteScore = 0;
			// With one partner, remoteScore is that partner's score. With more players, the last
			// remote player holding the key wins. Missing keys leave 0.
			foreach (PhotonPlayer player in PhotonNetwork.playerList)
			{
				if (player.customProperties.ContainsKey("ChallengeScore"))
				{
					if (player.isLocal)
					{
						localScore = int.Parse(player.customProperties["ChallengeScore"].ToString());
					}
					else
					{
						remoteScore = int.Parse(player.customProperties["ChallengeScore"].ToString());
					}
				}
			}

			_updateScore(localScore, remoteScore);
		}
	}

	[PunRPC]
	protected override void EndMatchRPC(int winningTeam)
	{
		// Cleared on every call, even duplicate ones; the rest of the method runs only once.
		MatchHasStarted = false;

		if (_gameEnded)
		{
			return;
		}

		_gameEnded = true;
		CallMatchEndedEvent((Enums.TeamNumbers)winningTeam);

		Player player = GameObjectManager.Instance.LocalPlayer.GetComponent<Player>();
		if (player != null)
		{
			player.IsControllable = false;
		}

		SpawningManager.Instance.ClearEnemies();
		SpawningManager.Instance.StopSpawning();

		BBLGameManager.Instance.CurrentGameType = ObmeLorEngine.Core.Enums.GameType.None;
		UIElementSpawner.CreateElementRenderedOnTop(ObmeLorResources.Instance.Load("GUI/" + AAR_PREFAB) as GameObject, UICanvasType.Main);
	}

	[PunRPC]
	private void PlayerDiedRPC(int playerId)
	{
		if (playerId == GameObjectManager.Instance.LocalPlayerId)
		{
			_localPlayerDied = true;
			GameObjectManager.Instance.LocalPlayerComponent.DisableCameras();

			// Shows a death camera on the first other player in the list.
			if (PhotonNetwork.otherPlayers.Length > 0)
			{
				PhotonPlayer remoteUser = PhotonNetwork.otherPlayers[0];
				Identification id = IdManager.Instance.GetPlayerId(remoteUser.ID);

				if (id != null)
				{
					id.OwnerGameObject.GetComponent<Player>().ShowWeeklyChallengePartnerDeathCamera();
				}	
			}
		}
		else
		{
			_remotePlayerDied = true;
		}

		// Both users have died, the 7 Day Challenge can fail
		if (!GameObjectManager.Instance.LocalPlayerComponent.IsAlive && _remotePlayerDied)
		{
			ChallengeFinished(false);
		}
	}
}
