/*
 * Keeps a string setting in PlayerPrefs, such as PurchaseTracker's last purchase time.
 */
using UnityEngine;

public class PersistentString : PersistentValue<string>
{
    public PersistentString(string key, string defaultValue) : base(key, defaultValue) { }

    /// <summary>
    /// Unset keys give the default.
    /// </summary>
    protected override string Load() { return PlayerPrefs.GetString(_key, _defaultValue); }

    protected override void Store(string value) { PlayerPrefs.SetString(_key, value); }
}
