/*
 * Holds one team's members and counters. Whenever the local player is added or removed while
 * online, it mirrors that membership to the network as a "Team" custom property. Remote players'
 * properties are not written here, so each client publishes only its own team.
 */
using System.Collections.Generic;
using UnityEngine;

public class Team {

    public Color TeamColor { get; set; }
    /// <summary>
    /// Casts the id to the team color enum; an id with no matching member prints as the number.
    /// </summary>
    public string TeamColorName { get { return ((Enums.TeamColors)TeamId).ToString(); } }
    public int TeamId { get; set; }
    public string TeamName { get { return "Team " + TeamId; } }
    public int PlayerCount { get { return _teammates.Count; } }
    /// <summary>
    /// Returns the live list, so callers' edits change the team directly.
    /// </summary>
    public List<PhotonPlayer> Teammates { get { return _teammates; } }

    public int Kills { get; set; }
    public int Deaths { get; set; }
    public int FlagsCaptured { get; set; }

    private List<PhotonPlayer> _teammates;

    public Team()
    {
        _teammates = new List<PhotonPlayer>();
    }

    public Team(Color teamColor) : this()
    { TeamColor = teamColor; }

    /// <summary>
    /// Keeps the given list itself rather than a copy, so the caller and this team share it.
    /// </summary>
    public Team(List<PhotonPlayer> teammates) : this()
    { _teammates = teammates; }

    public static string GetTeamColorNameFromID(int teamId) { return ((Enums.TeamColors)teamId).ToString(); }

    /// <summary>
    /// There is no duplicate check; adding the same player twice lists them twice.
    /// </summary>
    public void AddPlayer(PhotonPlayer player)
    {
        _teammates.Add(player);
        if (!PhotonNetwork.offlineMode && player.isLocal)
        {
            ExitGames.Client.Photon.Hashtable propertyHash = new ExitGames.Client.Photon.Hashtable();
            propertyHash["Team"] = TeamId;
            player.SetCustomProperties(propertyHash);
        }
    }

    /// <summary>
    /// Pass false for shouldUpdateProperties to drop the player from the list without publishing
    /// the -1 team value.
    /// </summary>
    public void RemovePlayer(PhotonPlayer player, bool shouldUpdateProperties = true)
    {
        _teammates.Remove(player);
        if (!PhotonNetwork.offlineMode && player.isLocal && shouldUpdateProperties)
        {
            ExitGames.Client.Photon.Hashtable propertyHash = new ExitGames.Client.Photon.Hashtable();
            // Team -1 marks the player as having no team.
            propertyHash["Team"] = -1;
            player.SetCustomProperties(propertyHash);
        }
    }
}
