/*
 * Runs a token bandit enemy that wanders for a fixed time and then closes and removes itself.
 * Start launches LeaveRoutine, which picks a random destination after a short delay, waits
 * _secondsActive, and then plays the close animation before destroying the object if it is still
 * alive. Each hit records the time, flees to a new spot if still alive, and spawns kill tokens:
 * one on a cooldown per hit, or three at once on death. SetPathPoint runs on every client and
 * installs RunAndIdleToLocationState. ChangeState passes on only None and Dying.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// The AI for the token bandit enemy
/// </summary>
public class TokenBandit : AIInput
{
    /// <summary>
    /// Holds the Time.time of the most recent hit, which _feelsSafe reads.
    /// </summary>
    private float _timeSinceLastAttack;
    /// <summary>
    /// Sets the end of the current wandering window; ChooseNewDestination only acts once this time
    /// has passed.
    /// </summary>
    private float _stopWanderingTime;
    private float _tokenSpawnCooldown;

    [SerializeField]
    private float _secondsActive = 20.0f;

    [SerializeField]
    private float _resumeIdleAfterSeconds = 4.0f;

    [SerializeField]
    private float _tokenSpawnCooldownSeconds = 2.0f;

    [SerializeField]
    private float _secondsUntilFeelsSafe = 1.0f;

    private static readonly Vector3 KILL_TOKEN_OFFSET = new Vector3(0.0f, 0.5f, 0.1f);

    private static readonly Vector3[] TOKEN_DEATH_OFFSETS = new Vector3[] 
    { 
        new Vector3(0.0f, 0.5f, 0.1f),
        new Vector3(0.1f, 0.5f, 0.2f),
        new Vector3(-0.1f, 0.5f, -0.1f)
    };

    private bool _isDoneWandering
    {
        get
        {
            return _stopWanderingTime <= Time.time;
        }
    }

    private bool _feelsSafe
    {
        get
        {
            // After a hit at 10 with _secondsUntilFeelsSafe at 1, the bandit feels safe from 11
            // on.
            return (_timeSinceLastAttack + _secondsUntilFeelsSafe) <= Time.time;
        }
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        StartCoroutine(LeaveRoutine());
    }

    private IEnumerator LeaveRoutine()
    {
        PlaySound(Enums.AudioEventType.Activate);
        yield return new WaitForSeconds(1.25f);
        ChooseNewDestination();
        yield return new WaitForSeconds(_secondsActive);
        // Moves _stopWanderingTime into the future, so hits during the exit cannot start a new
        // path.
        ChangeState(Enums.PlayerStateType.None);
        _navMeshAgent.Stop();
        _stopWanderingTime = Time.time + _secondsActive;
        // If health is missing or dead, the routine ends here without playing the exit or
        // destroying the object.
        if (_health != null
            && _health.IsAlive)
        {
            AnimationClip exitClip = PlayAnimation(Enums.AnimationType.Close);
            PlaySound(Enums.AudioEventType.Deactivate);
            if (exitClip != null)
            {
                // Waits for the clip to finish before the object is destroyed.
                yield return new WaitForSeconds(exitClip.length);
            }

            GameObjectManager.Instance.DestroyGameObject(gameObject);
        }
    }

    protected override void HandleHealthOnDamage(Health health, float damage, bool crit)
    {
        base.HandleHealthOnDamage(health, damage, crit);
        _timeSinceLastAttack = Time.time;
        if (health.IsAlive)
        {
            ChooseNewDestination();
        }

        // On death, all three offsets are spawned and the cooldown is bypassed; a hit that leaves
        // the bandit alive spawns one token, subject to the cooldown.
        if (!health.IsAlive)
        {
            for (int i = 0; i < TOKEN_DEATH_OFFSETS.Length; ++i)
            {
                SpawnToken(TOKEN_DEATH_OFFSETS[i], true);
            }
        }
        else
        {
            SpawnToken(KILL_TOKEN_OFFSET);
        }
    }

    /// <summary>
    /// Only change states that matter
    /// </summary>
    protected override void ChangeState(Enums.PlayerStateType nextState)
    {
        // Every state other than None and Dying is dropped, so the base AI cannot replace the
        // StateMethod that SetPathPoint installs.
        switch (nextState)
        {
            case Enums.PlayerStateType.None:
            case Enums.PlayerStateType.Dying:
                base.ChangeState(nextState);
                break;
        }
    }

    private void ChooseNewDestination()
    {
        // Only the owning client picks destinations, and only after the current wandering window
        // has run out.
        if (_photonView != null
            && _photonView.isMine
            && _isDoneWandering)
        {
            // Zeroing y keeps the offset on the horizontal plane, at most _rangeToWander away.
            Vector3 randomvector = Random.insideUnitSphere * _rangeToWander;
            randomvector.y = 0.0f;
            Vector3 destination = transform.position + randomvector;

            // In offline mode the call is made directly; online, the RPC is sent to all clients,
            // including this one, so each one runs SetPathPoint.
            if (PhotonNetwork.offlineMode)
            {
                SetPathPoint(destination);
            }
            else
            {
                _photonView.RPC(SET_PATH_POINT_RPC, PhotonTargets.All, destination);
            }
        }
    }

    private void SpawnToken(Vector3 offset, bool overrideCooldown = false)
    {
        if (_photonView != null
            && _photonView.isMine)
        {
            // With a 2-second cooldown, a token spawned at 5 blocks the next until 7; an override
            // still spawns the token and restarts the cooldown.
            if (_tokenSpawnCooldown <= Time.time || overrideCooldown)
            {
                _tokenSpawnCooldown = Time.time + _tokenSpawnCooldownSeconds;
                KillCoinSpawner.SpawnKillToken(transform.position + offset);
            }
        }
    }

    private void RunAndIdleToLocationState()
    {
        // Counts as arrived within 0.1 units of the destination, or when the window ends; if a hit
        // came within _secondsUntilFeelsSafe, the bandit tries to flee again.
        if(Vector3.Distance(transform.position, _navMeshAgent.destination) < 0.1f || _isDoneWandering)
        {
            PlayAnimation(Enums.AnimationType.Idle);
            _navMeshAgent.Stop();
            if (!_feelsSafe)
            {
                ChooseNewDestination();
            }
        }
        else
        {
            PlayAnimation(Enums.AnimationType.SprintForward);
        }
    }

    /// <summary>
    /// This won't work with just controllable transform, will only work with controllable ai because of SetPathPoint function
    /// </summary>
    [PunRPC]
    public override void SetPathPoint(Vector3 destination)
    {
        base.SetPathPoint(destination);
        // Installs the flee behaviour directly, since ChangeState ignores the movement states.
        StateMethod = RunAndIdleToLocationState;
        PlayAnimation(Enums.AnimationType.SprintForward);
        // Opens a wandering window of _resumeIdleAfterSeconds, which blocks new destinations until
        // it ends.
        _stopWanderingTime = Time.time + _resumeIdleAfterSeconds;
    }
}
