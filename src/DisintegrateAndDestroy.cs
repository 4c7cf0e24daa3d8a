/*
 * Starts the object's disintegration effect, waits one second, then destroys the object through
 * GameObjectManager; Activate does nothing when no DisintegrateComponent is attached.
 */
using UnityEngine;
using System.Collections;

public class DisintegrateAndDestroy : MonoBehaviour
{
    [HideInInspector]
    public DisintegrateComponent Disintegrate;
    private float _waitTime = 1.0f;

    public void Activate()
    {
        Disintegrate = gameObject.GetComponent<DisintegrateComponent>();

        if (Disintegrate != null) {
            StartCoroutine(DisintegrateThenDestroy());
        }
    }

    private IEnumerator DisintegrateThenDestroy()
    {
        Disintegrate.Disintegrate();
        // The wait gives the effect time to play before the object is removed.
        yield return new WaitForSeconds(_waitTime);
        GameObjectManager.Instance.DestroyGameObject(gameObject);
    }
}
