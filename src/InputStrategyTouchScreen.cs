/*
 * Turns touches into movement, aiming and button inputs for an on-screen HUD. Each frame, Update
 * clears the one-frame button inputs and routes every touch in turn. Fingers already tracked for
 * movement, aiming or a button go back to their handler. New touches are tested against the
 * buttons, then the movement and fire boxes, and finally the right half of the screen, which
 * starts pan aiming. The HUD must assign MovementBox, MovementStickBounds, FireBox and Buttons and
 * clear DisableAllInput, which Awake sets. Events report stick placement, stick positions and the
 * end of touches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InputStrategyTouchScreen : InputStrategyBase
{
	private const float AIMING_X_DPI_FACTOR = 0.32f;

	private const float AIMING_Y_DPI_FACTOR = 0.3f;

	private const int NULL_FINGERID = -1;

	/// <summary>
	/// Fallback used when Screen.dpi reports 0, which it does when the density is unknown.
	/// </summary>
	private const float DEFAULT_DPI = 326f;

	private const float ANDROID_DPI_SCALE_FACTOR = 0.85f;

	[SerializeField]
	private AnimationCurve _panAcceleration;

	[SerializeField]
	private float _deadZoneRadius = 18f;

	/// <summary>
	/// Finger ids that currently own the movement, aiming and button roles. Each role holds at most
	/// one finger, and NULL_FINGERID marks it free.
	/// </summary>
	private int _movementFingerId;

	private int _aimingFingerId;

	private int _buttonFingerId;

	private Vector2 _initialMoveTouchPosition;

	private Vector2 _initialAimTouchPosition;

	private RectTransform _movementBox;

	private RectTransform _fireBox;

	private Rect _aimingBox;

	private UIButton _currentButton;

	private Action<Vector2> _moveJoystickEvent;

	private Action<Vector2> _aimJoystickEvent;

	private Action<Vector2, bool> _movementJoystickPlacement;

	private Action _aimingEnded;

	private Action _movementTouchEnded;

	private Action _extendedButtonClose;

	private PersistentBool _dynamicMovementStick;

	/// <summary>
	/// True selects stick-style aiming around the fire box centre. False selects pan aiming from
	/// finger motion.
	/// </summary>
	private bool _aimJoyStickMode;

	private AnimationCurve _exponintalDeadZoneDamp;

	private float _currentDpi;

	private Vector2 _currentPanAiming;

	private Vector2 _lastPosition;

	private Vector2 _deltaPosition;

	public event Action<Vector2> MoveJoystickEvent
	{
		add
		{
			_moveJoystickEvent += value;
		}
		remove
		{
			_moveJoystickEvent -= value;
		}
	}

	public event Action<Vector2> AimJoystickEvent
	{
		add
		{
			_aimJoystickEvent += value;
		}
		remove
		{
			_aimJoystickEvent -= value;
		}
	}

	public event Action AimingEnded
	{
		add
		{
			_aimingEnded += value;
		}
		remove
		{
			_aimingEnded -= value;
		}
	}

	public event Action<Vector2, bool> MovementJoystickPlacement
	{
		add
		{
			_movementJoystickPlacement += value;
		}
		remove
		{
			_movementJoystickPlacement -= value;
		}
	}

	public event Action MovementTouchEnded
	{
		add
		{
			_movementTouchEnded += value;
		}
		remove
		{
			_movementTouchEnded -= value;
		}
	}

	public event Action CloseExtendedButtonsCallback
	{
		add
		{
			_extendedButtonClose += value;
		}
		remove
		{
			_extendedButtonClose -= value;
		}
	}

	public RectTransform MovementBox
	{
		get
		{
			return _movementBox;
		}
		set
		{
			_movementBox = value;
			// Stick centre in screen pixels, as touches are: the box's rect centre through its
			// transform (an overlay canvas, as the touch test on the box takes it).
			_initialMoveTouchPosition = _movementBox.TransformPoint(new Vector2(_movementBox.rect.x + _movementBox.rect.width * 0.5f, _movementBox.rect.y + _movementBox.rect.height * 0.5f));
		}
	}

	public RectTransform MovementStickBounds { get; set; }

	public List<UIButton> Buttons { get; set; }

	public RectTransform FireBox
	{
		get
		{
			return _fireBox;
		}
		set
		{
			_fireBox = value;
			// UpdateAiming recomputes this same centre on every joystick-mode call, so this is
			// only the starting value.
			_initialAimTouchPosition = new Vector2(_fireBox.rect.x + _fireBox.rect.width * 0.5f, _fireBox.rect.y + _fireBox.rect.height * 0.5f);
		}
	}

	public bool DisableJoystick { get; set; }

	public bool DisableAiming { get; set; }

	public bool DisableFiring { get; set; }

	public bool DisableMelee { get; set; }

	public bool DisableJump { get; set; }

	public bool DisableAbility { get; set; }

	public bool DisableReload { get; set; }

	public bool DisableAllButtonInput { get; set; }

	public bool DisableAllInput { get; set; }

	protected override void Awake()
	{
		base.Awake();
		// No touches are read until the HUD clears this flag.
		DisableAllInput = true;
		_currentDpi = ((Screen.dpi != 0f) ? Screen.dpi : DEFAULT_DPI);
		PlayerPrefs.SetInt("FireButton", 1);
		InputType = Enums.InputStrategyType.Touchscreen;
		_movementFingerId = NULL_FINGERID;
		_aimingFingerId = NULL_FINGERID;
		_buttonFingerId = NULL_FINGERID;
		_initialAimTouchPosition = Vector2.zero;
		_initialMoveTouchPosition = Vector2.zero;
		// The aiming area starts at half the screen width, and its width runs past the right edge,
		// so it covers the right half of the screen.
		_aimingBox = new Rect(Screen.width / 2, 0f, Screen.width, Screen.height);
		Buttons = new List<UIButton>();
		_dynamicMovementStick = new PersistentBool("DynamicJoystick", true);
		// The pref is written as 1 just above, so this read selects pan aiming.
		if (PlayerPrefs.GetInt("FireButton", 0) != 0)
		{
			_aimJoyStickMode = false;
		}
		else
		{
			_aimJoyStickMode = true;
		}
		SetupDeadZone();
		SetupPanAcceleration();
	}

	/// <summary>
	/// Builds a curve that is flat at 0 for inputs within ±1/_deadZoneRadius (±0.056 at the default
	/// 18) and rises to ±1 at ±1. It damps small joystick offsets.
	/// </summary>
	private void SetupDeadZone()
	{
		Keyframe deadZoneEnd = new Keyframe(1f / _deadZoneRadius, 0f);
		Keyframe fullPositive = new Keyframe(1f, 1f);
		Keyframe deadZoneStartNegative = new Keyframe(-1f / _deadZoneRadius, 0f);
		Keyframe fullNegative = new Keyframe(-1f, -1f);
		deadZoneEnd.inTangent = 0f;
		deadZoneEnd.outTangent = 0f;
		fullPositive.inTangent = 1f;
		deadZoneStartNegative.inTangent = 0f;
		deadZoneStartNegative.outTangent = 0f;
		fullNegative.outTangent = 1f;
		_exponintalDeadZoneDamp = new AnimationCurve(new Keyframe[4] { fullPositive, deadZoneEnd, deadZoneStartNegative, fullNegative });
	}

	/// <summary>
	/// Maps per-frame finger travel in pixels to aim speed. Travel of 15 px gives 250 and 120 px
	/// gives 2500, symmetric for negative travel, with a steeper ramp between the two.
	/// </summary>
	private void SetupPanAcceleration()
	{
		Keyframe rest = new Keyframe(0f, 0f);
		Keyframe fastPositive = new Keyframe(120f, 2500f);
		Keyframe fastNegative = new Keyframe(-120f, -2500f);
		Keyframe slowNegative = new Keyframe(-15f, -250f);
		Keyframe slowPositive = new Keyframe(15f, 250f);
		rest.inTangent = 10f;
		rest.outTangent = 10f;
		fastPositive.inTangent = 20f;
		fastNegative.outTangent = 20f;
		slowNegative.inTangent = 0f;
		slowNegative.outTangent = 25f;
		slowPositive.inTangent = 25f;
		slowPositive.outTangent = 0f;
		_panAcceleration = new AnimationCurve(new Keyframe[5] { fastPositive, slowPositive, rest, slowNegative, fastNegative });
	}

	protected override void Update()
	{
		if (DisableAllInput)
		{
			return;
		}
		// These are one-frame inputs that held buttons set again each frame. Fire is not cleared
		// here because it lasts until its touch or button is released.
		Jump = false;
		Melee = false;
		Reload = false;
		AbilitySlot1 = false;
		AbilitySlot2 = false;
		AbilitySlot3 = false;
		Taunt = false;
		Touch[] touches = Input.touches;
		foreach (Touch touch in touches)
		{
			// Order matters: tracked fingers, then buttons, then the stick boxes. Only a touch
			// none of them took, inside the aiming area and with no aiming finger, starts aiming,
			// and this first call always uses pan mode.
			if (!CheckFingerIDs(touch) && !CheckButtons(touch) && !CheckJoysticks(touch) && _aimingBox.Contains(touch.position) && _aimingFingerId == NULL_FINGERID)
			{
				_aimingFingerId = touch.fingerId;
				UpdateAiming(touch, false);
				CloseExtendedButtons();
			}
		}
	}

	/// <summary>
	/// Sends a touch whose finger already owns a role back to that role's handler and returns true,
	/// so Update looks no further.
	/// </summary>
	protected virtual bool CheckFingerIDs(Touch currentTouch)
	{
		if (currentTouch.fingerId == _movementFingerId)
		{
			UpdateMovement(currentTouch);
			return true;
		}
		if (currentTouch.fingerId == _aimingFingerId)
		{
			UpdateAiming(currentTouch, _aimJoyStickMode);
			return true;
		}
		if (currentTouch.fingerId == _buttonFingerId)
		{
			CheckButtons(currentTouch);
			return true;
		}
		return false;
	}

	protected virtual bool CheckJoysticks(Touch currentTouch)
	{
		// Claims the movement stick for a touch inside the movement box when no finger holds it.
		// With the stick disabled, the touch falls through to the other tests.
		if ((RectTransformUtility.RectangleContainsScreenPoint(_movementBox, currentTouch.position) && _movementFingerId == NULL_FINGERID) || _movementFingerId == currentTouch.fingerId)
		{
			if (DisableJoystick)
			{
				return false;
			}
			_movementFingerId = currentTouch.fingerId;
			UpdateMovement(currentTouch);
			CloseExtendedButtons();
			return true;
		}
		if ((RectTransformUtility.RectangleContainsScreenPoint(_fireBox, currentTouch.position) && _aimingFingerId == NULL_FINGERID) || _aimingFingerId == currentTouch.fingerId)
		{
			if (DisableFiring)
			{
				return false;
			}
			// Touching the fire box both fires and aims, until UpdateAiming sees the touch end.
			base.Fire = true;
			_aimingFingerId = currentTouch.fingerId;
			UpdateAiming(currentTouch, _aimJoyStickMode);
			CloseExtendedButtons();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Tracks at most one button finger. A touch over a button applies its action on every frame it
	/// stays there, but the finger is captured, and the button raised as pressed, only on
	/// TouchPhase.Began. Lifting off releases the button with the touch position if still over it,
	/// or (-1, -1) if not. Any false result releases the button and forgets the finger.
	/// </summary>
	protected virtual bool CheckButtons(Touch currentTouch)
	{
		if (DisableAllButtonInput)
		{
			return false;
		}
		bool result = false;
		// Another finger already owns a button, so this touch is left for the other tests.
		if (_buttonFingerId != NULL_FINGERID && currentTouch.fingerId != _buttonFingerId)
		{
			return result;
		}
		if (_currentButton == null)
		{
			foreach (UIButton button in Buttons)
			{
				if (button.DidHitButton(currentTouch.position))
				{
					result = true;
					ProcessButtonAction((Enums.HudButtonAction)button.Action, button.ButtonId);
					CloseExtendedButtons();
					if (currentTouch.phase == TouchPhase.Began)
					{
						_buttonFingerId = currentTouch.fingerId;
						_currentButton = button;
						button.RaiseButtonPressed();
					}
					break;
				}
			}
		}
		else if (_currentButton.DidHitButton(currentTouch.position))
		{
			if (currentTouch.phase == TouchPhase.Ended || currentTouch.phase == TouchPhase.Canceled)
			{
				_currentButton.RaiseButtonReleased(currentTouch.position);
				if (_currentButton.Action == Actions.Fire)
				{
					base.Fire = false;
				}
				_currentButton = null;
			}
			else
			{
				result = true;
				ProcessButtonAction((Enums.HudButtonAction)_currentButton.Action, _currentButton.ButtonId);
			}
		}
		else if (currentTouch.phase == TouchPhase.Ended || currentTouch.phase == TouchPhase.Canceled)
		{
			_currentButton.RaiseButtonReleased(Vector2.one * -1f);
			if (_currentButton.Action == Actions.Fire)
			{
				base.Fire = false;
			}
			_currentButton = null;
		}
		else
		{
			// The finger slid off the held button. It keeps ownership without acting, so returning
			// to the button resumes the action.
			result = true;
		}
		if (!result)
		{
			if (_currentButton != null)
			{
				_currentButton.RaiseButtonReleased(Vector2.one * -1f);
				if (_currentButton.Action == Actions.Fire)
				{
					base.Fire = false;
				}
				_currentButton = null;
			}
			_buttonFingerId = NULL_FINGERID;
		}
		return result;
	}

	/// <summary>
	/// Sets the matching input unless its Disable flag is set. Consumable and team-speak actions go
	/// through callbacks instead, and values outside these cases do nothing.
	/// </summary>
	private void ProcessButtonAction(Enums.HudButtonAction action, int buttonId)
	{
		switch (action)
		{
		case Enums.HudButtonAction.AbilitySlot1:
			AbilitySlot1 = !DisableAbility;
			break;
		case Enums.HudButtonAction.AbilitySlot2:
			AbilitySlot2 = !DisableAbility;
			break;
		case Enums.HudButtonAction.AbilitySlot3:
			AbilitySlot3 = !DisableAbility;
			break;
		case Enums.HudButtonAction.Fire:
			base.Fire = !DisableFiring;
			break;
		case Enums.HudButtonAction.Jump:
			Jump = !DisableJump;
			break;
		case Enums.HudButtonAction.Melee:
			Melee = !DisableMelee;
			break;
		case Enums.HudButtonAction.Reload:
			Reload = !DisableReload;
			break;
		case Enums.HudButtonAction.Taunt:
			Taunt = true;
			break;
		case Enums.HudButtonAction.Consumable:
			if (base.UseConsumableCallback != null)
			{
				base.UseConsumableCallback(buttonId);
			}
			break;
		case Enums.HudButtonAction.Ping:
			// Team-speak ids are 0 for Ping, 1 for Help and 2 for Follow.
			UseTeamSpeak(0);
			break;
		case Enums.HudButtonAction.Help:
			UseTeamSpeak(1);
			break;
		case Enums.HudButtonAction.Follow:
			UseTeamSpeak(2);
			break;
		}
	}

	public override Vector2 InputPosition(int index)
	{
		// The index refers to Input.touches, not to a finger id.
		return Input.GetTouch(index).position;
	}

	private void UpdateMovement(Touch movementTouch)
	{
		switch (movementTouch.phase)
		{
		case TouchPhase.Began:
			// A dynamic stick recentres where the finger lands. A fixed stick instead gives an
			// immediate unit direction from the box centre, which is zero if touched dead centre.
			if (_dynamicMovementStick.Value)
			{
				_initialMoveTouchPosition = movementTouch.position;
				_movement = Vector2.zero;
			}
			else
			{
				_movement = (ClampJoystick(movementTouch.position, _initialMoveTouchPosition, _movementBox.rect.width * 0.5f) - _initialMoveTouchPosition).normalized;
			}
			break;
		case TouchPhase.Moved:
			// Example: with bounds 200 px wide and tall and the finger 150 px right of centre, the
			// offset is clamped to 100, then divided by 100, giving (1, 0).
			_movement = ClampJoystick(movementTouch.position, _initialMoveTouchPosition, MovementStickBounds.rect.width * 0.5f) - _initialMoveTouchPosition;
			_movement = new Vector2(_movement.x / (MovementStickBounds.rect.width * 0.5f), _movement.y / (MovementStickBounds.rect.height * 0.5f));
			break;
		}
		if (movementTouch.phase == TouchPhase.Ended || movementTouch.phase == TouchPhase.Canceled)
		{
			_movement = Vector2.zero;
			_movementFingerId = NULL_FINGERID;
			if (_movementTouchEnded != null)
			{
				_movementTouchEnded();
			}
		}
		else
		{
			if (_movementJoystickPlacement != null)
			{
				// The second argument is always true here, because Ended touches take the other
				// branch.
				_movementJoystickPlacement(_initialMoveTouchPosition, movementTouch.phase != TouchPhase.Ended);
			}
			if (_moveJoystickEvent != null)
			{
				_moveJoystickEvent(movementTouch.position);
			}
		}
	}

	/// <summary>
	/// With joystickMode true, aim is measured from the fire box centre. With it false, aim follows
	/// finger motion between frames. A stationary pan touch zeroes Aiming so the view stops when
	/// the finger rests, while a stationary stick keeps its last value.
	/// </summary>
	private void UpdateAiming(Touch aimingTouch, bool joystickMode)
	{
		if (joystickMode)
		{
			_initialAimTouchPosition = new Vector2(FireBox.rect.x + FireBox.rect.width * 0.5f, FireBox.rect.y + FireBox.rect.height * 0.5f);
		}
		if (aimingTouch.phase == TouchPhase.Began)
		{
			if (!joystickMode)
			{
				_initialAimTouchPosition = aimingTouch.position;
			}
			Aiming = Vector2.zero;
			_deltaPosition = Vector2.zero;
			_lastPosition = aimingTouch.position;
		}
		else if (aimingTouch.phase == TouchPhase.Stationary)
		{
			if (!joystickMode)
			{
				Aiming = Vector2.zero;
			}
		}
		else if (aimingTouch.phase == TouchPhase.Moved)
		{
			if (joystickMode)
			{
				Joystick(aimingTouch);
			}
			else if (!DisableAiming)
			{
				Pan(aimingTouch);
			}
		}
		else if (aimingTouch.phase == TouchPhase.Ended || aimingTouch.phase == TouchPhase.Canceled)
		{
			// Lifting the aiming finger stops firing and frees the aiming role.
			base.Fire = false;
			Aiming = Vector2.zero;
			_aimingFingerId = NULL_FINGERID;
			if (_aimingEnded != null)
			{
				_aimingEnded();
			}
		}
		// Reported only while firing, so a pan-only touch or an ended one raises nothing.
		if (_aimJoystickEvent != null && base.Fire)
		{
			_aimJoystickEvent(aimingTouch.position);
		}
	}

	private void Pan(Touch aimingTouch)
	{
		// The delta is per frame, so aim speed follows finger speed, not the distance from where
		// the touch began. Example: 15 px at the default sensitivity gives 250 × 0.75 = 187.5.
		_deltaPosition = aimingTouch.position - _lastPosition;
		_lastPosition = aimingTouch.position;
		Aiming = Vector2.zero;
		_currentPanAiming.x = _panAcceleration.Evaluate(_deltaPosition.x) * base.Sensitivity;
		_currentPanAiming.y = _panAcceleration.Evaluate(_deltaPosition.y) * base.Sensitivity;
		if (base.InvertedAim)
		{
			_currentPanAiming.y *= -1f;
		}
		Aiming = _currentPanAiming;
	}

	private void Joystick(Touch aimingTouch)
	{
		// The Vector2 positions widen to Vector3 with z = 0, so this is the plain screen distance.
		if (Vector3.Distance(aimingTouch.position, _initialAimTouchPosition) > _deadZoneRadius)
		{
			Aiming = ClampJoystick(aimingTouch.position, _initialAimTouchPosition, FireBox.rect.width * 0.5f) - _initialAimTouchPosition;
			float xAimFactor = ((Application.platform == RuntimePlatform.Android) ? (AIMING_X_DPI_FACTOR * ANDROID_DPI_SCALE_FACTOR) : AIMING_X_DPI_FACTOR);
			float yAimFactor = ((Application.platform == RuntimePlatform.Android) ? (AIMING_Y_DPI_FACTOR * ANDROID_DPI_SCALE_FACTOR) : AIMING_Y_DPI_FACTOR);
			if (base.InvertedAim)
			{
				yAimFactor = 0f - yAimFactor;
			}
			// Each axis is normalised to the box half-size, damped by the dead-zone curve, then
			// scaled by screen density. Example: off Android, at 326 dpi, sensitivity 0.75 and
			// full right deflection, x is 1 × 0.32 × 326 × 0.75 = 78.24.
			Aiming = new Vector2(_exponintalDeadZoneDamp.Evaluate(Aiming.x / (FireBox.rect.width * 0.5f)) * xAimFactor * _currentDpi * base.Sensitivity, _exponintalDeadZoneDamp.Evaluate(Aiming.y / (FireBox.rect.height * 0.5f)) * yAimFactor * _currentDpi * base.Sensitivity);
		}
		else
		{
			Aiming = Vector2.zero;
		}
	}

	/// <summary>
	/// Pulls a point lying farther than radius from center back onto the circle along the same
	/// direction. Example: center (0, 0), touch (30, 40) and radius 25 give distance 50, overshoot
	/// 25 and result (15, 20).
	/// </summary>
	private Vector2 ClampJoystick(Vector2 touchPos, Vector2 center, float radius)
	{
		if (Vector2.Distance(center, touchPos) > radius)
		{
			float overshoot = Vector2.Distance(center, touchPos) - radius;
			Vector2 direction = touchPos - center;
			direction.Normalize();
			touchPos -= direction * overshoot;
		}
		return touchPos;
	}

	private void CloseExtendedButtons()
	{
		if (_extendedButtonClose != null)
		{
			_extendedButtonClose();
		}
	}

	/// <summary>
	/// Frees the movement and aiming fingers, zeroes their outputs and stops firing. It then
	/// reports the stick hidden with a false placement, and leaves any held button and its finger
	/// as they are.
	/// </summary>
	public override void ResetInput()
	{
		base.ResetInput();
		_aimingFingerId = NULL_FINGERID;
		_movementFingerId = NULL_FINGERID;
		_movement = Vector2.zero;
		Aiming = Vector2.zero;
		base.Fire = false;
		if (_movementJoystickPlacement != null)
		{
			_movementJoystickPlacement(Vector2.zero, false);
		}
	}

	/// <summary>
	/// Runs on regaining focus, so no stick or aim state carries over from before.
	/// </summary>
	private void OnApplicationFocus(bool focus)
	{
		if (focus)
		{
			ResetInput();
		}
	}
}
