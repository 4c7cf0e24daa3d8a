/*
 * Wraps a boost profile and decides whether the boost is active, from consumable matches held in
 * the inventory or from a time limit counted down to a stored timestamp.
 */
using System;
using UnityEngine;

public class Boost
{
	private BoostProfile _profile;
	private Nullable<DateTime> _timeStamp;
	private Int32 _matchesLeft;

	public Boost(BoostProfile boostProfile)
	{
		_timeStamp = null;
		_profile = boostProfile;
		RefreshBoost();
	}

	public Single ExperienceBoost
	{
		get
		{
			return _profile.XpMultiplier;
		}
	}

	public Single GoldBoost
	{
		get
		{
			return _profile.GoldMultiplier;
		}
	}

	public Boolean IsActive
	{
		get
		{
			// The HasTimeLimit check comes first, so TimeLeft is read only for time-limited
			// boosts.
			return (MatchesLeft > 0) || (_profile.HasTimeLimit && TimeLeft > 0.0d);
		}
	}

	public Double TimeLeft
	{
		get
		{
			if (_timeStamp != null && TimeManager.Instance.CurrentTime() > _timeStamp)
			{
				return 0.0d;
			}

			// For example, right after RefreshBoost with Hours set to 2, this returns about 7200
			// seconds.
			return _timeStamp.Value.Subtract(TimeManager.Instance.CurrentTime()).TotalSeconds;
		}
	}

	public Int32 MatchesLeft
	{
		get
		{
			if (_profile.HasMatchLimit)
			{
				// The matches left is the inventory count of the profile's consumable item, not a
				// count stored here.
				return UserInventoryManager.AmountOfConsumable(_profile.GameItemId);
			}

			return 0;
		}
	}

	public Nullable<DateTime> TimeStamp
	{
		get
		{
			return _timeStamp;
		}
		set
		{
			_timeStamp = value;
		}
	}

	public BoostProfile Profile
	{
		get
		{
			return _profile;
		}
	}

	/// <summary>
	/// Only time-limited profiles get a timestamp; Hours counts from the current time, so calling
	/// this again restarts the full duration.
	/// </summary>
	public void RefreshBoost()
	{
        if (_profile.HasTimeLimit)
        {
            _timeStamp = TimeManager.Instance.CurrentTime().AddHours(_profile.Hours);
        }
        return;
	}

}
