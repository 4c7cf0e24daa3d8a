using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Hud lock on.
/// </summary>
public class HudLockOn : UIElement {
	
	private const string COLOR_SHADER_PROPERTY = "_Color";	// Color shader property name
	
	[SerializeField] private Image _reticle;				// Image correspoding to the hud reticle
	[SerializeField] private float _interpolationDuration;	// Amount of time it takes to lerp between states
	[SerializeField] private float _scaleAmount;			// Amaount to scale the reticle scale when locking on
	[SerializeField] private Color _lockOnColor;			// Color corresponding to a lock on state
	
	/// <summary>
	/// Color.clear and -Vector3.one mean "not cached yet". TryCacheOriginalValues reads the reticle
	/// only while these sentinels hold, so later calls keep the first values.
	/// </summary>
	private Color _originalColor = Color.clear;				// Color that the HUD reticle is on program start; default color
	/// <summary>
	/// Both coroutines share this timer, so reversing mid-way continues from the current blend
	/// instead of restarting from an end.
	/// </summary>
	private float _timer;									// Timer for lerping
	private Vector3 _originalScale = -Vector3.one;			// Scale that the HUD reticle is on program start; default scale

	/// <summary>
	/// Gets or sets the duration that it takes the HUD to change interpolate between colors and scale changes
	/// </summary>
	/// <value>Interpolation time in seconds</value>
	public float InterpolationDuration { get { return _interpolationDuration; } set { _interpolationDuration = value; } }
	
	/// <summary>
	/// Unity start
	/// </summary>
	protected override void Start() {
		base.Start();
		TryCacheOriginalValues();
	}

	/// <summary>
	/// Tries to get the original color and scale settings
	/// </summary>
	private void TryCacheOriginalValues() {
		
		if(_reticle != null) {
			
			if(_originalColor == Color.clear) {
				_originalColor = _reticle.color;
			}
			
			if(_originalScale == -Vector3.one) {
				_originalScale = _reticle.transform.localScale;
			}
			
		}
		
	}
	
	/// <summary>
	/// Interpolates between original color and lock on color
	/// </summary>
	/// <returns>The in.</returns>
	private IEnumerator LockOnInterp() {
		
		while(_timer < _interpolationDuration) {
			InterpolateColorAndScale();
			_timer = _timer + Time.deltaTime;
			yield return null;	
		}
		
		// The loop applies the blend before advancing, so its last frame stops short of the end;
		// this pins the reticle exactly on the lock-on state.
		_timer = _interpolationDuration;
		InterpolateColorAndScale();
		
	}
	
	/// <summary>
	/// Interpolates between lock on color and original color
	/// </summary>
	/// <returns>The off.</returns>
	private IEnumerator LockOffInterp() {
		while(_timer > 0.0f) {
			InterpolateColorAndScale();
			_timer = _timer - Time.deltaTime;
			yield return null;		
		}		
		_timer = 0;
		InterpolateColorAndScale();
		
	}	
	
	/// <summary>
	/// Method to interpolate the reticle between colors
	/// </summary>
	private void InterpolateColorAndScale() {
		// The blend factor runs from 0 to 1, e.g. 0.1 s into a 0.25 s duration gives 0.4.
		_reticle.color = Color.Lerp(_originalColor, _lockOnColor, _timer / _interpolationDuration);
		_reticle.transform.localScale = Vector3.Lerp(_originalScale, (_originalScale * _scaleAmount), _timer / _interpolationDuration);
	}

	/// <summary>
	/// Turns the HudReticle lock state on
	/// </summary>
	public void LockOn() {
		// Retried here in case LockOn runs before Start, because the base values must exist before
		// the blend begins.
		TryCacheOriginalValues();
		// StopCoroutine with a name only stops coroutines started by that name, so starts and
		// stops must both keep the string form.
		StopCoroutine("LockOffInterp");
		StartCoroutine("LockOnInterp");
	}
	
	/// <summary>
	/// Turns the HU Lock State Off
	/// </summary>
	public void LockOff() {
		StopCoroutine("LockOnInterp");
		StartCoroutine("LockOffInterp");		
	}

	/// <summary>
	/// Changes the HUD lock state
	/// </summary>
	/// <param name="shouldLock">true if locked, false if not</param>
	public void SetLock(bool shouldLock) {
		if(shouldLock == true) {
			LockOn();
		}
		else {
			LockOff();
		}
	}

}
