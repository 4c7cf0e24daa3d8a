/*
 * Turns game events into spoken announcements for the local player. Event handlers are subscribed
 * in Awake, and also in WaitForMatchSetupToCompleteCoroutine once a non-Challenge match has a
 * local player. Each handler pushes a priority value and a sequence of announcer events onto a
 * shared AnnouncerQueue. Update takes one entry from that queue whenever nothing is playing and
 * starts PlayAnnouncerEvents, which plays each event's clip from the active AnnouncerPack in turn.
 * The handlers keep the last scores and timer value, so they fire only when a threshold is crossed
 * rather than on every update.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class AnnouncerManager : MonoBehaviour
{
    private static readonly string DEFAULT_ANNOUNCER = "Default";
    private const int SECONDS_IN_MINUTE = 60;

    /// <summary>
    /// Lazily creates a persistent GameObject that carries this component when none exists.
    /// AddComponent runs Awake, which also assigns _instance, so the returned object is the new
    /// component.
    /// </summary>
    public static AnnouncerManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("AnnouncerManager");
                _instance = go.AddComponent<AnnouncerManager>();
                go.AddComponent<DontDestroyOnLoad>();
            }

            return _instance;
        }
    }

    private AnnouncerPack ActiveAnnouncer
    {
        // Loads the Default pack from Announcer/ on first use when no pack has been set. The
        // as-cast leaves the field null if the loaded object is not an AnnouncerPack, and in that
        // case the next access tries the load again.
        get
        {
            if (_activeAnnouncer == null)
            {
                _activeAnnouncer = ObmeLorResources.Instance.Load("Announcer/" + DEFAULT_ANNOUNCER) as AnnouncerPack;
            }
            return _activeAnnouncer;
        }
    }

    private AnnouncerPack _activeAnnouncer;
    private AnnouncerQueue _eventsQueue;
    /// <summary>
    /// True from the first step of PlayAnnouncerEvents until its last clip ends. Update starts no
    /// new entry while this is set, so queued announcements never overlap.
    /// </summary>
    private bool _isPlaying;

    /// <summary>
    /// Timer and score values from the previous update, compared with the new ones to detect when a
    /// value is crossed. The two scores are reset each time the match handlers are subscribed.
    /// </summary>
    private float _lastGameTime;
    private int _lastTeamOneScore;
    private int _lastTeamTwoScore;

    private static AnnouncerManager _instance;

    /// <summary>
    /// Subscribes to player and match-start events. GameMode first creates the announcer after its
    /// match has started, so a match already under way is handled here.
    /// </summary>
    protected void Awake()
    {
        _instance = this;
        gameObject.tag = "Manager";
        PlayerInfoManager.Instance.killStreakUpdated += HandleKillStreakUpdated;
        PlayerInfoManager.Instance.killStreakEnded += HandleKillStreakEnded;
        BBLGameManager.Instance.OnStartMatch += HandleMatchStarted;
        _eventsQueue = new AnnouncerQueue();
        if (BBLGameManager.Instance.MatchHasStarted)
            HandleMatchStarted();
    }

    protected void Update()
    {
        // StartCoroutine runs PlayAnnouncerEvents up to its first yield at once, so _isPlaying is
        // already true before the next frame and only one queue entry is taken at a time. If every
        // clip in an entry is null, the coroutine finishes immediately and the next entry can
        // start on the following frame.
        if (!_isPlaying)
        {
            if (_eventsQueue == null)
            {
                _eventsQueue = new AnnouncerQueue();
            }
            AnnouncerQueue.AnnouncerEventPriority curAnnouncerEvent = _eventsQueue.DequeueEvent();
            if (curAnnouncerEvent != null)
            {
                StartCoroutine(PlayAnnouncerEvents(curAnnouncerEvent.events));
            }
        }
    }

    protected void OnDestroy()
    {
        PlayerInfoManager.Instance.killStreakUpdated -= HandleKillStreakUpdated;
        PlayerInfoManager.Instance.killStreakEnded -= HandleKillStreakEnded;
        BBLGameManager.Instance.OnStartMatch -= HandleMatchStarted;
    }

    public void SetActiveAnnouncer(AnnouncerPack pack )
    {
        _activeAnnouncer = pack;
    }

    /// <summary>
    /// An empty prefab name, or a load that does not yield an AnnouncerPack, leaves the current
    /// pack in place.
    /// </summary>
    public void SetActiveAnnouncer( AnnouncerProfile profile )
    {
        if( !string.IsNullOrEmpty( profile.AnnouncerPackPrefabName ))
        {
            AnnouncerPack pack = ObmeLorResources.Instance.Load("Announcer/" + profile.AnnouncerPackPrefabName) as AnnouncerPack;
            if( pack != null )
            {
                _activeAnnouncer = pack;
            }
        }
    }

    /// <summary>
    /// Events play strictly in array order, and each clip is followed by a wait equal to its
    /// length, so the next clip starts only after the previous one has ended.
    /// </summary>
    private IEnumerator PlayAnnouncerEvents( Enums.AnnouncerEvents[] events )
    {
        _isPlaying = true;
        foreach( Enums.AnnouncerEvents e in events )
        {
            AudioClip announcerEventClip = ActiveAnnouncer.GetAudioclipForEvent(e);
            // A null clip from the pack is skipped, so later announcements still play.
            if (announcerEventClip == null)
            {
                continue;
            }
            AudioManager.Instance.PlayAudioClip(announcerEventClip, 1f, null);
            yield return new WaitForSeconds(announcerEventClip.length);
        }
        _isPlaying = false;
    }

    private void HandleKillStreakUpdated(PlayerInfoManager.KillStreakInfo info)
    {
        // Only the current user's own streaks are announced, and only at exactly 3, 4, 5, 8 or 10
        // kills; counts such as 6 or 11 enqueue nothing. The priority passed grows with the
        // streak, from 1 for three kills to 5 for ten.
        if (info.killer == UserManager.CurrentUser.GamerTag)
        {
            if (info.streakCount == 10)
            {
                _eventsQueue.EnqueueEvent(new AnnouncerQueue.AnnouncerEventPriority(5, new Enums.AnnouncerEvents[] { Enums.AnnouncerEvents.KillStreak10 }));
            }
            else if (info.streakCount == 8)
            {
                _eventsQueue.EnqueueEvent(new AnnouncerQueue.AnnouncerEventPriority(4, new Enums.AnnouncerEvents[] { Enums.AnnouncerEvents.KillStreak8 }));
            }
            else if (info.streakCount == 5)
            {
                _eventsQueue.EnqueueEvent(new AnnouncerQueue.AnnouncerEventPriority(3, new Enums.AnnouncerEvents[] { Enums.AnnouncerEvents.KillStreak5 }));
            }
            else if (info.streakCount == 4)
            {
                _eventsQueue.EnqueueEvent(new AnnouncerQueue.AnnouncerEventPriority(2, new Enums.AnnouncerEvents[] { Enums.AnnouncerEvents.KillStreak4 }));
            }
            else if (info.streakCount == 3)
            {
                _eventsQueue.EnqueueEvent(new AnnouncerQueue.AnnouncerEventPriority(1, new Enums.AnnouncerEvents[] { Enums.AnnouncerEvents.KillStreak3 }));
            }
        }
    }

    private void HandleKillStreakEnded(PlayerInfoManager.KillStreakInfo info)
    {
        if (info.killer == UserManager.CurrentUser.GamerTag)
        {
            // Enqueues a one-element array holding the enum's default value, with priority 0.
            _eventsQueue.EnqueueEvent(new AnnouncerQueue.AnnouncerEventPriority(0, new Enums.AnnouncerEvents[1]));
        }
    }

    private void HandleMatchStarted()
    {
        StartCoroutine(WaitForMatchSetupToCompleteCoroutine());
    }

    /// <summary>
    /// Polls once per frame until the local player component exists, because AnnounceGameStart
    /// reads it. Challenge matches stop here and get no match announcements.
    /// </summary>
    IEnumerator WaitForMatchSetupToCompleteCoroutine()
    {
        while (GameObjectManager.Instance.LocalPlayerComponent == null)
        {
            yield return null;
        }

        if (BBLGameManager.Instance.CurrentGameModeType == Enums.GameModeType.Challenge)
            yield break;

        _lastTeamOneScore = 0;
        _lastTeamTwoScore = 0;
        // Removing each handler before adding it keeps exactly one subscription per handler, even
        // when the match-start path runs more than once, such as from both Awake and OnStartMatch.
        // Removing a handler that is not subscribed does nothing.
        BBLGameManager.Instance.EventSpawned -= HandleEventSpawned;
        BBLGameManager.Instance.EventSpawned += HandleEventSpawned;
        BBLGameManager.Instance.OnMatchEnded -= HandleMatchEnded;
        BBLGameManager.Instance.OnMatchEnded += HandleMatchEnded;
        BBLGameManager.Instance.UpdateScore -= HandleScoresUpdated;
        BBLGameManager.Instance.UpdateScore += HandleScoresUpdated;
        BBLGameManager.Instance.FlagPickedUp -= HandleFlagPickedUp;
        BBLGameManager.Instance.FlagPickedUp += HandleFlagPickedUp;
        BBLGameManager.Instance.FlagReturned -= HandleFlagReturned;
        BBLGameManager.Instance.FlagReturned += HandleFlagReturned;
        BBLGameManager.Instance.UpdateGameTime -= HandleGameTimerUpdated;
        BBLGameManager.Instance.UpdateGameTime += HandleGameTimerUpdated;
    }

    /// <summary>
    /// Queues MatchStart, TeamID and the team color as one entry, so PlayAnnouncerEvents plays the
    /// three parts back to back without another entry between them.
    /// </summary>
    public void AnnounceGameStart()
    {
        // The red team is announced as RedTeam and any other color as BlueTeam.
        Enums.AnnouncerEvents teamColorAnnouncement = 
            GameObjectManager.Instance.LocalPlayerComponent.CurrentTeamColor == Color.red
            ? Enums.AnnouncerEvents.RedTeam : Enums.AnnouncerEvents.BlueTeam;
        _eventsQueue.EnqueueEvent(new AnnouncerQueue.AnnouncerEventPriority( 5000, new Enums.AnnouncerEvents[] { Enums.AnnouncerEvents.MatchStart, Enums.AnnouncerEvents.TeamID, teamColorAnnouncement }));
    }

    private void HandleEventSpawned( EventBase eventSpawned )
    {
        _eventsQueue.EnqueueEvent(new AnnouncerQueue.AnnouncerEventPriority(2002, new Enums.AnnouncerEvents[] { Enums.AnnouncerEvents.EventSpawn }));
    }

    /// <summary>
    /// The player argument is not read, so every call queues the same Overclock entry.
    /// </summary>
    public void PlayerOverclocked( Player player )
    {
        _eventsQueue.EnqueueEvent(new AnnouncerQueue.AnnouncerEventPriority(2001, new Enums.AnnouncerEvents[] { Enums.AnnouncerEvents.Overclock }));
    }

    /// <summary>
    /// Announcements fire only when the whole-second value steps between two specific values across
    /// consecutive updates, so each fires once per crossing. For example, a previous time of 60.4
    /// and a new time of 59.8 give oldMinutes 1 and minutes 0, which queues OneMinuteRemains. A
    /// step from 11.2 to 10.9 gives oldSeconds 11 and seconds 10, which queues Ten. If an update
    /// skips a whole second, that second is not announced.
    /// </summary>
    private void HandleGameTimerUpdated( float time, bool redText )
    {
        int minutes = ((int)time) / SECONDS_IN_MINUTE;
        int seconds = ((int)time) % SECONDS_IN_MINUTE;

        int oldMinutes = ((int)_lastGameTime) / SECONDS_IN_MINUTE;
        int oldSeconds = ((int)_lastGameTime) % SECONDS_IN_MINUTE;

        // Stored before the checks, so the next call always compares against this call's time. The
        // checks below then run only in the final minute.
        _lastGameTime = time;

        if (minutes == 0)
        {
            if (oldMinutes == 1)
            {
                _eventsQueue.EnqueueEvent(new AnnouncerQueue.AnnouncerEventPriority(4000, new Enums.AnnouncerEvents[] { Enums.AnnouncerEvents.OneMinuteRemains }));
            }
            else if (oldSeconds == 31 && seconds == 30)
            {
                _eventsQueue.EnqueueEvent(new AnnouncerQueue.AnnouncerEventPriority(4001, new Enums.AnnouncerEvents[] { Enums.AnnouncerEvents.ThirtySecondsRemains }));
            }
            else if (oldSeconds == 11 && seconds == 10)
            {
                _eventsQueue.EnqueueEvent(new AnnouncerQueue.AnnouncerEventPriority(7009, new Enums.AnnouncerEvents[] { Enums.AnnouncerEvents.Ten }));
            }
            else if (oldSeconds == 10 && seconds == 9)
            {
                _eventsQueue.EnqueueEvent(new AnnouncerQueue.AnnouncerEventPriority(7008, new Enums.AnnouncerEvents[] { Enums.AnnouncerEvents.Nine }));
            }
            else if (oldSeconds == 9 && seconds == 8)
            {
                _eventsQueue.EnqueueEvent(new AnnouncerQueue.AnnouncerEventPriority(7007, new Enums.AnnouncerEvents[] { Enums.AnnouncerEvents.Eight }));
            }
            else if (oldSeconds == 8 && seconds == 7)
            {
                _eventsQueue.EnqueueEvent(new AnnouncerQueue.AnnouncerEventPriority(7006, new Enums.AnnouncerEvents[] { Enums.AnnouncerEvents.Seven }));
            }
            else if (oldSeconds == 7 && seconds == 6)
            {
                _eventsQueue.EnqueueEvent(new AnnouncerQueue.AnnouncerEventPriority(7005, new Enums.AnnouncerEvents[] { Enums.AnnouncerEvents.Six }));
            }
            else if (oldSeconds == 6 && seconds == 5)
            {
                _eventsQueue.EnqueueEvent(new AnnouncerQueue.AnnouncerEventPriority(7004, new Enums.AnnouncerEvents[] { Enums.AnnouncerEvents.Five }));
            }
            else if (oldSeconds == 5 && seconds == 4)
            {
                _eventsQueue.EnqueueEvent(new AnnouncerQueue.AnnouncerEventPriority(7003, new Enums.AnnouncerEvents[] { Enums.AnnouncerEvents.Four }));
            }
            else if (oldSeconds == 4 && seconds == 3)
            {
                _eventsQueue.EnqueueEvent(new AnnouncerQueue.AnnouncerEventPriority(7002, new Enums.AnnouncerEvents[] { Enums.AnnouncerEvents.Three }));
            }
            else if (oldSeconds == 3 && seconds == 2)
            {
                _eventsQueue.EnqueueEvent(new AnnouncerQueue.AnnouncerEventPriority(7001, new Enums.AnnouncerEvents[] { Enums.AnnouncerEvents.Two }));
            }
            else if (oldSeconds == 2 && seconds == 1)
            {
                _eventsQueue.EnqueueEvent(new AnnouncerQueue.AnnouncerEventPriority(7000, new Enums.AnnouncerEvents[] { Enums.AnnouncerEvents.One }));
            }
        }
    }

    private void HandleMatchEnded( Enums.TeamNumbers winningTeam )
    {
        // A Spectator winner is treated as a tied match.
        if( winningTeam == Enums.TeamNumbers.Spectator )
        {
            _eventsQueue.EnqueueEvent(new AnnouncerQueue.AnnouncerEventPriority(4004, new Enums.AnnouncerEvents[] { Enums.AnnouncerEvents.Tied }));
        }
        else
        {
            // Team Two winning is announced as RedTeam and any other winner as BlueTeam.
            Enums.AnnouncerEvents teamColorAnnouncement =
                winningTeam == Enums.TeamNumbers.Two ? Enums.AnnouncerEvents.RedTeam : Enums.AnnouncerEvents.BlueTeam;
            _eventsQueue.EnqueueEvent(new AnnouncerQueue.AnnouncerEventPriority(4002, new Enums.AnnouncerEvents[] { teamColorAnnouncement, Enums.AnnouncerEvents.Victory }));
        }
    }

    private void HandleScoresUpdated(int teamOne, int teamTwo )
    {
        // These counts are the points each team still needs, MatchEndPoints minus its score, so a
        // lower count means a team is closer to winning.
        int teamOneKillCount = BBLGameManager.Instance.MatchEndPoints - teamOne;
        int teamTwoKillCount = BBLGameManager.Instance.MatchEndPoints - teamTwo;
        int teamOneOldKillCount = BBLGameManager.Instance.MatchEndPoints - _lastTeamOneScore;
        int teamTwoOldKillCount = BBLGameManager.Instance.MatchEndPoints - _lastTeamTwoScore;

        // Compares each team's previous score with the other team's new score. For example, going
        // from 3–3 to 4–3 gives 3 <= 3 and 4 > 3, so team one's lead is queued, announced as
        // BlueTeam. The next update, to 5–3, gives 4 <= 3, which is false, so the lead is not
        // repeated. Team two taking the lead is announced as RedTeam.
        if( _lastTeamOneScore <= teamTwo && teamOne > teamTwo )
        {
            _eventsQueue.EnqueueEvent( new AnnouncerQueue.AnnouncerEventPriority( 2000, new Enums.AnnouncerEvents[] { Enums.AnnouncerEvents.BlueTeam, Enums.AnnouncerEvents.TakeTheLead}));
        }
        else if( _lastTeamTwoScore <= teamOne && teamTwo > teamOne )
        {
            _eventsQueue.EnqueueEvent(new AnnouncerQueue.AnnouncerEventPriority(2000, new Enums.AnnouncerEvents[] { Enums.AnnouncerEvents.RedTeam, Enums.AnnouncerEvents.TakeTheLead } ));
        }

        switch( BBLGameManager.Instance.CurrentGameModeType )
        {
            case Enums.GameModeType.DeathMatch:

                // Queues a milestone only for a team that has just reached exactly 10, 5 or 1
                // remaining while needing fewer points than the other team. For example, with
                // MatchEndPoints 25 and scores moving from 14–9 to 15–9, team one goes from 11 to
                // 10 remaining while team two still needs 16, so Ten and KillsRemaining are
                // queued. Equal remaining counts announce nothing.
                if( ( teamOneKillCount == 10 && teamOneOldKillCount > 10 && teamOneKillCount < teamTwoKillCount ) 
                    || ( teamTwoKillCount == 10 && teamTwoOldKillCount > 10 && teamTwoKillCount < teamOneKillCount ))
                {
                    _eventsQueue.EnqueueEvent(new AnnouncerQueue.AnnouncerEventPriority(3000, new Enums.AnnouncerEvents[] { Enums.AnnouncerEvents.Ten, Enums.AnnouncerEvents.KillsRemaining } ));
                }
                else if( ( teamOneKillCount == 5 && teamOneOldKillCount > 5 && teamOneKillCount < teamTwoKillCount ) 
                    || ( teamTwoKillCount == 5 && teamTwoOldKillCount > 5 && teamTwoKillCount < teamOneKillCount ))
                {
                    _eventsQueue.EnqueueEvent(new AnnouncerQueue.AnnouncerEventPriority(3000, new Enums.AnnouncerEvents[] { Enums.AnnouncerEvents.Five, Enums.AnnouncerEvents.KillsRemaining } ));
                }
                else if( ( teamOneKillCount == 1 && teamOneOldKillCount > 1 && teamOneKillCount < teamTwoKillCount ) 
                    || ( teamTwoKillCount == 1 && teamTwoOldKillCount > 1 && teamTwoKillCount < teamOneKillCount ))
                {
                    _eventsQueue.EnqueueEvent(new AnnouncerQueue.AnnouncerEventPriority(3001, new Enums.AnnouncerEvents[] { Enums.AnnouncerEvents.OneKillRemains } ));
                }
                break;
            case Enums.GameModeType.CaptureTheFlag:
                // Any score increase counts as a capture: team one's is announced as RedTeam and
                // team two's as BlueTeam. Both are queued if both scores rose in the same update.
                if( _lastTeamOneScore < teamOne )
                {
                    _eventsQueue.EnqueueEvent(new AnnouncerQueue.AnnouncerEventPriority(1001, new Enums.AnnouncerEvents[] { Enums.AnnouncerEvents.RedTeam, Enums.AnnouncerEvents.FlagCaptured }));    
                }

                if (_lastTeamTwoScore < teamTwo)
                {
                    _eventsQueue.EnqueueEvent(new AnnouncerQueue.AnnouncerEventPriority(1001, new Enums.AnnouncerEvents[] { Enums.AnnouncerEvents.BlueTeam, Enums.AnnouncerEvents.FlagCaptured }));
                }
                break;
        }

        // Stored last so that every comparison above uses the previous update's scores.
        _lastTeamOneScore = teamOne;
        _lastTeamTwoScore = teamTwo;
    }

    private void HandleFlagReturned( Flag flag )
    {
        // TeamId 1 is announced as RedTeam and TeamId 0 as BlueTeam; any other id queues nothing.
        if (flag.TeamId == 1)
        {
            _eventsQueue.EnqueueEvent(new AnnouncerQueue.AnnouncerEventPriority(1002, new Enums.AnnouncerEvents[] { Enums.AnnouncerEvents.RedTeam, Enums.AnnouncerEvents.FlagReturned }));
        }

        if (flag.TeamId == 0)
        {
            _eventsQueue.EnqueueEvent(new AnnouncerQueue.AnnouncerEventPriority(1002, new Enums.AnnouncerEvents[] { Enums.AnnouncerEvents.BlueTeam, Enums.AnnouncerEvents.FlagReturned }));
        }
    }

    private void HandleFlagPickedUp( Flag flag )
    {
        // Uses the reverse of HandleFlagReturned's mapping: TeamId 1 is announced as BlueTeam and
        // TeamId 0 as RedTeam, and other ids queue nothing.
        if( flag.TeamId == 1 )
        {
            _eventsQueue.EnqueueEvent( new AnnouncerQueue.AnnouncerEventPriority(1000, new Enums.AnnouncerEvents[] { Enums.AnnouncerEvents.BlueTeam, Enums.AnnouncerEvents.FlagPickedUp }));
        }

        if (flag.TeamId == 0)
        {
            _eventsQueue.EnqueueEvent(new AnnouncerQueue.AnnouncerEventPriority(1000, new Enums.AnnouncerEvents[] { Enums.AnnouncerEvents.RedTeam, Enums.AnnouncerEvents.FlagPickedUp }));
        }
    }
}
