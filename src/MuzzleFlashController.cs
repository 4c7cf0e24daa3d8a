using UnityEngine;
using System.Collections.Generic;

public class MuzzleFlashController : MonoBehaviour
{
	/// <summary>
	/// List of muzzle flash particles in this object
	/// </summary>
	[SerializeField] List<ParticleSystem> _particleSystems;
	
	/// <summary>
	/// Determines whether this muzzle should play a flash when the weapon fires
	/// </summary>
	[SerializeField] bool _playOnFire = true;
	
	/// <summary>
	/// Plays the muzzle flash particles if enabled
	/// </summary>
	public void HandleWeaponFire()
	{
		// When disabled, firing plays nothing, but a reload still stops the particles.
		if(_playOnFire)
		{
            foreach (ParticleSystem particle in _particleSystems)
            {
                if (particle != null)
                {
                    particle.Play();
                }
                else
                {
                    // Null entries are skipped with a warning while the remaining particles still
                    // play.
                    Debug.LogWarning("Null particle at Muzzle: " + gameObject.name);
                }
            }
		}
	}
	
	/// <summary>
	/// Stops the muzzle flash particles
	/// </summary>
	public void HandleWeaponReload()
	{
		// Runs whether or not _playOnFire is set.
		foreach(ParticleSystem particle in _particleSystems)
		{
			if (particle != null)
			{
				particle.Stop();
			}
		}
	}
}
