using UnityEngine;

public static class BaseProfileExtensions
{
    /// <summary>
    /// Loads the icon at the profile's icon path through ObmeLorResources.
    /// </summary>
    public static Sprite LoadSprite(this BaseProfile profile)
    {
        return ObmeLorResources.Instance.Load<Sprite>(profile.GetIconPath());
    }
}
