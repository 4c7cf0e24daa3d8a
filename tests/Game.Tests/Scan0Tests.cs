using System.Reflection;
using ExitGames.Client.Photon;
using UnityEngine;
using Xunit;

/// <summary>
/// Faults found reading src/AIAutomationScript.cs .. src/Enums/CurrencyType.cs, each through the game's own code.
/// </summary>
public class Scan0Tests
{
    /// <summary>
    /// Joins a capture-the-flag room as the game does (BBLGameManager.JoinedRoom builds the mode from the room's
    /// properties); offline, so this client is the master.
    /// </summary>
    private static CaptureTheFlag JoinCaptureTheFlagRoom()
    {
        TestGame.Reset();
        BBLGameManager manager = BBLGameManager.Instance;
        PhotonNetwork.offlineMode = true;
        var properties = new Hashtable {
            { "GameMode", "CaptureTheFlag" }, { "TeamCount", 2 }, { "FF", false }, { "Level", "Sporest_Arena" },
            { "Started", false }, { "MatchLength", 300f }, { "MatchEndPoint", 3 }, { "MatchStartTime", PhotonNetwork.time }
        };
        PhotonNetwork.CreateRoom("ctf", true, true, 8, properties, null);
        Assert.True(EngineHost.RunUntil(() => manager.CurrentGameModeType == Enums.GameModeType.CaptureTheFlag, TestGame.TIMEOUT_SECONDS),
            "the capture-the-flag mode was not made");
        return manager.GetComponent<CaptureTheFlag>();
    }

    /// <summary>
    /// The master hands a player who joins mid-match the captures so far (GameMode.PhotonPlayerConnected → SendScore),
    /// as the SyncScore RPC the joiner's game mode receives. The stand-in holds one client, so the master's call is
    /// aimed at this client, whose game mode takes it as the joiner's would; PUN drops an RPC whose arguments fit no
    /// [PunRPC] method of that name and logs why.
    /// </summary>
    [Fact]
    public void CaptureTheFlagSendsAJoinerTheCapturesInTheFormSyncScoreTakes()
    {
        CaptureTheFlag mode = JoinCaptureTheFlagRoom();
        BBLGameManager.Instance.Teams[0].FlagsCaptured = 2;
        BBLGameManager.Instance.Teams[1].FlagsCaptured = 1;

        string log = TestGame.Log(() => typeof(CaptureTheFlag).GetMethod("SendScore", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(mode, new object[] { PhotonNetwork.player }));

        Assert.DoesNotContain("has no method \"SyncScore\"", log);
        Assert.Equal(2, BBLGameManager.Instance.Teams[0].FlagsCaptured);
        Assert.Equal(1, BBLGameManager.Instance.Teams[1].FlagsCaptured);
    }
}
