using UnityEngine;

#if UNITY_EDITOR || DEBUG
/// <summary>
/// Stops enemy spawning, clears the enemies and stops the events.
/// </summary>
public class DisableEnemySpawners : UnityCommand
{
	/// <summary>
	/// disableEnemySpawners
	/// </summary>
	public override string ExecuteMethod(string[] options)
	{
		SpawningManager.Instance.StopSpawning();
		SpawningManager.Instance.ClearEnemies();
        BBLGameManager.Instance.StopEvents();

		return "Disabled";
	}
}
#endif //#if UNITY_EDITOR || DEBUG
