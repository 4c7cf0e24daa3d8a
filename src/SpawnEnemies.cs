using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns random enemies of the given profile labels. Must be labels of profiles that exist in the database!
/// </summary>
public class SpawnEnemies : UnityCommand 
{
    /// <summary>
    /// spawnEnemies <label>
    /// </summary>
    public override string ExecuteMethod(string[] options)
    {
        if (options.Length <= 0)
        {
            throw new IndexOutOfRangeException("need at least one enemy paramater, recieved: " + options.Length);
        }

        List<ChampionProfile> profiles = new List<ChampionProfile>(); 

        foreach(string option in options)
        {
            // Unknown labels are skipped silently; spawning starts if at least one label resolves.
            ChampionProfile profile = ProfileManager.Instance.GetEnemyProfile(option);

            if (profile != null)
            {
                profiles.Add(profile);
            }
        }

        if (profiles.Count > 0)
        {
            // 1.0f and 5.0f are passed as the spawner's range arguments.
            SpawningManager.Instance.StartSpawningRandomEnemies(profiles, 1.0f, 5.0f);

            return "spawning enemies. . .";
        }
        else
        {
            return "no enemy(s) could be loaded";
        }
    }
}
