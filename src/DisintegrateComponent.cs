/*
 * Ramps the renderer material's _DisintegrateAmount float over time. Start may begin one
 * direction, and Integrate and Disintegrate each stop any running coroutine first, so only the
 * latest request drives the value.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// <si>
/// Applies a disintegration shader to an object.
/// Pair with Play On Events to sync over the network.
/// </si>
/// </summary>
public class DisintegrateComponent : MonoBehaviour {
	private const string DISINTEGRATE_AMOUNT_LABEL = "_DisintegrateAmount";
	
	[SerializeField]	protected	Renderer	_renderer;
	[SerializeField]				private bool _integrateOnStart;
	[SerializeField]				private bool _disintegrateOnStart;
	
	[SerializeField]				private float _integratePercentPerSecond = 1.0f;
	[SerializeField]				private float _disintegratePercentPerSecond = 1.0f;
	
	protected virtual void Start() {
		if(_integrateOnStart) {
			Integrate();
		} else if(_disintegrateOnStart) {
			Disintegrate();
		}
	}
	
	public void Disintegrate() {
		StopAllCoroutines();
		// Ramps from 0 up to 1.10, not 1.0. At the default 1.0 per second that takes about 1.1
		// seconds.
		StartCoroutine(DisintegrateShaderRoutine(0.0f, 1.10f, _disintegratePercentPerSecond));
	}
	
	public void Integrate() {
		StopAllCoroutines();
		StartCoroutine(DisintegrateShaderRoutine(1.0f, 0.0f, _integratePercentPerSecond));
	}
	
	private IEnumerator DisintegrateShaderRoutine(
		float 	startAmount,
		float	targetAmount,
		float	amountPerSecond)
	{
		if(_renderer != null && _renderer.material != null) {
			float disintegrateAmount = startAmount;
			// The sign comes from the direction of travel, so amountPerSecond is passed as a
			// positive rate.
			float speed = (startAmount > targetAmount) ? (-amountPerSecond) : amountPerSecond;
			_renderer.material.SetFloat(DISINTEGRATE_AMOUNT_LABEL, disintegrateAmount);
			
			while((startAmount > targetAmount && disintegrateAmount > targetAmount) 
			    || (startAmount < targetAmount && disintegrateAmount < targetAmount)) 
			{
				yield return null;
				disintegrateAmount += Time.deltaTime * speed;
				_renderer.material.SetFloat(DISINTEGRATE_AMOUNT_LABEL, disintegrateAmount);
			}
			// The last step usually overshoots, so this writes the exact target. If start equals
			// target, the loop never runs and only this set happens.
			_renderer.material.SetFloat(DISINTEGRATE_AMOUNT_LABEL, targetAmount);
		}
	}
}
