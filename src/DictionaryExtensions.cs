/*
 * Picks the value at a random position in a dictionary's value collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class DictionaryExtensions
{
    public static TValue RandomValue<TKey,TValue>(this IDictionary<TKey,TValue> dictionary)
    {
        var rand   = new Random();
        // An empty dictionary gives index 0, and ElementAt then throws.
        int index  = rand.Next(0, dictionary.Count);
        return dictionary.Values.ElementAt(index);
    }
}
