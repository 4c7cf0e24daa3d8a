using UnityEngine;

/// <summary>
/// Plays the AudioSource's clip once on its own, when the object starts.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class AutoPlaySound : MonoBehaviour
{
    private void Start()
    {
        GetComponent<AudioSource>().Play();
    }
}
