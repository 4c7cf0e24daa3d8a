namespace Enums
{
    /// <summary>
    /// Determines how a projectile impact effects the shooter and their team.
    /// </summary>
    public enum FriendlyFireMode
    {
        /// <summary>
        /// Which of shooter, team and enemy team an impact affects; Everyone covers all three.
        /// </summary>
        Self,
        SelfAndTeam,
        Team,
        EnemyTeam,
        SelfAndEnemyTeam,
        TeamAndEnemyTeam,
        Everyone
    }
}
