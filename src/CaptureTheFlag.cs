/*
 * Runs a two-team capture-the-flag match over Photon. On the master client, SetupLevel spawns a
 * deposit and a same-team flag for each deposit spawn point. The InitializeFlag RPC makes each
 * targeted client hook the flag's pickup and drop callbacks and add it to a flag-to-carrier map.
 * FlagPickedUp, FlagDropped and ResetFlag keep that map current, and FlagCaptureCheck searches it
 * to credit a capture. After a capture the master either ends the match or warns teams one capture
 * away. Late joiners get InitializeFlag for every known flag, and a disconnecting carrier's flag
 * is sent home.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CaptureTheFlag : GameMode
{
    #region Private const Variables
    private const string PATH_TO_FLAGS = "Flags";
    private const string PATH_TO_DEPOSITS = "Deposits";
    private const string FLAG_CAPTURES = "Flag Captures";

    /// <summary>
    /// Indexes into the prefab array loaded from Drops/Flags. SpawnFlag gives team 0 the prefab at
    /// index 2 and team 1 the prefab at index 0.
    /// </summary>
    private const int TEAM_ONE_FLAG_LOAD = 2;
    private const int TEAM_TWO_FLAG_LOAD = 0;

    /// <summary>
    /// Indexes into the deposit prefab array. SetupLevel uses index 0 for team 0 and index 2 for
    /// team 1 and for any other team value.
    /// </summary>
    private const int TEAM_ONE_DEPOSIT_LOAD = 2;
    private const int TEAM_TWO_DEPOSIT_LOAD = 0;
    private const int TEAM_THREE_DEPOSIT_LOAD = 1;
    private const int TEAM_FOUR_DEPOSIT_LOAD = 3;

    /// <summary>
    /// A team this many captures short of MatchEndPoint gets the warning. For example, with
    /// MatchEndPoint 3 the warning fires when a team reaches 2 captures.
    /// </summary>
    private const int MATCH_END_POINT_DIFFERENCE = 1;

    private const string INITIALIZE_FLAG_RPC = "InitializeFlag";
    #endregion
    #region Private Variables
    /// <summary>
    /// Team keys that have already been warned, so each team is warned at most once for the life of
    /// this component.
    /// </summary>
    private List<int> _shownTeamWarning;
    /// <summary>
    /// Each initialized flag maps to the GameObject carrying it, or to null when nobody holds it.
    /// Only InitializeFlag adds keys, and the other methods only change values.
    /// </summary>
    private Dictionary<Flag, GameObject> _flagToCarrier;
    /// <summary>
    /// Backing delegates for the public events below. Each one is null-checked before it is
    /// invoked.
    /// </summary>
    private Action<Flag> _flagPickedUp;
    private Action<Flag> _flagDropped;
    private Action<Flag> _flagReturned;

    #endregion
    #region Public Variables
    public event Action<Flag> FlagPickedUpEvent { add { _flagPickedUp += value; } remove { _flagPickedUp -= value; } }
    public event Action<Flag> FlagDroppedEvent { add { _flagDropped += value; } remove { _flagDropped -= value; } }
    public event Action<Flag> FlagReturnedEvent { add { _flagReturned += value; } remove { _flagReturned -= value; } }
    /// <summary>
    /// Public name that is displayed on the play menu
    /// </summary>
    public string PublicName { get; set; }
    /// <summary>
    /// Minimum number of players required
    /// </summary>
    public int MinPlayerCount { get; set; }
    /// <summary>
    /// Maximum number of playrs possible
    /// </summary>
    public int MaxPlayerCount { get; set; }
    /// <summary>
    /// Minimum number of teams required
    /// </summary>
    public int MinTeamCount { get; set; }
    /// <summary>
    /// Maximum number of teams possible
    /// </summary>
    public int MaxTeamCount { get; set; }
    #endregion

    protected override void Awake()
    {
        base.Awake();

        Type = Enums.GameModeType.CaptureTheFlag;
        _shownTeamWarning = new List<int>();
        _flagToCarrier = new Dictionary<Flag, GameObject>();
    }

    /// <summary>
    /// Applies the base capture bookkeeping first so the counts are current. It then pushes the
    /// score to the UI listener only if one is registered, and finally lets the master decide on
    /// match end.
    /// </summary>
    public override void FlagCapturedByPlayer(int capturedTeamId, int captorId)
    {
        base.FlagCapturedByPlayer(capturedTeamId, captorId);

        if (_updateScore != null)
            UpdateCurrentScore();

        CheckEndOfMatch();
    }

    /// <summary>
    /// This only relays the flag to listeners. The carrier map is left unchanged and
    /// returningPlayerId is not used.
    /// </summary>
    public void FlagReturnedByPlayer(Flag flag, int returningPlayerId)
    {
        if(_flagReturned != null)
            _flagReturned(flag);
    }

    /// <summary>
    /// Resolves the view id to a GameObject and credits a capture only if that object is a carrier
    /// in the map. The captured team is the flag's own TeamId and the captor is the view owner's
    /// id, after which the flag is reset. An unknown view or an empty-handed player does nothing.
    /// </summary>
    public override void FlagCaptureCheck(int captorViewid)
    {
        var view = PhotonView.Find(captorViewid);
        if (view != null)
        {
            var flagCaptured = false;
            Flag flagThatWasCaptured = null;
            foreach (KeyValuePair<Flag, GameObject> pair in _flagToCarrier)
            {
                if (pair.Value != null && pair.Value == view.gameObject)
                {
                    flagCaptured = true;
                    flagThatWasCaptured = pair.Key;
                    // Only the first flag found for this carrier is captured on one call.
                    break;
                }
            }

            if (flagCaptured)
            {
                FlagCapturedByPlayer(flagThatWasCaptured.TeamId, view.ownerId);
                ResetFlag(flagThatWasCaptured);
            }
        }
    }

    private void CheckEndOfMatch()
    {
        if (PhotonNetwork.isMasterClient)
        {
            // Only the master client decides. If either of the first two teams has reached
            // MatchEndPoint, the match ends with CheckWinner's result; otherwise teams are checked
            // for the warning.
            if (Teams[0].FlagsCaptured >= MatchEndPoint || Teams[1].FlagsCaptured >= MatchEndPoint)
                EndMatch((int)CheckWinner());
            else
                CheckGameEndWarning();
        }
    }

    private void CheckGameEndWarning()
    {
        foreach (KeyValuePair<int, Team> pair in Teams)
        {
            // The check uses exact equality with MatchEndPoint minus one and runs over every entry
            // in Teams, not just the first two.
            if (pair.Value.FlagsCaptured == (MatchEndPoint - MATCH_END_POINT_DIFFERENCE) && !_shownTeamWarning.Contains(pair.Key))
            {
                _shownTeamWarning.Add(pair.Key);
                MakeGameEndWarning(pair.Value.TeamColor, FLAG_CAPTURES, MATCH_END_POINT_DIFFERENCE);
            }
        }
    }

    /// <summary>
    /// Compares the capture counts of the first two teams, and a tie returns Spectator. For
    /// example, 3 to 1 gives One, 1 to 2 gives Two and 2 to 2 gives Spectator.
    /// </summary>
    public override Enums.TeamNumbers CheckWinner()
    {
        var teamThatWon = Enums.TeamNumbers.Spectator;

        if (Teams[0].FlagsCaptured > Teams[1].FlagsCaptured)
            teamThatWon = Enums.TeamNumbers.One;
        else if (Teams[0].FlagsCaptured < Teams[1].FlagsCaptured)
            teamThatWon = Enums.TeamNumbers.Two;

        return teamThatWon;
    }

    /// <summary>
    /// The score callback is called without a null check, so the caller must check it first, as
    /// FlagCapturedByPlayer does.
    /// </summary>
    public override void UpdateCurrentScore()
    {
        _updateScore(Teams[0].FlagsCaptured, Teams[1].FlagsCaptured);
    }

    /// <summary>
    /// Warns and returns if the level has no deposit spawns or no flag spawns. Otherwise, on the
    /// master client only, each deposit spawn gets its team's deposit created as a scene object.
    /// The first flag spawn of the same team then gets a flag.
    /// </summary>
    public override void SetupLevel()
    {
        var deposits = Level.Instance.GetMapObjects(typeof(FlagDepositSpawn));
        var flags = Level.Instance.GetMapObjects(typeof(FlagSpawn));

        if (deposits.Count == 0)
        {
            Logger.Warning("No Flag Deposits!");
            return;
        }
        if (flags.Count == 0)
        {
            Logger.Warning("No Flag Spawns!");
            return;
        }

        if (PhotonNetwork.isMasterClient)
        {
            foreach (Transform depositTrans in deposits)
            {
                var flagDepositSpawn = depositTrans.GetComponent<FlagDepositSpawn>();
                if (flagDepositSpawn != null)
                {
                    // The deposit prefabs are reloaded for each deposit spawn. The chosen prefab's
                    // name is appended to the fixed Drops/Deposits/ path that CreateSceneObject
                    // takes.
                    var depositPrefabs = ObmeLorResources.Instance.LoadAll("Drops/" + PATH_TO_DEPOSITS);

                    var pathToDeposit = "Drops/Deposits/";

                    // Only index 0 is null-checked here, but team 1 and any other team read index
                    // 2 instead.
                    if (depositPrefabs[TEAM_TWO_DEPOSIT_LOAD] != null)
                    {
                        switch (flagDepositSpawn.Team)
                        {
                            case 1:
                                pathToDeposit += depositPrefabs[TEAM_ONE_DEPOSIT_LOAD].name;
                                break;
                            case 0:
                                pathToDeposit += depositPrefabs[TEAM_TWO_DEPOSIT_LOAD].name;
                                break;
                            default:
                                pathToDeposit += depositPrefabs[TEAM_ONE_DEPOSIT_LOAD].name;
                                break;
                        }

                        GameObjectManager.Instance.CreateSceneObject(pathToDeposit, depositTrans.position, depositTrans.rotation,
                            flagDepositSpawn.Team);
                    }
                }

                // Pairs this deposit with the first flag spawn on the same team, so at most one
                // flag is spawned per deposit. A deposit with no same-team flag spawn gets no
                // flag.
                foreach (Transform flagTrans in flags)
                {
                    var flagSpawn = flagTrans.transform.GetComponent<FlagSpawn>();
                    if (flagSpawn != null)
                    {
                        if (flagSpawn.Team == flagDepositSpawn.Team)
                        {
                            SpawnFlag(flagSpawn);
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Chooses the flag prefab by team and skips teams other than 0 and 1. The new flag's view id
    /// is sent with PhotonTargets.All, so every client, including this one, registers the flag
    /// through InitializeFlag.
    /// </summary>
    private void SpawnFlag(FlagSpawn flagSpawn)
    {
        var flagPrefabs = ObmeLorResources.Instance.LoadAll("Drops/" + PATH_TO_FLAGS);
        if (flagPrefabs == null)
        {
            Logger.Warning("No Flags!");
            return;
        }
        if (flagSpawn == null)
        {
            Logger.Warning("No Flag Spawn!");
            return;
        }

        UnityEngine.Object flagToSpawn = null;
        switch (flagSpawn.Team)
        {
            case 0:
                flagToSpawn = flagPrefabs[TEAM_ONE_FLAG_LOAD];
                break;
            case 1:
                flagToSpawn = flagPrefabs[TEAM_TWO_FLAG_LOAD];
                break;
        }

        if (flagToSpawn != null)
        {
            var flagPath = "Drops/" + PATH_TO_FLAGS + "/" + flagToSpawn.name;

            var flag = GameObjectManager.Instance.CreateSceneObject(flagPath, flagSpawn.transform.position,
                flagSpawn.transform.rotation, flagSpawn.transform.position, flagSpawn.Team);

            var view = flag.GetPhotonView();
            if (view != null)
                _photonView.RPC(INITIALIZE_FLAG_RPC, PhotonTargets.All, view.viewID);
            else
            {
                Logger.Error("flag dose not have a photon view!");
            }
        }
    }

    /// <summary>
    /// Reached through the callbacks given to Flag.RegisterEvents. The carrier is recorded only for
    /// flags already in the map, and listeners are notified either way.
    /// </summary>
    private void FlagPickedUp(Flag flag, GameObject captor)
    {
        if (_flagToCarrier.ContainsKey(flag))
            _flagToCarrier[flag] = captor;

        if (_flagPickedUp != null)
            _flagPickedUp(flag);
    }

    /// <summary>
    /// Clears the carrier of a known flag so FlagCaptureCheck no longer matches the player who
    /// dropped it.
    /// </summary>
    private void FlagDropped(Flag flag)
    {
        if (_flagToCarrier.ContainsKey(flag)) _flagToCarrier[flag] = null;

        if (_flagDropped != null)
        {
            _flagDropped(flag);
        }
    }

    /// <summary>
    /// Only the master starts the spawn-event coroutine. OnMasterClientSwitched starts it on
    /// whichever client becomes the new master, so it keeps running after a handover.
    /// </summary>
    public override void StartMatch(int matchEndPoint, double matchStartTime, float matchLength)
    {
        base.StartMatch(matchEndPoint, matchStartTime, matchLength);

        if (PhotonNetwork.isMasterClient)
            StartCoroutine(SPAWN_EVENT_ROUTINE_NAME);
    }

    protected override void OnMasterClientSwitched(PhotonPlayer newMc)
    {
        if (newMc == PhotonNetwork.player)
        {
            StartCoroutine(SPAWN_EVENT_ROUTINE_NAME);
        }
    }

    /// <summary>
    /// Sends only the two capture counts to the given player, and kills and deaths go as null in
    /// this mode.
    /// </summary>
    protected override void SendScore(PhotonPlayer player)
    {
        _photonView.RPC(SYNC_SCORE_RPC, player, Teams[0].FlagsCaptured, Teams[1].FlagsCaptured, null, null);
    }

    /// <summary>
    /// Returns a flag to its spawn point, visible and not picked up, and clears its carrier entry.
    /// The flag must already be in the map, because the dictionary indexer is read before the entry
    /// is cleared.
    /// </summary>
    private void ResetFlag(Flag flag)
    {
        if (flag != null)
        {
            flag.SetFlagVisibility(true);
            flag.IsPickedUp = false;
            flag.SetPosition(flag.FlagSpawn);

            // Unsubscribes the flag from the carrier's death and visibility events, so that
            // player's later deaths or visibility changes no longer affect it.
            if (_flagToCarrier[flag] != null)
            {
                var player = _flagToCarrier[flag].GetComponent<Player>();
                if (player != null)
                {
                    player.OnDeathEvent -= flag.PlayerDied;
                    player.OnChangeVisible -= flag.SetFlagVisibility;
                }
            }

            _flagToCarrier[flag] = null;
        }
    }

    /// <summary>
    /// When a player who carries a flag disconnects, only the first flag matched to their
    /// GameObject is reset to its spawn.
    /// </summary>
    protected override void PhotonPlayerDisconnected(PhotonPlayer player)
    {
        base.PhotonPlayerDisconnected(player);

        var id = IdManager.Instance.GetPlayerId(player.ID);
        if (id != null)
        {
            foreach (KeyValuePair<Flag, GameObject> flagAndCarrier in _flagToCarrier)
            {
                if (id.OwnerGameObject != null && flagAndCarrier.Value == id.OwnerGameObject)
                {
                    ResetFlag(flagAndCarrier.Key);
                    break;
                }
            }
        }
    }

    protected override void PhotonPlayerConnected(PhotonPlayer player)
    {
        base.PhotonPlayerConnected(player);

        // Only the master does this, and only once the match has started. It sends InitializeFlag
        // for each known flag to the new player alone, so that client builds its own flag map.
        if (PhotonNetwork.isMasterClient && MatchHasStarted)
        {
            foreach (KeyValuePair<Flag, GameObject> flagAndCarrier in _flagToCarrier)
            {
                _photonView.RPC(INITIALIZE_FLAG_RPC, player, flagAndCarrier.Key.PhotonViewId);
            }
        }
    }

    /// <summary>
    /// Overwrites the first two teams' capture counts with the values that SendScore sent, and
    /// ignores the kills and deaths tables.
    /// </summary>
    [PunRPC]
    protected override void SyncScore(int teamOneScore, int teamTwoScore, ExitGames.Client.Photon.Hashtable kills, ExitGames.Client.Photon.Hashtable deaths)
    {
        Teams[0].FlagsCaptured = teamOneScore;
        Teams[1].FlagsCaptured = teamTwoScore;
    }

    /// <summary>
    /// Runs on each targeted client: it finds the flag by view id, hooks its pickup and drop
    /// handlers and adds it with no carrier. Dictionary.Add throws on a duplicate key, so a flag
    /// must be initialized only once per client.
    /// </summary>
    [PunRPC]
    private void InitializeFlag(int viewId)
    {
        PhotonView view = PhotonView.Find(viewId);
        if (view == null)
        {
            Logger.Error("Could not find flag: " + viewId);
            return;
        }

        Flag flag = view.GetComponent<Flag>();
        if (flag != null)
        {
            flag.RegisterEvents(FlagPickedUp, FlagDropped);
            _flagToCarrier.Add(flag, null);
        }
        else
        {
            Logger.Error("flag component not found!");
        }
    }
}
