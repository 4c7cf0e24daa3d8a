/*
 * Console command that spawns one enemy from the profile named by its single argument, passing 0
 * as SpawnEnemy's second argument.
 */
using UnityEngine;

public class SpawnEnemy : UnityCommand 
{
	public override string ExecuteMethod(string[] options)
	{
		if(options.Length != 1)
		{
			return "Expected 1 option, recieved: " + options.Length;
		}
		
		ChampionProfile enemy = ProfileManager.Instance.GetEnemyProfile(options[0]);
		
		if(enemy != null)
		{
			SpawningManager.Instance.SpawnEnemy(enemy, 0);
			
			return "Spawned " + options[0];
		}
				
		return "invalid profile label: " + options[0];
	}
}
