using UnityEngine;

/// <summary>
/// A setting kept on the device in PlayerPrefs under a key: reading gives the stored value, or the
/// default while nothing is stored; setting stores it. The key is the same one other code reads
/// through PlayerPrefs directly.
/// </summary>
public abstract class PersistentValue<T>
{
    protected readonly string _key;
    protected readonly T _defaultValue;

    protected PersistentValue(string key, T defaultValue)
    {
        _key = key;
        _defaultValue = defaultValue;
    }

    public T Value
    {
        get { return Load(); }
        set
        {
            Store(value);
            PlayerPrefs.Save();
        }
    }

    protected abstract T Load();

    protected abstract void Store(T value);
}
