/*
 * Returns the first toggle the group reports as on, or null when none is on.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class ToggleGroupExtensions {
    
    public static Toggle ActiveToggle(this ToggleGroup group)
    {
        return group.ActiveToggles().FirstOrDefault();
    }
}
