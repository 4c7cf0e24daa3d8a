/*
 * Keeps a single shared registry of boosts keyed by label and combines the experience and gold
 * modifiers of active boosts into multipliers. Boosts are created from profiles looked up through
 * ProfileManager. The dictionary and the parallel _keys list are shared state: each add replaces
 * _keys with a fresh snapshot of the dictionary keys, and the multiplier getters and CleanUpBoosts
 * loop over that snapshot. Init clears all state and rehooks the inventory-fetch handler. Both
 * LoadBoost overloads raise BoostsUpdated on every call, while ActivateBoost never does.
 */
using System;
using System.Collections.Generic;

public class BoostManager
{
    /// <summary>
    /// Created lazily on the first read of Instance.
    /// </summary>
    private static BoostManager _instance;

    private Dictionary<string, Boost> _currentBoosts;
    /// <summary>
    /// Snapshot of the _currentBoosts keys, used for indexed loops; it has to be rebuilt after
    /// entries are added or removed, or the getters would miss new boosts or index a label that is
    /// gone (KeyNotFoundException).
    /// </summary>
    private List<string> _keys;

    /// <summary>
    /// Backing delegate for BoostsUpdated; it is null while nothing is subscribed, which is why
    /// each raise checks it first.
    /// </summary>
    private Action _boostsUpdated;

    public event Action BoostsUpdated
    {
        add { _boostsUpdated += value; }
        remove { _boostsUpdated -= value; }
    }

    // singleton constructor
    private BoostManager()
    {
        // Creates both containers before any getter runs, since the getters never null-check them.
        ClearAllBoosts();
    }

    public static BoostManager Instance
    {
        get
        {
            _instance = (_instance == null) ? new BoostManager() : _instance;
            return _instance;
        }
    }

    public void Init()
    {
        ClearAllBoosts();
        // Removing before adding leaves GetActiveBoosts subscribed once, even when Init runs more
        // than once.
        UserInventoryManager.FetchInventorySucceeded -= GetActiveBoosts;
        UserInventoryManager.FetchInventorySucceeded += GetActiveBoosts;
    }

    private void GetActiveBoosts()
    {
    }

    /// <summary>
    /// Additive multiplier that starts at 1 and adds the ExperienceBoost of each active boost; for
    /// example, active boosts of 0.5 and 0.25 give 1.75, and with none active the result is 1.
    /// </summary>
    public float CurrentExperienceBoost
    {
        get
        {
            var mod = 1f;

            for (int i=0; i<_keys.Count; i++)
            {
                if (_currentBoosts[_keys[i]].IsActive)
                {
                    mod += _currentBoosts[_keys[i]].ExperienceBoost;
                };
            }

            return mod;
        }
    }

    /// <summary>
    /// Same additive rule as the experience multiplier, applied to GoldBoost.
    /// </summary>
    public float CurrentGoldBoost
    {
        get
        {

            var mod = 1f;


            for (int i=0; i<_keys.Count; i++)
            {
                if (_currentBoosts[_keys[i]].IsActive)
                {
                    mod += _currentBoosts[_keys[i]].GoldBoost;
                };
            }

            return mod;

        }
    }

    // make sure there are no expired boosts
    public void CleanUpBoosts()
    {
        // go through in reverse order for easy deletion
        for (int i=_keys.Count-1; i>=0; i--)
        {
            // Removing from the dictionary inside this loop is allowed because the loop walks the
            // _keys list, not the dictionary itself.
            if (!_currentBoosts[_keys[i]].IsActive)
            {
                _currentBoosts.Remove(_keys[i]);
            }
        }

        // reset keys
        _keys = new List<string>(_currentBoosts.Keys);
    }

    /// <summary>
    /// The list is built before cleanup runs, so boosts that CleanUpBoosts then removes can still
    /// appear in it; it counts every stored boost with MatchesLeft above zero, active or not.
    /// </summary>
    public List<string> GetUsedBoostsAndCleanUp()
    {
        var usedBoosts = new List<string>();

        foreach (var boost in _currentBoosts.Values)
        {
            if (boost.MatchesLeft > 0)
            {
                usedBoosts.Add(boost.Profile.GameItemId);
            }
        }

        CleanUpBoosts();

        return usedBoosts;
    }



    public void ActivateBoost(string label)
    {
        // An existing label is refreshed in place rather than added again, since Dictionary.Add
        // throws on a duplicate key.
        if (_currentBoosts.ContainsKey(label))
        {
            _currentBoosts[label].RefreshBoost();
        }
        else
        {
            // Labels with no boost profile are ignored without any message.
            var profile = ProfileManager.Instance.GetBoostProfile(label);

            if (profile != null)
            {
                _currentBoosts.Add(label, new Boost(profile));
                _keys = new List<string>(_currentBoosts.Keys);
            }
        }
    }

    public void LoadBoost(string label, DateTime? dateTime)
    {
        if (_currentBoosts.ContainsKey(label))
        {
            // For an existing boost the timestamp is only overwritten when a value is given; a new
            // boost stores the argument as it is, including null.
            if (dateTime.HasValue) _currentBoosts[label].TimeStamp = dateTime;
        }
        else
        {
            var profile = ProfileManager.Instance.GetBoostProfile(label);

            if (profile != null)
            {
                var boost = new Boost(profile);
                boost.TimeStamp = dateTime;

                _currentBoosts.Add(label, boost);
                _keys = new List<string>(_currentBoosts.Keys);
            }
        }

        // Raised whether or not anything changed, including for unknown labels.
        if (_boostsUpdated != null) _boostsUpdated();
    }

    public void LoadBoost(string label, TimeSpan duration)
    {
        if (_currentBoosts.ContainsKey(label))
        {
            // Extends the existing expiry by the duration; for example, a stored 12:00 plus 30
            // minutes becomes 12:30.
            _currentBoosts[label].TimeStamp = _currentBoosts[label].TimeStamp.Value.Add(duration);
        }
        else
        {
            var profile = ProfileManager.Instance.GetBoostProfile(label);

            if (profile != null)
            {
                var boost = new Boost(profile);
                // A new boost starts from the current game time plus the duration.
                boost.TimeStamp = TimeManager.Instance.CurrentTime().Add(duration);

                _currentBoosts.Add(label, boost);
                _keys = new List<string>(_currentBoosts.Keys);
            }
        }

        if (_boostsUpdated != null) _boostsUpdated();
    }

    public void ClearAllBoosts()
    {
        // Replaces both containers instead of clearing them, so a dictionary handed out earlier by
        // CurrentBoosts keeps its old contents.
        _currentBoosts = new Dictionary<string, Boost>();
        _keys = new List<string>();
    }

    /// <summary>
    /// Returns the live dictionary, not a copy; entries added or removed through it are not seen by
    /// the multiplier getters until the next add or cleanup rebuilds _keys.
    /// </summary>
    public Dictionary<string, Boost> CurrentBoosts
    {
        get
        {
            return _currentBoosts;
        }
    }
}
