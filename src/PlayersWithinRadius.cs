using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds the other players within a radius of this player.
/// </summary>
public class PlayersWithinRadius : MonoBehaviour
{
    /// <summary>
    /// Every registered player other than this one whose position is within radius of this one.
    /// </summary>
    public List<GameObject> GetPlayers(float radius)
    {
        var players = new List<GameObject>();
        float sqrRadius = radius * radius;

        foreach (GameObject player in GameObjectManager.Instance.Players.Values)
        {
            if (player != null && player != gameObject &&
                (player.transform.position - transform.position).sqrMagnitude <= sqrRadius)
            {
                players.Add(player);
            }
        }

        return players;
    }
}
