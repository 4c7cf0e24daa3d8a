using System.Collections;
using UnityEngine;

/// <summary>
/// Destroys its game object TimeToLive seconds after Start. Networked objects go through the
/// GameObjectManager, so only their owner destroys them; otherwise every client destroys its own
/// copy.
/// </summary>
public class DestroyAfterSeconds : MonoBehaviour
{
    private const string TIMED_DESTROY_ROUTINE = "TimedDestroy";

    [SerializeField]
    private float _timeToLive;

    [SerializeField]
    private bool _shouldDestroyWithGameObjectManager = true;

    public float TimeToLive
    {
        get { return _timeToLive; }
        set { _timeToLive = value; }
    }

    public bool ShouldDestroyWithGameObjectManager
    {
        get { return _shouldDestroyWithGameObjectManager; }
        set { _shouldDestroyWithGameObjectManager = value; }
    }

    /// <summary>
    /// True once Start has run, so a reused object can restart its timer after being re-enabled.
    /// </summary>
    public bool HasInitialized { get; private set; }

    /// <summary>
    /// Starts the timer with the current TimeToLive; calling it again starts the timer over.
    /// </summary>
    public void Start()
    {
        HasInitialized = true;

        StopTimedDestroy();
        StartCoroutine(TIMED_DESTROY_ROUTINE);
    }

    public void StopTimedDestroy()
    {
        StopCoroutine(TIMED_DESTROY_ROUTINE);
    }

    private IEnumerator TimedDestroy()
    {
        yield return new WaitForSeconds(_timeToLive);

        if (_shouldDestroyWithGameObjectManager)
        {
            GameObjectManager.Instance.DestroyGameObject(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
