/*
 * Holds the shared input state that each concrete strategy fills in its Update and that other code
 * reads through the public properties. Movement is stored in the protected _movement field and
 * flips sign while InvertedControls is set. InvertControls sets that flag for a timed span through
 * a coroutine. Sensitivity is read from player prefs on every access.
 */
using System;
using System.Collections;
using UnityEngine;

public abstract class InputStrategyBase : MonoBehaviour
{
	/// <summary>
	/// Values for UIButton.Action. They equal Enums.HudButtonAction, which the touch strategy casts
	/// them back to; Pause is outside that enum, so pressing it sets no input and the button acts
	/// through its click event.
	/// </summary>
	public static class Actions
	{
		public const int Fire = (int)Enums.HudButtonAction.Fire;
		public const int Jump = (int)Enums.HudButtonAction.Jump;
		public const int Reload = (int)Enums.HudButtonAction.Reload;
		public const int AbilitySlot1 = (int)Enums.HudButtonAction.AbilitySlot1;
		public const int AbilitySlot2 = (int)Enums.HudButtonAction.AbilitySlot2;
		public const int AbilitySlot3 = (int)Enums.HudButtonAction.AbilitySlot3;
		public const int Pause = -1;
	}

	public const float DEFAULT_SENSITIVITY = 0.5f;

	private const float SENSITIVITY_SCALE = 1.5f;

	protected Vector2 _movement;

	public Action<int> UseConsumableCallback;

	public Action<int> UseTeamSpeakCallback;

	public bool InvertedAim { get; set; }

	public bool InvertedControls { get; set; }

	/// <summary>
	/// Returns the negated stored movement while controls are inverted, so (0, 1) reads as (0, -1).
	/// </summary>
	public Vector2 Movement
	{
		get
		{
			if (InvertedControls)
			{
				return -_movement;
			}
			return _movement;
		}
	}

	public bool Jump { get; set; }

	public Vector2 Aiming { get; set; }

	public bool Focus { get; set; }

	public bool Fire { get; set; }

	public bool Reload { get; set; }

	public bool Melee { get; set; }

	public bool AbilitySlot1 { get; set; }

	public bool AbilitySlot2 { get; set; }

	public bool AbilitySlot3 { get; set; }

	public bool Taunt { get; set; }

	public Enums.InputStrategyType InputType { get; protected set; }

	/// <summary>
	/// With no saved value this is 0.5 × 1.5 = 0.75.
	/// </summary>
	public float Sensitivity
	{
		get
		{
			return PlayerPrefs.GetFloat("Sensitivity", DEFAULT_SENSITIVITY) * SENSITIVITY_SCALE;
		}
	}

	protected InputStrategyBase()
	{
	}

	/// <summary>
	/// Requires the game manager instance to exist by the time any subclass that calls this awakes.
	/// </summary>
	protected virtual void Awake()
	{
		InvertedAim = BBLGameManager.Instance.InvertedAim;
	}

	protected abstract void Update();

	public abstract Vector2 InputPosition(int index);

	/// <summary>
	/// Sets the flag now and clears it after duration seconds through WaitToRestoreControls.
	/// </summary>
	public void InvertControls(float duration)
	{
		InvertedControls = true;
		StartCoroutine(WaitToRestoreControls(duration));
	}

	/// <summary>
	/// Does nothing when no callback is assigned.
	/// </summary>
	protected void UseTeamSpeak(int id)
	{
		if (UseTeamSpeakCallback != null)
		{
			UseTeamSpeakCallback(id);
		}
	}

	private IEnumerator WaitToRestoreControls(float duration)
	{
		yield return new WaitForSeconds(duration);
		InvertedControls = false;
	}

	public virtual void LockCursor(bool lockCursor)
	{
	}

	public virtual void ResetInput()
	{
	}
}
