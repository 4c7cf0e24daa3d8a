/*
 * Single-player practice mode that puts the local player on team 0 at start and tears down the HUD
 * and player on leave. It ends the match by calling EndMatchRPC locally rather than over the
 * network.
 */
using UnityEngine;

public class TrainingMode : GameMode
{
	private const string EXIT_BUTTON_TEXT = "Exit";

	public TrainingMode() : base()
	{

	}

	protected override void Awake()
	{
		base.Awake();

		Type = Enums.GameModeType.Training;
	}

	protected override void Start()
	{
		base.Start();

		MatchStartTime = PhotonNetwork.time;
		SetPlayerTeam(PhotonNetwork.player, 0);
	}

	public override void LeaveGame()
	{
		HudManager.Instance.Destroy(Enums.LocalPlayerType.PlayerOne);
		GameObjectManager.Instance.DestroyGameObject(GameObjectManager.Instance.LocalPlayer, false);
		EndMatchRPC(0);
	}

	/// <summary>
	/// Empty override, so the base mode's disconnect handling does not run in this mode.
	/// </summary>
	protected override void DisconnectedFromPhoton()
	{

	}

	[PunRPC]
	protected override void EndMatchRPC(int winningTeam)
	{
		// The match-ended event fires at most once, but the cleanup after it runs on every call.
		if (!_gameEnded)
		{
			_gameEnded = true;
			CallMatchEndedEvent((Enums.TeamNumbers)winningTeam);
		}

		ClearAllEvents();
		StopAllCoroutines();
		iTweenPath.paths.Clear();
	}
}
