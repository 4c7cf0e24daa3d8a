/*
 * Drives a door that opens and closes with sound and animation as players cross trigger volumes,
 * and reports each crossing to listeners. Entering the main trigger (or staying in it, when
 * _useTriggerStay is set) opens the door and fires OnEnteredDoor. After a one-second grace period,
 * the local player leaving past the door plane closes it and fires OnExitedDoor. A second trigger
 * ends the current challenge once EndsChallenge has been set, and _doorTriggerActive gates the
 * open and close handlers.
 */
using System;
using ObmeLorEngine.Core.Enums;
using UnityEngine;

public class Door : MonoBehaviour
{
	/// <summary>
	/// Seconds after Start during which exit-trigger events are ignored.
	/// </summary>
	private const float ALLOW_EXIT_DELAY = 1f;
	
	[SerializeField]
	private AnimationComponent	_animationComponent;

	[SerializeField]
	private AudioComponent		_audioComponent;

	[SerializeField]
	private TriggerHandler		_trigger;

	[SerializeField]
	private TriggerHandler		_challengeEndTrigger;

	[SerializeField]
	private Transform			_playerStartTransform;

	[SerializeField]
	private bool				_useTriggerStay;
	
	private bool				_challengeEndActive;
	
	private Action				_onEnteredDoor;
	private Action				_onExitedDoor;
	
	private Transform			_transform;
	
	private float				_startTime;

	private bool				_doorOpen;

	private bool				_doorTriggerActive = true;

	
	public event Action OnEnteredDoor
	{
		add    { _onEnteredDoor += value; }
		remove { _onEnteredDoor -= value; }
	}

	public event Action OnExitedDoor
	{
		add    { _onExitedDoor += value; }
		remove { _onExitedDoor -= value; }
	}


	public bool DoorIsOpen
	{
		get { return _doorOpen; }
		set
		{
			// Sound and animation play only on a real change, so assigning the same value again is
			// silent.
			if (_doorOpen != value)
			{
				_doorOpen = value;

				if (_doorOpen)
				{
					PlaySound(Enums.AudioEventType.Activate);
					PlayAnimation(Enums.AnimationType.Open);
				}
				else
				{
					PlaySound(Enums.AudioEventType.Deactivate);
					PlayAnimation(Enums.AnimationType.Close);
				}
			}
		}
	}

	public Transform PlayerStartTransform
	{
		get { return _playerStartTransform; }
	}

	public bool EndsChallenge
	{
		set { _challengeEndActive = value; }
	}


	private void Awake()
	{
		// Serialized references take priority; otherwise the components are looked up on this
		// GameObject and may stay null, which PlaySound and PlayAnimation tolerate.
		_audioComponent = _audioComponent != null ? _audioComponent : GetComponent<AudioComponent>();
		_animationComponent = _animationComponent != null ? _animationComponent : GetComponent<AnimationComponent>();
		
		_transform = transform;

		if (_trigger != null)
		{
			_trigger.TriggerExit += HandleExitTrigger;

			// Only one of stay or enter drives opening; stay keeps retrying every physics step
			// until the door is open.
			if (_useTriggerStay) _trigger.TriggerStay += HandleStayTrigger;
			else _trigger.TriggerEnter += HandleEnterTrigger;
		}

		if (_challengeEndTrigger != null)
		{
			_challengeEndTrigger.TriggerEnter += HandleChallengeEndTrigger;
		}
	}
	
	private void Start()
	{
		_startTime = Time.time;
	}

	/// <summary>
	/// Compares z positions weighted by forward.z, plus a Player check. With forward (0,0,1) and
	/// the door at z=5, a player at z=6 gives 6 &gt; 5 and counts as passed. With forward (0,0,-1)
	/// the test flips, so a player at z=4 gives -4 &gt; -5.
	/// </summary>
	private bool PlayerPassedThroughDoor(Collider other)
	{
		return other.transform.position.z * _transform.forward.z > _transform.position.z * _transform.forward.z 
			&& other.GetComponent<Player>() != null;
	}

	private void PlayAnimation(Enums.AnimationType anim)
	{
		if (_animationComponent != null)
		{
			_animationComponent.PlayAnimation(anim, -1, false);
		}
	}

	private void PlaySound(Enums.AudioEventType audioEvent)
	{
		if (_audioComponent != null)
		{
			_audioComponent.PlaySound(audioEvent, -1);
		}
	}
	
	
	public void AllowOpen()
	{
		_doorTriggerActive = true;
	}

	public void DisableDoor()
	{
		_doorTriggerActive = false;
	}

	public void ForceClose()
	{
		_doorTriggerActive = false;
	}
	
	private void HandleExitTrigger(Collider other)
	{
		Player player = other.GetComponent<Player>();
		// Only the local player's exits count; LocalPlayerComponent must exist when this runs.
		if (player != null && player.OwnerId == GameObjectManager.Instance.LocalPlayerComponent.OwnerId)
		{
			if (Time.time < _startTime + ALLOW_EXIT_DELAY || !_doorTriggerActive) return;

			if (PlayerPassedThroughDoor(other))
			{
				DoorIsOpen = false;

				if (_onExitedDoor != null)
				{
					_onExitedDoor();
					// Clearing the delegate makes exit listeners one-shot; they must subscribe
					// again for a later crossing.
					_onExitedDoor = null;
				}
			}
		}
	}

	private void HandleEnterTrigger(Collider other)
	{
		// Unlike the exit handler, this accepts any Player past the plane, not only the local one,
		// and enter listeners persist.
		if (!_doorTriggerActive) return;
		
		if (PlayerPassedThroughDoor(other))
		{
			DoorIsOpen = true;

			if (_onEnteredDoor != null)
			{
				_onEnteredDoor();
			}
		}
	}

	private void HandleStayTrigger(Collider other)
	{
		if (!DoorIsOpen)
		{
			HandleEnterTrigger(other);
		}
	}

	private void HandleChallengeEndTrigger(Collider c)
	{
		if (_challengeEndActive)
		{
			// The flag is reset first, so each EndsChallenge assignment ends at most one
			// challenge.
			_challengeEndActive = false;
			BBLGameManager.Instance.EndCurrentChallenge();
		}
	}
}
