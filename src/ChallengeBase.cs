/*
 * Base component for a timed challenge. Populate copies the duration, the warning threshold and
 * the per-challenge properties from a ChallengeProfile, SetCallbacks stores the owner's handlers,
 * and StartChallenge launches a per-frame countdown. The countdown fires the time-warning handler
 * once, when remaining time drops below the threshold, and the lose handler when it reaches zero.
 * Subclasses report wins through CallWinCallback and progress through CallProgressUpdatedEvent.
 * Populate must run before StartChallenge, because the timer reads _duration as it stands.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class ChallengeBase : MonoBehaviour {

    protected const char SPLIT_CHAR = ',';

    public const string PROGRESS_SUFFIX_PROPERTY = "progresssuffix";

    protected string _progressDescriptionSuffix = string.Empty;

    /// <summary>
    /// Seconds of remaining time below which the one-shot warning fires; only Populate sets it.
    /// </summary>
    private float _timeWarningAmount;
    private Action _progressUpdatedCallback;

    protected bool _hasShownTimeWarning;

    protected Action _winCallback;
    protected Action _loseCallback;
    protected Action _timeWarning;

    protected bool _hasEnded;

    protected float _duration;
    public float Duration { get { return _duration; } }

    public float TimeWarningAmount { get { return _timeWarningAmount; } }

    protected ChallengeBase() { }

    /// <summary>
    /// StartCoroutine runs the timer up to its first yield at once. A duration of zero or less
    /// therefore skips the loop and fires the lose callback before the progress event below.
    /// </summary>
    public virtual void StartChallenge()
    {
        StartCoroutine(ChallengeTimer());
        CallProgressUpdatedEvent();
    }

    public virtual void SetCallbacks(Action winCallback, Action loseCallback, Action timeWarning, Action progressUpdatedCallback = null)
    {
        _winCallback = winCallback;
        _loseCallback = loseCallback;
        _timeWarning = timeWarning;
        _progressUpdatedCallback = progressUpdatedCallback;
    }

	/// <summary>
	/// Time is subtracted only after each yield, so at least one frame passes before any check.
	/// Example: with duration 60 and warning 10, the warning fires on the first frame that
	/// remaining time falls under 10, and lose fires once it reaches zero.
	/// </summary>
	protected virtual IEnumerator ChallengeTimer()
	{
		while (_duration > 0)
		{
			yield return null;
			_duration -= Time.deltaTime;
			if (_duration < TimeWarningAmount && !_hasShownTimeWarning)
			{
				_hasShownTimeWarning = true;

				if(_timeWarning != null)
					_timeWarning();
			}
		}
		_hasEnded = true;
		CallLoseCallback();
	}

    protected virtual void CallWinCallback()
    {
        if (_winCallback != null)
        {
            _winCallback();
        }
    }

    protected virtual void CallLoseCallback()
    {
        if (_loseCallback != null)
        {
            _loseCallback();
        }
    }

    /// <summary>
    /// Splits the comma-separated names and looks each one up as an enemy profile. Pieces are not
    /// trimmed, names with no profile are dropped, and null or empty input yields an empty list.
    /// </summary>
    protected List<ChampionProfile> LoadPlayerProfiles(string objectNames)
    {
        List<ChampionProfile> barrelProfiles = new List<ChampionProfile>();
        if (!string.IsNullOrEmpty(objectNames))
        {
            string[] splitDictionaryName = objectNames.Split(SPLIT_CHAR);
            foreach (string name in splitDictionaryName)
            {
                ChampionProfile profile = ProfileManager.Instance.GetEnemyProfile(name);
                if (profile != null)
                {
                    barrelProfiles.Add(profile);
                }
            }
        }

        return barrelProfiles;
    }

    public virtual bool IsComplete() { return true; }

    public virtual string GetProgress() { return string.Empty; }

    protected void CallProgressUpdatedEvent()
    {
        if (_progressUpdatedCallback != null)
        {
            _progressUpdatedCallback();
        }
    }

    public void Populate(ChallengeProfile profile)
    {
        _duration = profile.Duration;
        _timeWarningAmount = profile.TimeWarningAmount;

        // Keys that are not strings are logged and skipped, which keeps the string cast in
        // ReadDictionaryEntry from throwing.
        IDictionaryEnumerator enumerator = profile.ChallengeSpecificProperties.GetEnumerator();
        while (enumerator.MoveNext())
        {
            if (!(enumerator.Key is string))
            {
                Logger.Error("Entry key is not a string");
                continue;
            }

            ReadDictionaryEntry(enumerator.Entry);
        }
    }

    /// <summary>
    /// Subclasses override this to read their own keys; an override that does not call base loses
    /// the progress-suffix key.
    /// </summary>
    protected virtual void ReadDictionaryEntry(DictionaryEntry entry)
    {
        switch ((string)entry.Key)
        {
            case PROGRESS_SUFFIX_PROPERTY:
                _progressDescriptionSuffix = entry.Value.ToString();
                break;
        }
    }
}
