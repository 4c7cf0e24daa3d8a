using System.Collections.Generic;

/// <summary>
/// Priority queue of announcer events. Entries expire after ANNOUNCER_EVENT_EXPIRE_TIME seconds and
/// must wait WAIT_TIME_BEFORE_PLAY seconds before they can be dequeued.
/// </summary>
public class AnnouncerQueue
{
	public const float ANNOUNCER_EVENT_EXPIRE_TIME = 1.5f;
	public const float WAIT_TIME_BEFORE_PLAY = 0.05f;

	private List<AnnouncerEventPriority> _queuedEvents;

	public class AnnouncerEventPriority
	{
		public int priority;
		public float creationTime;
		public Enums.AnnouncerEvents[] events;

		public AnnouncerEventPriority(int priority, params Enums.AnnouncerEvents[] events)
		{
			this.priority = priority;
			this.creationTime = UnityEngine.Time.time;
			this.events = events;
		}
	}

	public void EnqueueEvent(AnnouncerEventPriority enqueued)
	{
		if(_queuedEvents == null)
		{
			_queuedEvents = new List<AnnouncerEventPriority>();
		}

		_queuedEvents.Add(enqueued);
	}

	/// <summary>
	/// Returns the highest-priority eligible entry, with the newest winning a tie, or null when
	/// none is eligible. Expired entries are removed as a side effect; entries younger than the
	/// wait time stay queued.
	/// </summary>
	public AnnouncerEventPriority DequeueEvent()
	{
		int highestPriority = int.MinValue;
		AnnouncerEventPriority dequeuedEvent = null;

		// Any announcer event found that is expired should be pruned (made sure they don't play past this point as well)
		List<AnnouncerEventPriority> expiredEvents = new List<AnnouncerEventPriority>();
		if(_queuedEvents != null)
		{
			foreach(AnnouncerEventPriority queuedEntry in _queuedEvents)
			{
				// Check if expired
				if(queuedEntry.creationTime < UnityEngine.Time.time - ANNOUNCER_EVENT_EXPIRE_TIME)
				{
					expiredEvents.Add(queuedEntry);
				}
				else
				{
					// Check if one of the oldest
					if(queuedEntry.creationTime + WAIT_TIME_BEFORE_PLAY > UnityEngine.Time.time)
					{
						continue;
					}

					if(queuedEntry.priority > highestPriority)
					{
						dequeuedEvent = queuedEntry;
						highestPriority = queuedEntry.priority;
					}
					else if(queuedEntry.priority == highestPriority && queuedEntry.creationTime > dequeuedEvent.creationTime)
					{
						dequeuedEvent = queuedEntry;
						highestPriority = queuedEntry.priority;
					}
				}
			}

			// Mark the dequeued event to remove
			if(dequeuedEvent != null)
			{
				expiredEvents.Add(dequeuedEvent);
			}

			// Remove all necessary events
			foreach(AnnouncerEventPriority removeEntry in expiredEvents)
			{
				_queuedEvents.Remove(removeEntry);
			}
		}

		return dequeuedEvent;
	}
}
