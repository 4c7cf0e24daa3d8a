using UnityEngine;

/// <summary>
/// Decides whether an effect owned by one player acts on an object another collider belongs to.
/// </summary>
public static class DetermineFriendlyFire
{
    /// <summary>
    /// True when the collider's object belongs to a player the mode covers: the owner himself
    /// (Self), his team-mates (Team) or the other teams' players (EnemyTeam), or a combination of
    /// them. Objects with no networked owner are never affected. Team-mates are players on the
    /// same team of the current game mode, as for damage.
    /// </summary>
    public static bool ShouldCollideWithObject(Enums.FriendlyFireMode mode, PhotonPlayer owner, Collider other)
    {
        PhotonView otherView = other.GetComponent<PhotonView>();
        if (owner == null || otherView == null || otherView.owner == null)
        {
            return false;
        }

        bool isSelf = otherView.owner.ID == owner.ID;
        bool isTeam = !isSelf && OnSameTeam(owner.ID, otherView.owner.ID);
        bool isEnemy = !isSelf && !isTeam;

        switch (mode)
        {
            case Enums.FriendlyFireMode.Self:
                return isSelf;
            case Enums.FriendlyFireMode.SelfAndTeam:
                return isSelf || isTeam;
            case Enums.FriendlyFireMode.Team:
                return isTeam;
            case Enums.FriendlyFireMode.EnemyTeam:
                return isEnemy;
            case Enums.FriendlyFireMode.SelfAndEnemyTeam:
                return isSelf || isEnemy;
            case Enums.FriendlyFireMode.TeamAndEnemyTeam:
                return !isSelf;
            default:
                return true;
        }
    }

    private static bool OnSameTeam(int playerId, int otherPlayerId)
    {
        Team team = BBLGameManager.Instance.GetPlayerTeam(playerId);
        Team otherTeam = BBLGameManager.Instance.GetPlayerTeam(otherPlayerId);
        return team != null && otherTeam != null && team.TeamId == otherTeam.TeamId;
    }
}
