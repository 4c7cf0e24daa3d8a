/*
 * Turns keyboard and mouse state into the per-frame input values that the base strategy exposes
 * for the first local player. Awake tags the strategy as WASD and locks the cursor. Each Update
 * then overwrites movement, aim and button flags, sends consumable and team-speak requests on
 * number keys, and asks the HUD manager to open settings or switch weapons. Fire goes through
 * CheckFireLogic, which blocks a new press aimed at a menu.
 */
using UnityEngine;

public class InputStrategyWASD : InputStrategyBase
{
	private const string HORIZONTAL_AXIS = "Horizontal";
	private const string VERTICAL_AXIS = "Vertical";
	private const string MOUSE_SCROLL_WHEEL = "Mouse ScrollWheel";
	private const string MOUSE_X = "Mouse X";
	private const string MOUSE_Y = "Mouse Y";
	private const string JUMP = "Jump";
	private const string RELOAD = "Reload";
	private const string MELEE = "Melee";
	
	private const float MOUSE_X_SENSITIVITY = 400f;
	private const float MOUSE_Y_SENSITIVITY = 350f;

	private const int FOCUS_BUTTON = 1;
	private const int FIRE_BUTTON = 0;

	private bool _isRespawning = false;
	private bool _lockCursor = true;

	public bool IsRespawning 
	{
		get { return _isRespawning; }
		set { _isRespawning = value; }
	}

	protected override void Awake()
	{
		base.Awake();
		InputType = Enums.InputStrategyType.WASD;
		
		// default to locked cursor
		Cursor.lockState = CursorLockMode.Locked;
	}
	
	protected override void Update()
	{		
		// update movement data
		_movement = new Vector2(Input.GetAxis(HORIZONTAL_AXIS), Input.GetAxis(VERTICAL_AXIS)).normalized;
		
		Jump = Input.GetButton(JUMP);

		// Only the vertical aim axis is inverted. With Sensitivity 1, a Mouse Y delta of 0.1 gives
		// 35, or -35 when inverted.
		int invertAimMultiplier = (InvertedAim) ? -1 : 1;
		Aiming = new Vector2(Input.GetAxis(MOUSE_X) * MOUSE_X_SENSITIVITY * Sensitivity, 
			Input.GetAxis(MOUSE_Y) * MOUSE_Y_SENSITIVITY * invertAimMultiplier * Sensitivity);
		Reload = Input.GetButton(RELOAD);
		Fire = CheckFireLogic();
		Melee = Input.GetButton(MELEE);

		// GetKeyDown is true only on the frame the key goes down, unlike the GetButton calls
		// above, which stay true while the button is held.
		Taunt = Input.GetKeyDown(KeyCode.X);
		AbilitySlot1 = Input.GetKeyDown(KeyCode.Q);
		AbilitySlot2 = Input.GetKeyDown(KeyCode.E);
		AbilitySlot3 = Input.GetKeyDown(KeyCode.F);

		// Toggles Cursor Lock
		if (Input.GetKeyDown(KeyCode.T))
		{
			LockCursor(!_lockCursor);
		}

		// Keys 1 to 3 use consumable slots 0 to 2. At most one slot is used per frame, and the
		// lowest key wins.
		if (UseConsumableCallback != null)
		{
			if (Input.GetKeyDown(KeyCode.Alpha1))
			{
				UseConsumableCallback(0);
			}
			else if (Input.GetKeyDown(KeyCode.Alpha2))
			{
				UseConsumableCallback(1);
			}
			else if (Input.GetKeyDown(KeyCode.Alpha3))
			{
				UseConsumableCallback(2);
			}
		}

		// Keys 4 to 6 map to team-speak indices 0 to 2 and are handled even when no consumable
		// callback is set.
		if (Input.GetKeyDown(KeyCode.Alpha4))
		{
			UseTeamSpeak(0);
		}
		else if (Input.GetKeyDown(KeyCode.Alpha5))
		{
			UseTeamSpeak(1);
		}
		else if (Input.GetKeyDown(KeyCode.Alpha6))
		{
			UseTeamSpeak(2);
		}

		// Open settings
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			HudManager.Instance.OpenSettingsMenu(Enums.LocalPlayerType.PlayerOne);
		}

		// Switch Weapon
		if (Input.GetKeyDown(KeyCode.Tab))
		{
			HudManager.Instance.SwitchWeapons(Enums.LocalPlayerType.PlayerOne);
		}
	}
	
	private bool CheckFireLogic()
	{
		bool isFirePressed = Input.GetMouseButton(FIRE_BUTTON);
	
		// Without a current camera no ray can be built, so fire counts as not pressed.
		if (isFirePressed && CameraManager.Instance.CurrentCamera != null)
		{
			Vector3 mousePoint = CameraManager.Instance.CurrentCamera.ScreenToWorldPoint(Input.mousePosition);
			RaycastHit hit;	
			// Fire still holds last frame's value here, so the menu check applies only to a new
			// press. A held button keeps firing over the menu. The ray starts at the mouse's world
			// point, runs 10000 units along world +Z and hits only the Menu layer.
			if (!Fire && (Physics.Raycast(mousePoint, Vector3.forward, out hit, 10000f, 1 << LayerMask.NameToLayer("Menu"))))
			{
				return false; // we are hitting the menu
			}
		
			return true; // all good
		}
		
		return false; // default 
	}

    public override void LockCursor(bool lockCursor)
    {
		_lockCursor = lockCursor;
		Cursor.lockState = _lockCursor ? CursorLockMode.Locked : CursorLockMode.None;
    }

	public override Vector2 InputPosition(int index)
	{
		// The index is ignored and the mouse position is returned.
		return Input.mousePosition;
	}
}
