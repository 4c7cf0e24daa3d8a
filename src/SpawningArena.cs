// ReSharper disable once CheckNamespace
public class SpawningArena : Arena
{
	protected override void Start()
	{
		// Enemy spawning begins after the base setup has started.
		base.Start();

		SpawnEnemies();
	}
}
