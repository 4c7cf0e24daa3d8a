/// <summary>
/// Game mode that fires its first spawn event inside a zero-to-three window before widening the
/// window, and that leaves or handles a disconnect only once the play tutorial is complete.
/// </summary>
public class HordeMode : GameMode
{
	public HordeMode() : base()
	{

	}

	protected override void Awake()
	{
		base.Awake();

		// StartCoroutine runs the spawn routine up to its first yield immediately, so anything it
		// reads before yielding sees the 0–3 window. Afterwards the minimum is restored and the
		// maximum becomes 20.
		float tempMinimumEventSpawnTime = _minimumEventSpawnTime;
		_minimumEventSpawnTime = 0;
		_maximumEventSpawnTime = 3;
		StartCoroutine(SPAWN_EVENT_ROUTINE_NAME);
		_minimumEventSpawnTime = tempMinimumEventSpawnTime;
		_maximumEventSpawnTime = 20;
	}

	public override void LeaveGame()
	{
		if(BBLGameManager.Instance.CompletedPlayTutorial)
			base.LeaveGame();
	}

	protected override void DisconnectedFromPhoton()
	{
		if(BBLGameManager.Instance.CompletedPlayTutorial && PatchingManager.Instance.IsPatchingComplete())
			base.DisconnectedFromPhoton();
	}
}
