using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Product of multiplier modifiers applied to a base value, clamped below by a minimum. Timed
/// modifiers are keyed by their expiry time; permanent ones by negative keys counting down from -1.
/// </summary>
public class ModifiableAttribute
{
    private Dictionary<float, float> _modifiedValues;
    private int _untrackedIndex;
    private float _minimumValue;

    public ModifiableAttribute( float minimum = 0 )
    {
        _modifiedValues   = new Dictionary<float, float>();
        BaseValue         = 1f;
        _untrackedIndex   = -1;
        _minimumValue     = minimum;
    }

    public float ModifiedValue
    {
        get
        {
            return CalculateValue();
        }
    }

    public float ModifiedMultiplier
    {
        get
        {
            return CalculateMultiplier();
        }
    }

    public float BaseValue
    {
        get;
        set;
    }

    /// <summary>
    /// Adds a multiplier to modify the attribute. Set duration to -1 to add a permanent modifier. e.g. AddModifier( 1f, 1.5f ) -> attribute
    /// will be multiplied by 1.5f for 1 second.
    /// </summary>
    /// <returns>A float key for specifically removing this modifier.</returns>
    public float AddModifier( float duration, float amount )
    {
        // Two modifiers expiring on the same frame would collide on one key, so the duration is
        // nudged by count * 0.001 s, e.g. 3 existing entries add 0.003 s. This check uses the
        // unnudged time, so a permanent modifier (duration -1) can also be nudged, but it still
        // takes the negative branch below.
        if( _modifiedValues.ContainsKey( Time.time + duration ) )
        {
            duration += ( _modifiedValues.Count * 0.001f );
        }

        float key = 0f;
        if( duration < 0f )
        {
            // Permanent keys are -1, -2, -3 and so on; they are never positive, so the expiry
            // sweep skips them.
            key = _untrackedIndex--;
        }
        else
        {
            key = Time.time + duration;
        }
        
        // Dictionary.Add throws if the nudged key still collides with an existing one.
        _modifiedValues.Add( key, amount );

        return key;
    }

    /// <summary>
    /// Adds a modifier using an additive value. Set duration to -1 to add a permanent modifier. e.g.AddAdditiveModifier( 1f, 1.5f ) -> attribute
    /// will be +1.5f for 1 second.
    /// </summary>
    public void AddAdditiveModifier( float duration, float amount )
    {
        // Turns an additive amount into an equivalent multiplier against the current BaseValue,
        // e.g. base 2 plus 1.5 gives 1.75. A BaseValue of zero divides by zero, and a later
        // BaseValue change alters the effective addition.
        float result = ( amount + BaseValue ) / BaseValue;
        AddModifier( duration, result );
    }

    /// <summary>
    /// Remove a modifier by key.
    /// </summary>
    public void RemoveModifier( float key )
    {
        if( _modifiedValues.ContainsKey( key ) )
        {
            _modifiedValues.Remove( key );
        }
    }

    /// <summary>
    /// Removes all modifiers.
    /// </summary>
    public void ClearModifiers()
    {
        _modifiedValues.Clear();
    }

    /// <summary>
    /// Removes all temporary ( timed ) modifiers.
    /// </summary>
    public void ClearTemporarytModifiers()
    {
        List<float> untrackedModifiers = new List<float>();

        // Gather all untracked modifiers persist
        foreach( var modifiedValue in _modifiedValues.Keys )
        {
            // Negative keys mark permanent modifiers; only their amounts are kept, their keys are
            // reissued below.
            if( modifiedValue < 0 )
            {
                untrackedModifiers.Add( _modifiedValues[modifiedValue] );
            }
        }

        // Clear the destroyed modifiers and then add the untracked ones back
        _modifiedValues = new Dictionary<float, float>();

        foreach( var untrackedModifier in untrackedModifiers )
        {
            // Permanent modifiers are re-added with fresh negative keys, so keys returned earlier
            // for them no longer match.
            AddModifier( -1.0f, untrackedModifier );
        }
    }

    private float CalculateValue() // Can be cached to improve performance.
    {
        // With no modifiers the minimum clamp is skipped, so a BaseValue below the minimum is
        // returned as is.
        if( _modifiedValues.Count == 0 )
        {
            return BaseValue;
        }

        // Expiry is lazy: timed modifiers are only dropped when a value is read.
        RemoveExpiredModifiedValues();

        float multipliers = 1f;
        foreach( var modifier in _modifiedValues )
        {
            multipliers *= modifier.Value;
        }

        return Mathf.Max( BaseValue * multipliers, _minimumValue );
    }

    private float CalculateMultiplier()
    {
        RemoveExpiredModifiedValues();

        float multipliers = 1f;
        if( _modifiedValues.Count > 0 )
        {
            foreach( var modifier in _modifiedValues )
            {
                multipliers *= modifier.Value;
            }
        }

        return multipliers;
    }

    private void RemoveExpiredModifiedValues()
    {
        var keys = new List<float>( _modifiedValues.Keys );

        for( int i = keys.Count - 1; i >= 0; i-- )
        {
            // The key > 0 test keeps permanent negative keys out of the sweep.
            if( Time.time >= keys[i] && keys[i] > 0 )
            {
                _modifiedValues.Remove( keys[i] );
            }
        }
    }
}
