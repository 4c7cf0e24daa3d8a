/// <summary>
/// Console command that asks the spawning manager to clear enemies, ignoring any arguments.
/// </summary>
public class KillEnemiesCommand : UnityCommand
{
    /// <summary>
    /// killEnemies
    /// </summary>
    public override string ExecuteMethod(string[] options)
    {
        SpawningManager.Instance.ClearEnemies();

        return "Clearing Enemies";
    }
}
