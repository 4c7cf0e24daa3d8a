/*
 * Scores a two-team match by kills. Each death caused by a player updates the score display, and
 * the master client checks for a win and for the warning one kill short of it. Teams are read by
 * keys 0 and 1. SendScore packs team kills and per-player kill and death counts into Photon
 * hashtables for one player, and SyncScore rebuilds them on that player's client, replacing the
 * local counts.
 */
using System.Collections;
using System.Collections.Generic;
using ObmeLor.Common;
using ExitGames.Client.Photon;
using Logger = ObmeLor.Common.Logger;
using Hashtable = ExitGames.Client.Photon.Hashtable;

using UnityEngine;

public class DeathMatch : GameMode
{
    private const string KILLS = "kills";

    private const int MATCH_END_POINT_DIFFERENCE = 1;

    /// <summary>
    /// Team keys that have already shown the end-of-match warning, so each team gets it once per
    /// instance.
    /// </summary>
    private List<int> _shownTeamWarning;

    public string PublicName
    {
        get;
        set;
    }

    public int MinPlayerCount
    {
        get;
        set;
    }

    public int MaxPlayerCount
    {
        get;
        set;
    }

    public int MinTeamCount
    {
        get;
        set;
    }

    public int MaxTeamCount
    {
        get;
        set;
    }

    protected override void Awake()
    {
        base.Awake();
        Type = Enums.GameModeType.DeathMatch;
        _shownTeamWarning = new List<int>();
    }

    protected override void Start()
    {
        base.Start();
    }

    public override void OnDeathByPlayer(DamageInfo info)
    {
        base.OnDeathByPlayer(info);

        if (_updateScore != null)
        {
            UpdateCurrentScore();
        }

        CheckEndOfMatch();
    }

    private void CheckEndOfMatch()
    {
        // Only the master client decides the end of the match, so other clients do not also end
        // it.
        if (PhotonNetwork.isMasterClient)
        {
            CheckGameEndWarning();

            // Either team reaching MatchEndPoint ends the match with the winner CheckWinner
            // returns.
            if (Teams[0].Kills >= MatchEndPoint || Teams[1].Kills >= MatchEndPoint)
            {
                EndMatch((int)CheckWinner());
            }
        }
    }

    private void CheckGameEndWarning()
    {
        foreach (KeyValuePair<int, Team> team in Teams)
        {
            // Example: with MatchEndPoint 10 the warning fires when a team has exactly 9 kills.
            if (team.Value.Kills == MatchEndPoint - MATCH_END_POINT_DIFFERENCE && !_shownTeamWarning.Contains(team.Key))
            {
                _shownTeamWarning.Add(team.Key);
                MakeGameEndWarning(team.Value.TeamColor, KILLS, MATCH_END_POINT_DIFFERENCE);
            }
        }
    }

    public override void UpdateCurrentScore()
    {
        // Both team keys must exist; a missing one only logs an error, and no score is sent.
        if (!Teams.ContainsKey(0))
        {
            Logger.Error("Team 1 not in dictionary");
        }
        else if (!Teams.ContainsKey(1))
        {
            Logger.Error("Team 2 not in dictionary");
        }
        else if (_updateScore != null)
        {
            _updateScore(Teams[0].Kills, Teams[1].Kills);
        }
    }

    public override void StartMatch(int matchEndPoint, double matchStartTime, float matchLength)
    {
        base.StartMatch(matchEndPoint, matchStartTime, matchLength);
    }

    protected override void OnMasterClientSwitched(PhotonPlayer newMc)
    {
    }

    protected override void SendScore(PhotonPlayer player)
    {
        Hashtable killHashtable = new Hashtable();
        // The RPC carries Photon hashtables, so the kill and death dictionaries are copied into
        // them entry by entry.
        foreach (KeyValuePair<string, int> item in PlayerInfoManager.Instance.NumberOfKills)
        {
            killHashtable.Add(item.Key, item.Value);
        }

        Hashtable deathHashtable = new Hashtable();
        foreach (KeyValuePair<string, int> item in PlayerInfoManager.Instance.NumberOfDeaths)
        {
            deathHashtable.Add(item.Key, item.Value);
        }

        _photonView.RPC(GameMode.SYNC_SCORE_RPC, player, Teams[0].Kills, Teams[1].Kills, killHashtable, deathHashtable);
 
    }

    [PunRPC]
    protected override void SyncScore(int teamOneScore, int teamTwoScore, Hashtable kills, Hashtable deaths)
    {
        // Values from the sender overwrite the local team kills and replace the whole kill and
        // death tables.
        Teams[0].Kills = teamOneScore;
        Teams[1].Kills = teamTwoScore;

        Dictionary<string, int> killDictionary = new Dictionary<string, int>();
        foreach (DictionaryEntry e in kills)
        {
            killDictionary.Add(e.Key.ToString(), (int)e.Value);
        }

        Dictionary<string, int> deathDictionary = new Dictionary<string, int>();
        foreach (DictionaryEntry e in deaths)
        {
            deathDictionary.Add(e.Key.ToString(), (int)e.Value);

        }

        PlayerInfoManager.Instance.NumberOfKills = killDictionary;
        PlayerInfoManager.Instance.NumberOfDeaths = deathDictionary;
    }
}
