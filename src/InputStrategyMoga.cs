/*
 * Reads a game controller on top of the touch strategy. base.Update handles touches first. Then,
 * while the controller manager's connection value is 1, the controller's axes and keys overwrite
 * movement, aiming and the button inputs. The touch Update's early return exits only that method,
 * so DisableAllInput does not stop the controller polling.
 */
using UnityEngine;

public class InputStrategyMoga : InputStrategyTouchScreen
{
	private bool _focus;

	private float _aimXSensitivity = 150f;

	private float _aimZSensitivity = 150f;

	protected override void Awake()
	{
		base.Awake();
		InputType = Enums.InputStrategyType.Moga;
		if (_focus)
		{
			MogaControllerManager.Instance.ResumeController();
		}
	}

	protected override void Update()
	{
		base.Update();
		if (MogaControllerManager.Instance.Connection != 1)
		{
			return;
		}
		// The vertical axis is negated so movement follows the same sign convention as the touch
		// stick.
		_movement = new Vector2(MogaControllerManager.Instance.Controller.getAxisValue(0), MogaControllerManager.Instance.Controller.getAxisValue(1) * -1f);
		// Aim axes scale by 150 and by Sensitivity. At the default 0.75, a half deflection gives
		// 0.5 × 150 × 0.75 = 56.25. Vertical aim is negated unless InvertedAim is set.
		Aiming = new Vector2(MogaControllerManager.Instance.Controller.getAxisValue(11) * _aimXSensitivity * base.Sensitivity, MogaControllerManager.Instance.Controller.getAxisValue(14) * _aimZSensitivity * ((!base.InvertedAim) ? (-1) : 1) * base.Sensitivity);
		// A key reading of 0 counts as pressed.
		Jump = MogaControllerManager.Instance.Controller.getKeyCode(96) == 0;
		Fire = GetFireState(MogaControllerManager.Instance.PadVersion);
		Melee = GetMeleeState(MogaControllerManager.Instance.PadVersion);
		Reload = MogaControllerManager.Instance.Controller.getKeyCode(99) == 0;
		AbilitySlot1 = MogaControllerManager.Instance.Controller.getKeyCode(97) == 0;
	}

	public override Vector2 InputPosition(int index)
	{
		throw new System.NotSupportedException();
	}

	/// <summary>
	/// Pad versions 0 and 1 read different key codes, and any other version never fires.
	/// GetMeleeState follows the same pattern.
	/// </summary>
	private bool GetFireState(int padVersion)
	{
		switch (padVersion)
		{
		case 0:
			return MogaControllerManager.Instance.Controller.getKeyCode(103) == 0;
		case 1:
			return MogaControllerManager.Instance.Controller.getKeyCode(105) == 0;
		default:
			return false;
		}
	}

	private bool GetMeleeState(int padVersion)
	{
		switch (padVersion)
		{
		case 0:
			return MogaControllerManager.Instance.Controller.getKeyCode(102) == 0;
		case 1:
			return MogaControllerManager.Instance.Controller.getKeyCode(104) == 0;
		default:
			return false;
		}
	}

	private void OnApplicationFocuse(bool focus)
	{
		_focus = focus;
		if (_focus)
		{
			MogaControllerManager.Instance.ResumeController();
		}
		else
		{
			MogaControllerManager.Instance.PauseController();
		}
	}
}
