using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Particle effect manager.
/// </summary>
public static class ParticleEffectManager
{
    /// <summary>
    /// The particle resource directory.
    /// </summary>
    private static readonly string PARTICLE_RESOURCE_DIRECTORY;
    
    /// <summary>
    /// The particle create error message.
    /// </summary>
    private static readonly string PARTICLE_CREATE_ERROR_MESSAGE;
    
    /// <summary>
    /// The dictionary of game object particles.
    /// </summary>
    private static Dictionary<string, GameObject> _particles;
    
    /// <summary>
    /// Static constructor, loads the particles over in our dictionary.
    /// </summary>
    static ParticleEffectManager()
    {
        PARTICLE_RESOURCE_DIRECTORY = "Particles";
        PARTICLE_CREATE_ERROR_MESSAGE = "Error creating particle effect: {0} could not find prefab";
        
        _particles = new Dictionary<string, GameObject>();
        // Runs once, on first use of this class. Prefab names become keys, so two resources with
        // the same name make Add throw inside the static constructor and leave the class unusable.
        UnityEngine.Object[] loadedParticles = ObmeLorResources.Instance.LoadAll(PARTICLE_RESOURCE_DIRECTORY);

        foreach (UnityEngine.Object loadedParticle in loadedParticles )
        {
            _particles.Add(loadedParticle.name, (GameObject)loadedParticle);
        }
    }
    
    
    /// <summary>
    /// Creates a particle effect at the given position.
    /// </summary>
    /// <returns>The particle game object.</returns>
    /// <param name="particlePrefabName">Particle prefab filename.</param>
    /// <param name="position">Passed through the position.</param>
    /// <param name="rotation">Passed through the rotation</param>
    public static GameObject CreateParticle(string particlePrefabName, Vector3 position, Quaternion rotation)
    {
        GameObject particle = null;
        
        if (_particles.ContainsKey(particlePrefabName))
        {
            // The prefab's own rotation is combined with the requested one, so an effect authored
            // tilted keeps that tilt relative to the requested rotation.
            particle = UnityEngine.Object.Instantiate(_particles[particlePrefabName], position, rotation * _particles[particlePrefabName].transform.rotation) as GameObject;

            ParticleSystem particleSystem = particle.GetComponent<ParticleSystem>();
            // Some particle systems wont loop but wont end themselves, so give them a hand and destroy them
            if (particleSystem != null && !particleSystem.loop)
            {
                // Non-looping effects are destroyed after startLifetime seconds; looping ones are
                // left to the caller to destroy.
                UnityEngine.Object.Destroy(particle, particleSystem.startLifetime);
            }
        }
        else
        {
            // An unknown name only logs and returns null, so callers must check the result.
            Logger.Debug(String.Format(PARTICLE_CREATE_ERROR_MESSAGE, particlePrefabName));
        }
        
        return particle;
    }
}
