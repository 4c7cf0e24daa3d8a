/*
 * Lazily created singleton that turns match start and match end into EventData records passed to
 * TrackEvent. The match result is decided by team color, and the record's Value is picked per game
 * mode. A separate team-win record is built except in Challenge and WeeklyChallenge modes.
 */
using ExitGames.Client.Photon;
using System.Collections.Generic;

namespace EventTracking
{
    /// <summary>
    /// This class tracks in game event data examples include match stats, loadout stats etc
    /// </summary>
    public class GamePlayEventTracker
    {
        GamePlayEventTracker() { }

        static GamePlayEventTracker _instance = null;

        /// <summary>
        /// The instance is created on first access. Because the constructor is private, this
        /// property is the only way to get one.
        /// </summary>
        public static GamePlayEventTracker Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new GamePlayEventTracker();

                return _instance;
            }
        }

        public void TrackMatchStarted()
        {
            TrackCharaterLoadout();
        }

        /// <summary>
        /// Both the local team and the team found by GetTeam must exist, because their TeamColor
        /// values are read without null checks.
        /// </summary>
        public void TrackMatchEnded(int winningTeamNumber)
        {
            Team myTeam = BBLGameManager.Instance.GetPlayerTeam(PhotonNetwork.player.ID);
            Team winningTeam = BBLGameManager.Instance.GetTeam(winningTeamNumber);

            if (BBLGameManager.Instance.CurrentGameModeType != Enums.GameModeType.Challenge && BBLGameManager.Instance.CurrentGameModeType != Enums.GameModeType.WeeklyChallenge)
                TrackWinningTeam(winningTeam);

            // A win means the two teams have equal TeamColor; object identity is not compared.
            TrackGameStats(myTeam.TeamColor == winningTeam.TeamColor, myTeam);
        }

        /// <summary>
        /// Tracks the Character Loadout.
        /// </summary>
        void TrackCharaterLoadout()
        {
            Dictionary<string, string> eventData = LoadoutManager.Instance.GetCurrentLoadoutDictionary();
        }

        void TrackGameStats(bool didWin, Team myTeam)
        {
            string evenNameString = didWin ? "MatchWon" : "MatchLost";
            // The record's fields are: name MatchWon or MatchLost, subtype1 "GamePlay", subtype2
            // the level name with spaces removed, and subtype3 the game mode name.
            EventData gameResults = new EventData(evenNameString,"GamePlay", ObmeLorStringUtils.RemoveSpaces(GameSettingsManager.Instance.LevelName), BBLGameManager.Instance.CurrentGameModeType.ToString());

            // Value per mode: DeathMatch stores the local team's kills, CaptureTheFlag its
            // captured flags, and WeeklyChallenge the weekly id. Challenge and any other mode
            // leave Value at 0.
            switch (BBLGameManager.Instance.CurrentGameModeType)
            {
                case Enums.GameModeType.DeathMatch:
                    int kills = 0;
                    foreach (Team t in BBLGameManager.Instance.Teams.Values)
                    {
                        kills += t.Kills;
                    }
                    gameResults.Value = myTeam.Kills;
                    break;

                case Enums.GameModeType.CaptureTheFlag:
                    int flagsCaptured = 0;
                    foreach (Team t in BBLGameManager.Instance.Teams.Values)
                    {
                        flagsCaptured += t.FlagsCaptured;
                    }
                    gameResults.Value = myTeam.FlagsCaptured;
                    break;

                case Enums.GameModeType.Challenge:
                    break;

                case Enums.GameModeType.WeeklyChallenge:
                    gameResults.Value = TimeManager.Instance.GetWeeklyId();
                    break;
            }

            gameResults.TrackEvent();
        }

        void TrackWinningTeam(Team winningTeam)
        {
            // For example, a team color name "Dark Red" gives the event name "DarkRedTeamWin".
            string eventName = ObmeLorStringUtils.RemoveSpaces(winningTeam.TeamColorName) + "TeamWin";
            EventData teamWin = new EventData(eventName, "GamePlay", ObmeLorStringUtils.RemoveSpaces(GameSettingsManager.Instance.LevelName), null, 0);
            teamWin.TrackEvent();
        }
    }
}
