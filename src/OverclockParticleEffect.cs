/*
 * Removes its object once its particle system has stopped playing.
 */
using UnityEngine;

public class OverclockParticleEffect : MonoBehaviour {

	void Update()
	{
		if (GetComponent<ParticleSystem>() != null && !GetComponent<ParticleSystem>().isPlaying)
		{
			Destroy( gameObject );
		}
	}
}
