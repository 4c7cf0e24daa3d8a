/*
 * Holds settings for an event's enemies: health, damage, weapon, spawn time ranges, kill coin
 * rewards, challenge points and the names of the big and small enemies. The constructor sets
 * entity type None, creates empty enemy lists and loads the base fields from the game item. Every
 * other value stays at its default until a caller sets it through the public setters.
 */
using System.Collections.Generic;
using ObmeLor.Common;

public class EventProfile : BaseProfile
{
    private const char EVENT_ENEMY_DELIMITER = ';';

    public EventProfile(GameItem gameItem)
    {
        Type = Enums.EntityType.None;
        BigEnemies = new List<string>();
        SmallEnemies = new List<string>();
        LoadBaseProfile(gameItem);
    }

    public float MainHealthPoints { get; set; }

    public float SecondaryHealthPoints { get; set; }

    public float Damage { get; set; }

    public string WeaponLabel { get; set; }

    public float BigMaximumSpawnTime { get; set; }

    public float BigMinimumSpawnTime { get; set; }

    public float SmallMaximumSpawnTime { get; set; }

    public float SmallMinimumSpawnTime { get; set; }

    public int MainKillCoins { get; set; }

    public int ExtraKillCoins { get; set; }

    public string PrefabName { get; set; }

    public List<string> BigEnemies { get; set; }

    public List<string> SmallEnemies { get; set; }

    public int SmallEnemyAmount { get; set; }

    public int BigEnemyAmount { get; set; }

    public float AttackRange { get; set; }

    public bool IsEnabled { get; set; }

    public int LargePartChallengePoints { get; set; }

    public int SmallPartChallengePoints { get; set; }
}//End of EventProfile
