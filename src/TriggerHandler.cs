/*
 * Lets other code add a trigger collider to this GameObject at runtime and observe its trigger
 * callbacks through C# events, without writing its own MonoBehaviour. Unity's enter, stay and exit
 * messages are each forwarded to the matching event when something is subscribed.
 */
using System;
using UnityEngine;

public class TriggerHandler : MonoBehaviour
{
    #region Events
    public event Action<Collider> TriggerEnter;
    public event Action<Collider> TriggerStay;
    public event Action<Collider> TriggerExit;
    #endregion

    #region Public functions
    /// <summary>
    /// Adds the collider.
    /// </summary>
    /// <returns>The collider.</returns>
    /// <param name="colliderType">Collider type.</param>
    public Collider AddCollider(Enums.ColliderTypes colliderType)
    {
        Collider collider = null;

        // A collider type not matched here adds no component, and null is returned.
        switch (colliderType)
        {
            case Enums.ColliderTypes.Box:
                collider = gameObject.AddComponent<BoxCollider>();
                break;

            case Enums.ColliderTypes.Sphere:
                collider = gameObject.AddComponent<SphereCollider>();
                break;

            case Enums.ColliderTypes.Capsule:
                collider = gameObject.AddComponent<CapsuleCollider>();
                break;
        }

        if (collider != null)
        {
            // Marking the collider as a trigger makes Unity send the OnTrigger messages that the
            // forwarders below rely on, instead of physical collisions.
            collider.isTrigger = true;
        }

        return collider;
    }
    #endregion

    #region Private functions
    private void OnTriggerEnter(Collider c)
    {
        // The null check avoids a NullReferenceException when nothing is subscribed.
        if(TriggerEnter != null)
        {
            TriggerEnter(c);
        }
    }
    
    private void OnTriggerStay(Collider c)
    {
        if (TriggerStay != null)
        {
            TriggerStay(c);
        }
    }
    
    private void OnTriggerExit(Collider c)
    {
        if (TriggerExit != null)
        {
            TriggerExit(c);
        }
    }
    #endregion
}
