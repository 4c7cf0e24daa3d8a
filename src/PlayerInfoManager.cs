/*
 * Tracks per-match kills, deaths, flag captures and kill streaks for each player name, along with
 * the local player's lasting stats profile, ranked win streak and leaderboard score. It is a
 * lazily created singleton, and its constructor subscribes to match-start, statistics-fetch,
 * character-fetch and player-disconnect events. RecordKill is the main entry point: it updates the
 * counters, the killer-to-victim history and the local profile, then UpdateKillStreak ends the
 * victim's streak and extends or restarts the killer's. EndKillStreak sorts each finished streak
 * into a double kill or a kill streak and raises events. RecordMatchEnd and RecordPlayerLeftGame
 * fold the results into the local profile, and ClearKillHistory resets only the per-match tables.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ObmeLorEngine.Core;

public class PlayerInfoManager
{
    /// <summary>
    /// Event payload whose roles depend on the event. In killStreakUpdated, killer is the one
    /// scoring and killed is the victim. In killStreakEnded, killer is whoever ended the streak
    /// (empty when it timed out or the match ended) and killed is the streak's owner.
    /// </summary>
    public class KillStreakInfo
    {
        public string killer;
        public string killed;
        public int streakCount;

        public KillStreakInfo(string killer, string killed, int streakCount)
        {
            this.killer = killer;
            this.killed = killed;
            this.streakCount = streakCount;
        }
    }

    // Constants...
    private const float KILL_STREAK_LIMIT = 60f;
    /// <summary>
    /// When a streak ends, a length of exactly DOUBLE_KILL_SIZE counts as a double kill and a
    /// length of MIN_KILL_STREAK_SIZE or more counts as a kill streak. Kills chain into one streak
    /// while each comes less than KILL_STREAK_LIMIT seconds of Time.time after the previous one.
    /// </summary>
    private const int MIN_KILL_STREAK_SIZE = 3;
    private const int DOUBLE_KILL_SIZE = 2;

    // Singleton instance.
    private static PlayerInfoManager _instance;

    // Class members...
    private PlayerStatsProfile _localPlayerStatsProfile;

    /// <summary>
    /// Keyed by UserId when added, but GetPlayerStatsProfile also searches it by gamer tag.
    /// </summary>
    private Dictionary<string, PlayerStatsProfile> _playerProfiles;

    /// <summary>
    /// Per-match tables keyed by player name; entries are created lazily on first use, so callers
    /// must treat a missing key as zero.
    /// </summary>
    private Dictionary<string, int> _numberOfDeaths;
    private Dictionary<string, int> _numberOfKills;
    private Dictionary<string, int> _numberOfKillStreaks;
    private Dictionary<string, int> _numberOfDoubleKills;
    private Dictionary<string, int> _highestKillStreak;
    private Dictionary<string, float> _lastKillTime;
    private Dictionary<string, int> _currentKillStreak;
    private Dictionary<string, int> _numberOfFlagCaptures;
    /// <summary>
    /// Lengths of finished streaks per player, one list entry per streak.
    /// </summary>
    private Dictionary<string, List<int>> _killStreaks;

    /// <summary>
    /// Killer name to victim name to number of times that killer killed that victim.
    /// </summary>
    private Dictionary<string, Dictionary<string, int>> _killerToKilledHistory;

    /// <summary>
    /// Signed ranked run: positive is consecutive wins, negative is consecutive losses, and zero
    /// follows a ranked match won by the spectator team.
    /// </summary>
    private int _winStreak;

    private UserLeaderBoardEntity _currentUserScore;
    private UserLeaderBoardEntity _currentUserWeeklyChallengeScore;

    public event Action<KillStreakInfo> killStreakUpdated;
    public event Action<KillStreakInfo> killStreakEnded;
    public event Action playerRemovedFromScoreboard;

    // Private constructor.
    private PlayerInfoManager()
    {
        // Always set the singleton instance for consistency.
        _instance = this;

        _numberOfKills = new Dictionary<string, int>();
        _numberOfDeaths = new Dictionary<string, int>();
        _playerProfiles = new Dictionary<string, PlayerStatsProfile>();
        _numberOfKillStreaks = new Dictionary<string, int>();
        _numberOfDoubleKills = new Dictionary<string, int>();
        _highestKillStreak = new Dictionary<string, int>();
        _lastKillTime = new Dictionary<string, float>();
        _currentKillStreak = new Dictionary<string, int>();
        _numberOfFlagCaptures = new Dictionary<string, int>();
        _killerToKilledHistory = new Dictionary<string, Dictionary<string, int>>();
        _killStreaks = new Dictionary<string, List<int>>();

        _localPlayerStatsProfile = new PlayerStatsProfile();
        SetPlayerRank();

        // Each match start hooks OnMatchEnded, and that handler unhooks itself, so only one
        // handler is attached per match.
        BBLGameManager.Instance.OnStartMatch += SetupMatchEndEvent;

        UserStatisticsManager.FetchUsersStatisticsSucceeded += UpdateLocalUserStatistics;
        CharacterManager.FetchUsersCharactersSucceeded += UpdateLocalUsersBestCharacter;

        // Disconnecting players are dropped from the kills table so they leave the scoreboard.
        PhotonConnectionManager.Instance.OnPhotonPlayerDisconnectedEvent += RemovePlayerFromRank;
    }

    public static PlayerInfoManager Instance
    {
        get
        {
            // The first access constructs the manager, which subscribes to events through other
            // singletons, so those must already exist by then.
            _instance = _instance ?? new PlayerInfoManager();

            return _instance;
        }
    }

    public PlayerStatsProfile LocalPlayerStats
    {
        get { return _localPlayerStatsProfile; }
        set { _localPlayerStatsProfile = value; }
    }

    public int WinStreak
    {
        get { return _winStreak; }
    }

    public int PlayerRank
    {
        // Falls back to 1000 when no leaderboard score is held.
        get { return _currentUserScore == null ? 1000 : _currentUserScore.Score; }
    }

    public UserLeaderBoardEntity CurrentMultiplayerScore
    {
        get
        {
            return _currentUserScore;
        }
    }

    public int PlayerWeeklyChallengeScore
    {
        get { return _currentUserWeeklyChallengeScore == null ? 0 : _currentUserWeeklyChallengeScore.Score; }
    }

    /// <summary>
    /// The setter replaces the live table used by RecordKill and the MVP lookups; a null value
    /// would make those methods throw.
    /// </summary>
    public Dictionary<string, int> NumberOfKills
    {
        get { return _numberOfKills; }
        set { _numberOfKills = value; }
    }

    public Dictionary<string, int> NumberOfDeaths
    {
        get { return _numberOfDeaths; }
        set { _numberOfDeaths = value; }
    }

    /// <summary>
    /// Copies only six known stats into the local profile. Any other keys are ignored, and stats
    /// missing from the fetch leave the profile's current values in place.
    /// </summary>
    private void UpdateLocalUserStatistics(Dictionary<Enums.UserStat, int> userStats)
    {
        // Iterate through the dictionary and pull out relevant stats for local play stats.
        foreach (KeyValuePair<Enums.UserStat, int> kvp in userStats)
        {
            switch (kvp.Key)
            {
                case Enums.UserStat.totalKills:
                    _localPlayerStatsProfile.TotalKills = kvp.Value;
                    break;

                case Enums.UserStat.totalDeaths:
                    _localPlayerStatsProfile.TotalDeaths = kvp.Value;
                    break;

                case Enums.UserStat.gamesWon:
                    _localPlayerStatsProfile.GamesWon = kvp.Value;
                    break;

                case Enums.UserStat.gamesLost:
                    _localPlayerStatsProfile.GamesLost = kvp.Value;
                    break;

                case Enums.UserStat.highestKillStreak:
                    _localPlayerStatsProfile.HighestKillStreak = kvp.Value;
                    break;

                case Enums.UserStat.minutesPlayed:
                    _localPlayerStatsProfile.MinutesPlayed = kvp.Value;
                    break;
            }
        }
    }

    /// <summary>
    /// Picks the owned character with the highest kills/deaths ratio. Zero deaths becomes 0.9, so 9
    /// kills and 0 deaths scores 10.0 and beats 9 kills and 1 death at 9.0. Characters missing
    /// either stat are skipped. The strict comparison keeps the first of any tied characters, and
    /// if no ratio is above zero the default champion stays.
    /// </summary>
    private void UpdateLocalUsersBestCharacter()
    {
        Enums.ChampionType bestChampion = Enums.ChampionType.oliver;
        float bestChampionRatio = 0f;

        // Get the catalog with current characters and their stats.
        Dictionary<Enums.ChampionType, Dictionary<Enums.CharacterStat, int>> characterStatsDictionary = CharacterManager.GetAllOwnedCharactersStats();

        // Find the character with the best kill/death ratio.
        foreach (KeyValuePair<Enums.ChampionType, Dictionary<Enums.CharacterStat, int>> kvp in characterStatsDictionary)
        {
            // Get the character stat.
            Dictionary<Enums.CharacterStat, int> characterStats = kvp.Value;

            if (characterStats.ContainsKey(Enums.CharacterStat.kills) && characterStats.ContainsKey(Enums.CharacterStat.deaths))
            {
                float kills = (float)characterStats[Enums.CharacterStat.kills];
                float deaths = characterStats[Enums.CharacterStat.deaths] <= 0 ? 0.9f : (float)characterStats[Enums.CharacterStat.deaths];
                float kdRatio = kills / deaths;

                if (kdRatio > bestChampionRatio)
                {
                    bestChampionRatio = kdRatio;
                    bestChampion = kvp.Key;
                }
            }
        }

        _localPlayerStatsProfile.BestCharacter = bestChampion;
    }

    /// <summary>
    /// Counts the game for the current champion and saves streak data, but leaves wins, losses and
    /// the win streak untouched.
    /// </summary>
    public void RecordPlayerLeftGame()
    {
        ChampionProfile profile = LoadoutManager.Instance.GetCurrentPlayerProfile();
        if (profile != null)
        {
            LocalPlayerStats.AddGameAsCharacterCount(profile.ChampionOwner);
        }
        RecordKillStreaks();
    }

    /// <summary>
    /// A match is ranked when the room has a "Rank" custom property. The win streak only changes in
    /// ranked matches: a win after -3 gives 1, a win after 2 gives 3, a loss after 2 gives -1, and
    /// a loss after -1 gives -2.
    /// </summary>
    public void RecordMatchEnd(int winningTeam, int playerTeam)
    {
        // If both teams are the spectator value, this still counts as a win.
        bool localUserOnWinningTeam = (playerTeam == winningTeam);

        ChampionProfile profile = LoadoutManager.Instance.GetCurrentPlayerProfile();

        bool isRankedMatch = PhotonNetwork.room.customProperties.ContainsKey("Rank");

        if (profile != null)
        {
            LocalPlayerStats.AddGameAsCharacterCount(profile.ChampionOwner);
        }

        if (localUserOnWinningTeam)
        {
            Instance.LocalPlayerStats.GamesWon++;
            if (isRankedMatch)
            {
                if (_winStreak >= 0)
                {
                    _winStreak++;
                }
                else
                {
                    _winStreak = 1;
                }
            }
        }
        else if (winningTeam != (int)Enums.TeamNumbers.Spectator)
        {
            Instance.LocalPlayerStats.GamesLost++;
            if (isRankedMatch)
            {
                if (_winStreak <= 0)
                {
                    _winStreak--;
                }
                else
                {
                    _winStreak = -1;
                }
            }
        }
        else if (isRankedMatch)
        {
            _winStreak = 0;
        }

        RecordKillStreaks();
    }

    /// <summary>
    /// Raises the local profile's best streak to this match's best. It also appends the local
    /// player's still-open streak, if above zero, to the finished-streak list without resetting it.
    /// </summary>
    private void RecordKillStreaks()
    {
        string gamerTag = UserManager.CurrentUser.GamerTag;

        if (_highestKillStreak.ContainsKey(gamerTag)
            && _localPlayerStatsProfile.HighestKillStreak < _highestKillStreak[gamerTag])
        {
            _localPlayerStatsProfile.HighestKillStreak = _highestKillStreak[gamerTag];
        }

        if (_currentKillStreak.ContainsKey(gamerTag))
        {
            if (!_killStreaks.ContainsKey(gamerTag))
            {
                _killStreaks.Add(gamerTag, new List<int>());
            }

            if (_currentKillStreak[gamerTag] > 0)
            {
                _killStreaks[gamerTag].Add(_currentKillStreak[gamerTag]);
            }

            int totalKillsFromStreaks = 0;
            foreach (int streakCount in _killStreaks[gamerTag])
            {
                totalKillsFromStreaks += streakCount;
            }
        }
    }

    /// <summary>
    /// Resets only per-match data; stored profiles, the local profile and the win streak survive.
    /// </summary>
    public void ClearKillHistory()
    {
        _numberOfKills.Clear();
        _numberOfDeaths.Clear();
        _numberOfKillStreaks.Clear();
        _numberOfDoubleKills.Clear();
        _highestKillStreak.Clear();
        _lastKillTime.Clear();
        _currentKillStreak.Clear();
        _numberOfFlagCaptures.Clear();
        _killerToKilledHistory.Clear();
        _killStreaks.Clear();
    }

    /// <summary>
    /// Unknown names give 0.
    /// </summary>
    public int Kills(string playerName)
    {
        if (_numberOfKills.ContainsKey(playerName))
        {
            return _numberOfKills[playerName];
        }

        return 0;
    }

    public int Deaths(string playerName)
    {
        if (_numberOfDeaths.ContainsKey(playerName))
        {
            return _numberOfDeaths[playerName];
        }

        return 0;
    }

    /// <summary>
    /// Entries are created before being incremented. A self-kill adds to both the kill and death
    /// tables, but the local profile counts it only as a death. The streak update runs last so it
    /// sees the new counts.
    /// </summary>
    public void RecordKill(string killer, string victim)
    {
        if (!_numberOfDeaths.ContainsKey(victim))
        {
            _numberOfDeaths.Add(victim, 0);
        }

        if (!_numberOfKills.ContainsKey(killer))
        {
            _numberOfKills.Add(killer, 0);
        }

        if (!_killerToKilledHistory.ContainsKey(killer))
        {
            _killerToKilledHistory.Add(killer, new Dictionary<string, int>());
            _killerToKilledHistory[killer].Add(victim, 0);
        }
        else if (!_killerToKilledHistory[killer].ContainsKey(victim))
        {
            _killerToKilledHistory[killer].Add(victim, 0);
        }

        _killerToKilledHistory[killer][victim]++;
        _numberOfKills[killer]++;
        _numberOfDeaths[victim]++;

        string gamerTag = UserManager.CurrentUser.GamerTag;

        if (gamerTag == killer && victim != killer)
        {
            _localPlayerStatsProfile.TotalKills++;
        }

        if (gamerTag == victim)
        {
            _localPlayerStatsProfile.TotalDeaths++;
        }

        UpdateKillStreak(killer, victim);
    }

    /// <summary>
    /// Any name is accepted; only the local gamer tag also updates the lasting profile total.
    /// </summary>
    public void RecordFlagCapture(string captor)
    {
        if (!_numberOfFlagCaptures.ContainsKey(captor))
        {
            _numberOfFlagCaptures.Add(captor, 0);
        }

        if (captor == UserManager.CurrentUser.GamerTag)
        {
            _localPlayerStatsProfile.FlagCaptureTotal++;
        }

        _numberOfFlagCaptures[captor]++;
    }

    /// <summary>
    /// Adding the same UserId again replaces the earlier profile.
    /// </summary>
    public void AddPlayerStatsProfile(PlayerStatsProfile profile)
    {
        _playerProfiles[profile.UserId] = profile;
    }

    /// <summary>
    /// Reads the "PlayerProfile" Hashtable from the player's Photon custom properties, and does
    /// nothing if it is missing or of another type.
    /// </summary>
    public void AddPlayerStatsProfile(PhotonPlayer photonPlayer)
    {
        if ((photonPlayer != null) && (photonPlayer.customProperties != null) && (photonPlayer.customProperties.ContainsKey("PlayerProfile")))
        {
            ExitGames.Client.Photon.Hashtable hash = photonPlayer.customProperties["PlayerProfile"] as ExitGames.Client.Photon.Hashtable;
            if (hash != null)
            {
                AddPlayerStatsProfile(new PlayerStatsProfile(hash));
            }
        }
    }

    /// <summary>
    /// First tries an exact UserId key, then a case-insensitive gamer-tag match over all profiles,
    /// returning the first hit in dictionary order or null. A null argument throws from
    /// TryGetValue.
    /// </summary>
    public PlayerStatsProfile GetPlayerStatsProfile(string userIdOrDisplayName)
    {
        PlayerStatsProfile playerStatsProfile = null;
        _playerProfiles.TryGetValue(userIdOrDisplayName, out playerStatsProfile);

        if (playerStatsProfile != null)
        {
            return playerStatsProfile;
        }

        //Otherwise, they gave us a display name.  We want to return the profile based on that display name.
        if (_playerProfiles != null)
        {
            foreach (PlayerStatsProfile profile in _playerProfiles.Values)
            {
                if ((profile != null) && (!ObmeLorStringUtils.IsNullOrEmpty(profile.GamerTag)) && (profile.GamerTag.ToLower() == userIdOrDisplayName.ToLower()))
                {
                    return profile;
                }
            }
        }

        return null;
    }

    public List<string> GetPlayerStatsProfileIds()
    {
        // A copy, so callers may change it without touching the profile table.
        List<string> returnValue = new List<string>(_playerProfiles.Keys);
        return returnValue;
    }

    /// <summary>
    /// This and the next three getters return 0 for players with no entry.
    /// </summary>
    public int GetHighestKillStreak(string gamerTag)
    {
        int killStreak = 0;

        if (_highestKillStreak.ContainsKey(gamerTag))
        {
            killStreak = _highestKillStreak[gamerTag];
        }

        return killStreak;
    }

    public int GetNumberOfKillStreaks(string gamerTag)
    {
        int killStreaks = 0;

        if (_numberOfKillStreaks.ContainsKey(gamerTag))
        {
            killStreaks = _numberOfKillStreaks[gamerTag];
        }

        return killStreaks;
    }

    public int GetNumberOfDoubleKills(string gamerTag)
    {
        int doubleKills = 0;

        if (_numberOfDoubleKills.ContainsKey(gamerTag))
        {
            doubleKills = _numberOfDoubleKills[gamerTag];
        }

        return doubleKills;
    }

    public int GetCurrentKillStreak(string gamerTag)
    {
        int killStreak = 0;

        if (_currentKillStreak.ContainsKey(gamerTag))
        {
            killStreak = _currentKillStreak[gamerTag];
        }

        return killStreak;
    }

    /// <summary>
    /// Scores each player as kills minus deaths. Only players who have a kills entry are
    /// considered, and the score must be above zero, so an empty string means no one came out
    /// ahead. For example, A with 5 kills and 2 deaths scores 3, and B with 4 kills and 0 deaths
    /// scores 4, so B wins; ties go to the first player enumerated.
    /// </summary>
    public string GetDeathMatchMostValuablePlayer()
    {
        string mvp = string.Empty;
        int highestScore = 0;

        foreach (KeyValuePair<string, int> kvp in _numberOfKills)
        {
            if (highestScore < (kvp.Value - Deaths(kvp.Key)))
            {
                mvp = kvp.Key;
                highestScore = kvp.Value - Deaths(kvp.Key);
            }
        }

        return mvp;
    }

    /// <summary>
    /// Highest capture count wins, with ties going to the first player enumerated; returns empty
    /// when no flags were captured.
    /// </summary>
    public string GetCaptureTheFlagMostValuablePlayer()
    {
        string mvp = string.Empty;
        int highestScore = 0;

        foreach (KeyValuePair<string, int> kvp in _numberOfFlagCaptures)
        {
            if (highestScore < kvp.Value)
            {
                mvp = kvp.Key;
                highestScore = kvp.Value;
            }
        }

        return mvp;
    }

    public int GetNumberOfFlagsCaptured(string player)
    {
        return _numberOfFlagCaptures.ContainsKey(player) ? _numberOfFlagCaptures[player] : 0;
    }

    /// <summary>
    /// When history exists, this returns the live inner table, so edits to it change the stored
    /// history. Otherwise it returns a new empty table that is not stored.
    /// </summary>
    public Dictionary<string, int> GetKillerHistory(string killer)
    {
        Dictionary<string,int> killerHistory = new Dictionary<string, int>();
        if (_killerToKilledHistory.ContainsKey(killer))
        {
            killerHistory = _killerToKilledHistory[killer];
        }

        return killerHistory;
    }

    /// <summary>
    /// The victim's streak is ended first, crediting the killer, so a victim's streak-ended event
    /// fires before the killer's update. The window runs from the previous kill, not the first. For
    /// kills at t=10, 50 and 120: 50 &lt; 70 makes the streak 2, but 120 ≥ 110 ends it as a double
    /// kill and restarts it at 1.
    /// </summary>
    private void UpdateKillStreak(string killer, string victim)
    {
        EndKillStreak(victim, killer);
        if (_lastKillTime.ContainsKey(killer))
        {
            if (Time.time < _lastKillTime[killer] + KILL_STREAK_LIMIT)
            {
                // The entry always exists here, because a killer's first kill creates both the
                // time and streak entries. A streak zeroed by a death resumes at 1.
                ++_currentKillStreak[killer];
                if (_highestKillStreak.ContainsKey(killer))
                {
                    if (_currentKillStreak[killer] > _highestKillStreak[killer])
                    {
                        _highestKillStreak[killer] = _currentKillStreak[killer];
                    }
                }
                else
                {
                    _highestKillStreak.Add(killer, _currentKillStreak[killer]);
                }

                // This check matches on the Photon player name, while the profile update below
                // matches on the gamer tag.
                if (_currentKillStreak[killer] >= MIN_KILL_STREAK_SIZE && killer == PhotonNetwork.playerName)
                {
                    AchievementManager.Instance.CheckNumberOfKillStreaksInProgress();
                }
            }
            else
            {
                EndKillStreak(killer);
                _currentKillStreak[killer] = 1;
            }

            if (killer == UserManager.CurrentUser.GamerTag)
            {
                if (_localPlayerStatsProfile.HighestKillStreak < _currentKillStreak[killer])
                {
                    _localPlayerStatsProfile.HighestKillStreak = _currentKillStreak[killer];
                }
            }

            _lastKillTime[killer] = Time.time;
        }
        else
        {
            // First kill by this player: seed the per-player counters and start a streak of 1.
            if (!_lastKillTime.ContainsKey(killer))
            {
                _lastKillTime.Add(killer, Time.time);
            }

            if (!_highestKillStreak.ContainsKey(killer))
            {
                _highestKillStreak.Add(killer, 0);
            }

            if (!_numberOfKillStreaks.ContainsKey(killer))
            {
                _numberOfKillStreaks.Add(killer, 0);
            }

            if (!_numberOfDoubleKills.ContainsKey(killer))
            {
                _numberOfDoubleKills.Add(killer, 0);
            }

            if (!_currentKillStreak.ContainsKey(killer))
            {
                _currentKillStreak.Add(killer, 1);
            }
            else
            {
                _currentKillStreak[killer] = 1;
            }
        }

        // Invoke an update event.
        if (killStreakUpdated != null)
        {
            // Fires after every kill with the killer's current streak length.
            killStreakUpdated(new KillStreakInfo(killer, victim, _currentKillStreak[killer]));
        }
    }

    /// <summary>
    /// A streak of exactly 2 adds a double kill. A streak of 3 or more is recorded, counted and
    /// announced. A streak of 0 or 1 is just reset. Players with no streak entry are left
    /// untouched.
    /// </summary>
    private void EndKillStreak(string gamerTag, string killedBy = "")
    {
        if (_currentKillStreak.ContainsKey(gamerTag))
        {
            if (_currentKillStreak[gamerTag] == DOUBLE_KILL_SIZE)
            {
                if (!_numberOfDoubleKills.ContainsKey(gamerTag))
                {
                    _numberOfDoubleKills.Add(gamerTag, 0);
                }

                ++_numberOfDoubleKills[gamerTag];
            }
            else if (_currentKillStreak[gamerTag] >= MIN_KILL_STREAK_SIZE)
            {
                if (!_killStreaks.ContainsKey(gamerTag))
                {
                    _killStreaks.Add(gamerTag, new List<int>());
                }

                _killStreaks[gamerTag].Add(_currentKillStreak[gamerTag]);

                if (!_numberOfKillStreaks.ContainsKey(gamerTag))
                {
                    _numberOfKillStreaks.Add(gamerTag, 0);
                }

                ++_numberOfKillStreaks[gamerTag];

                if (killStreakEnded != null)
                {
                    KillStreakInfo info = new KillStreakInfo(killedBy, gamerTag, _currentKillStreak[gamerTag]);
                    killStreakEnded(info);
                }
            }

            _currentKillStreak[gamerTag] = 0;
        }
    }

    private void SetupMatchEndEvent()
    {
        if (this != null)
        {
            // Hooked at every match start and removed by the handler itself.
            BBLGameManager.Instance.OnMatchEnded += EndKillStreakOnMatchEnd;
        }
    }

    /// <summary>
    /// At match end, closes the local player's open streak so it is counted, then runs the kill
    /// achievement checks and unhooks itself until the next match start.
    /// </summary>
    private void EndKillStreakOnMatchEnd(Enums.TeamNumbers winningTeam)
    {
        if (this != null)
        {
            EndKillStreak(PhotonNetwork.playerName);
            AchievementManager.Instance.CheckLocalKillAchievements();
            BBLGameManager.Instance.OnMatchEnded -= EndKillStreakOnMatchEnd;
        }
    }

    private void TryGetCurrentUserRank()
    {
    }

    public void SetPlayerRank()
    {
    }

    public void SetWinStreak(int streak)
    {
        // Overwrites the signed run directly, bypassing the win and loss rules in RecordMatchEnd.
        _winStreak = streak;
    }

    // Handle local logout.
    private void HandleLogout()
    {
        if (this != null)
        {
            // Creates a new profile object, so anything still holding the old one keeps the old
            // values.
            _localPlayerStatsProfile = new PlayerStatsProfile();
        }
    }

    /// <summary>
    /// Removes only the player's kills entry by Photon name, so their deaths, streaks and captures
    /// remain. It logs a warning when the player is null or absent, and raises the scoreboard event
    /// in every case.
    /// </summary>
    private void RemovePlayerFromRank(PhotonPlayer player)
    {
        if (player != null && _numberOfKills.ContainsKey(player.name))  
        {
            _numberOfKills.Remove(player.name);
        }
        else
        {
            Debug.LogWarning("Can't find player to remove from scoreboard");
        }

        // Invoke an update event.
        if (playerRemovedFromScoreboard != null)
        {
            playerRemovedFromScoreboard();
        }
    }

}
