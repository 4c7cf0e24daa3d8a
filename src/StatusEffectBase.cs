using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using ObmeLorEngine.Core;
using UnityEngine;

/// <summary>
/// Base for status effects; runs UpdateEffect on a fixed tick, but only when a Profile is assigned.
/// </summary>
public abstract class StatusEffectBase : MonoBehaviour
{
    public StatusEffectProfile Profile;
    public WeaponProfile WeaponProfile { get; set; }
    public int OwnerId { get; set; }

    protected virtual void Start()
    {
        if(Profile != null)
        {
            // Attributes are read before the loop starts, so the first UpdateEffect sees the
            // configured values.
            ReadHashtable();
            StartCoroutine(EffectLoop());
        }
    }

    protected virtual void ReadHashtable()
    {
        foreach(KeyValuePair<Enums.GameItemAttributeTypes, string> entry in Profile.Properties) 
        {
            ReadAttributes(entry);
        }
    }

    /// <summary>
    /// This function is where you should put anything that needs to be updated continuously
    /// </summary>
    protected abstract void UpdateEffect();

    /// <summary>
    /// This functions reads the attributes of the Hashtable and sets override the ones present in the status effect.
    /// If not present in the Hashtable, will use the default value to update the same.
    /// 
    /// Use this function to read hashtable entries in a common function that has to be called from both the start() and EffectLoop().
    /// </summary>
    /// <param name="entry">Entry to one element of a Hashtable</param>
    protected abstract void ReadAttributes(KeyValuePair<Enums.GameItemAttributeTypes, string> entry);

    /// <summary>
    /// This function is where you should put anything that needs to be updated continuously
    /// </summary>
    public abstract void UpdateValue();

    /// <summary>
    /// Override this method for hashing in new values from the StatusEffectProfile
    /// </summary>
    protected virtual IEnumerator EffectLoop()
    {
        // Without a TickAmount property the effect updates every 0.01 seconds.
        var elapsedTime = 0.01f;
        if(Profile.Properties.ContainsKey(Enums.GameItemAttributeTypes.TickAmount))
        {
            elapsedTime = float.Parse(Profile.Properties[Enums.GameItemAttributeTypes.TickAmount], CultureInfo.InvariantCulture);
        }

        // Runs until the component or its object is destroyed.
        while(true) 
        {
            UpdateEffect();
            yield return new WaitForSeconds(elapsedTime);
        }
    }
}
