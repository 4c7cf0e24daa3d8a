using UnityEngine;
using ObmeLor.Common;
using ObmeLor.Common.JsonParser;

/// <summary>
/// MonoBehaviour with no state or behaviour of its own.
/// </summary>
public class BasicObject : MonoBehaviour 
{
    /// <summary>
    /// Initializes a new instance of the <see cref="BasicObject"/> class.
    /// </summary>
    public BasicObject()
    {
    }
}
