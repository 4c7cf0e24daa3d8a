using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Plays an effect, waits the configured delay, then hands a transform to the caller so the spawn
/// lines up with the effect.
/// </summary>
public class SpawnPoint : MonoBehaviour
{
	#region Editor Fields (Protected)
	[SerializeField]
	private AnimationComponent _animationComponent;
	[SerializeField]
	private AudioComponent _audioComponent;
	[SerializeField]
	private List<ParticleSystem> _particles;
	[SerializeField]
	private float _delay;
	[SerializeField]
	private Transform _spawnPoint;
	
	#endregion
	
	
	#region Public Functions
	
	/// <summary>
	/// Spawn the specified callback.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void Spawn(Action<Transform> callback)
	{
		// Start the coroutine
		StartCoroutine(SpawnRoutine(callback));
	}
	
	/// <summary>
	/// Plays the animation.
	/// </summary>
	/// <param name="animationEvent">Animation event.</param>
	public void PlayAnimation(Enums.AnimationType animationEvent)
	{
		// Animation is optional; without a component this does nothing.
		if(_animationComponent != null)
		{
			// Play the custom animation
			_animationComponent.PlayAnimation(animationEvent, -1, false);
		}
	}
	
	/// <summary>
	/// Stops the animation.
	/// </summary>
	public void StopAnimation()
	{
		// Stop all coroutines
		StopAllCoroutines();
		
		// Stopping coroutines first prevents a pending spawn routine from firing its callback or
		// restarting the idle animation after the stop.
		if(_animationComponent != null)
		{
			// Stop playing the animation
			_animationComponent.Stop();
		}
	}
	
	/// <summary>
	/// Plays the spawn animation.
	/// </summary>
	public void PlaySpawnAnimation()
	{
		// Start the coroutine
		StartCoroutine(SpawnRoutine(null));
	}
	
	#endregion
	
	
	#region Utility Coroutines
	
	/// <summary>
	/// Spawns the routine.
	/// </summary>
	/// <returns>The routine.</returns>
	/// <param name="callback">Callback.</param>
	private IEnumerator SpawnRoutine(Action<Transform> callback)
	{
		// Play the idle to spawn animation
		PlayAnimation(Enums.AnimationType.IdleAux);
		
		if(_audioComponent != null)
		{
			// Play the spawning audio clip
			_audioComponent.PlaySound(Enums.AudioEventType.Activate, -1);
		}
		
		// Wait for the delay
		yield return new WaitForSeconds(_delay);

		// A null callback plays only the effects, which is how PlaySpawnAnimation reuses this
		// routine.
		if(callback != null)
		{
			// Falls back to this object's transform when no separate spawn transform is assigned.
			if(_spawnPoint != null)
			{
				// Spawn the object at the Spawn Point transform
				callback(_spawnPoint);
			}
			else
			{
				// Spawn the object at this game object's transform
				callback(transform);
			}
		}
		
		// Particles play after the callback, so the effect coincides with the object appearing
		// rather than the wait.
		if((_particles != null) &&
		   (_particles.Count > 0))
		{
			foreach(ParticleSystem particle in _particles)
			{
				// Play the spawning particle effect
				particle.Play();
			}
		}
		
		// Play the idle
		PlayAnimation(Enums.AnimationType.Idle);
	}
	
	#endregion
}
