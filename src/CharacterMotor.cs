using System;
using UnityEngine;

/// <summary>
/// Moves the player through its CharacterController from the input the Player component feeds it:
/// walking at the champion's speeds (scaled by SpeedModifier and by sprinting), gravity, jumping,
/// and riding along with the platform it stands on.
/// </summary>
[RequireComponent(typeof(CharacterController))]
public class CharacterMotor : MonoBehaviour
{
    [Serializable]
    public class CharacterMotorMovement
    {
        public float maxForwardSpeed = 4f;
        public float maxSidewaysSpeed = 3f;
        public float maxBackwardsSpeed = 3f;

        /// <summary>
        /// How fast the velocity turns into the wanted one, in units per second squared; it applies
        /// in the air too.
        /// </summary>
        public float maxGroundAcceleration = 12f;

        /// <summary>
        /// Multiplies the forward speed while isSprinting.
        /// </summary>
        public float sprintSpeedMultiplier = 1.5f;

        public float gravity = 20f;

        public bool isSprinting;

        /// <summary>
        /// Multiplier on every walking speed (speed boosts and slows); its base value is 1.
        /// </summary>
        public ModifiableAttribute SpeedModifier = new ModifiableAttribute();
    }

    [Serializable]
    public class CharacterMotorJumping
    {
        /// <summary>
        /// How high a jump rises, in units.
        /// </summary>
        public float baseHeight = 1f;
    }

    [Serializable]
    public class CharacterMotorMovingPlatform
    {
        public bool enabled = true;

        /// <summary>
        /// How far below the character's position the platform stood on is looked for.
        /// </summary>
        public float checkDistance = 1.1f;
    }

    public CharacterMotorMovement movement = new CharacterMotorMovement();
    public CharacterMotorJumping jumping = new CharacterMotorJumping();
    public CharacterMotorMovingPlatform movingPlatform = new CharacterMotorMovingPlatform();

    /// <summary>
    /// The wanted walking direction in world space; a length of 1 is full speed.
    /// </summary>
    public Vector3 inputMoveDirection = Vector3.zero;

    /// <summary>
    /// A change from false to true is one jump press.
    /// </summary>
    public bool inputJump;

    public bool grounded;

    /// <summary>
    /// Raised when a jump starts.
    /// </summary>
    public event Action JumpEvent;

    private CharacterController _controller;
    private Vector3 _velocity;
    private bool _jumpHeld;
    private bool _jumpRequested;
    private Transform _platform;
    private Vector3 _platformLocalPoint;
    private Vector3 _platformGlobalPoint;

    private void Awake()
    {
        _controller = GetComponent<CharacterController>();
    }

    public void Populate(ChampionProfile profile)
    {
        movement.maxForwardSpeed = profile.ForwardSpeed;
        movement.maxBackwardsSpeed = profile.BackwardSpeed;
        movement.maxSidewaysSpeed = profile.SidewaysSpeed;
        movement.maxGroundAcceleration = profile.MaxGroundAcceleration;
        jumping.baseHeight = profile.JumpHeight;
    }

    private void FixedUpdate()
    {
        // Player holds inputJump for a single physics step, so the press is also caught here.
        SampleJumpInput();
    }

    private void Update()
    {
        SampleJumpInput();

        float deltaTime = Time.deltaTime;

        MoveWithPlatform();

        Vector3 horizontal = new Vector3(_velocity.x, 0f, _velocity.z);
        horizontal = Vector3.MoveTowards(horizontal, DesiredVelocity(), movement.maxGroundAcceleration * deltaTime);
        float vertical = _velocity.y;

        // A press while in the air is dropped.
        if (_jumpRequested && grounded)
        {
            // The take-off speed that gravity brings to rest at baseHeight.
            vertical = Mathf.Sqrt(2f * jumping.baseHeight * movement.gravity);
            grounded = false;

            if (JumpEvent != null)
            {
                JumpEvent();
            }
        }
        _jumpRequested = false;

        vertical -= movement.gravity * deltaTime;
        _velocity = new Vector3(horizontal.x, vertical, horizontal.z);

        _controller.Move(_velocity * deltaTime);
        grounded = _controller.isGrounded;

        if (grounded && _velocity.y < 0f)
        {
            _velocity.y = 0f;
        }

        FindPlatform();
    }

    private void SampleJumpInput()
    {
        if (inputJump && !_jumpHeld)
        {
            _jumpRequested = true;
        }
        _jumpHeld = inputJump;
    }

    /// <summary>
    /// The walking velocity the input asks for: sideways input at the sideways speed, forward or
    /// backward input at the forward (or sprint) or backward speed.
    /// </summary>
    private Vector3 DesiredVelocity()
    {
        Vector3 localDirection = transform.InverseTransformDirection(inputMoveDirection);
        localDirection.y = 0f;
        if (localDirection.sqrMagnitude > 1f)
        {
            localDirection.Normalize();
        }

        float forwardSpeed = localDirection.z > 0f ? movement.maxForwardSpeed : movement.maxBackwardsSpeed;
        if (movement.isSprinting)
        {
            forwardSpeed *= movement.sprintSpeedMultiplier;
        }

        Vector3 desired = transform.TransformDirection(new Vector3(localDirection.x * movement.maxSidewaysSpeed, 0f, localDirection.z * forwardSpeed));
        desired.y = 0f;

        return desired * movement.SpeedModifier.ModifiedValue;
    }

    /// <summary>
    /// Carries the character along by however far the platform under it moved since last frame.
    /// </summary>
    private void MoveWithPlatform()
    {
        if (movingPlatform.enabled && _platform != null)
        {
            Vector3 platformMove = _platform.TransformPoint(_platformLocalPoint) - _platformGlobalPoint;
            if (platformMove != Vector3.zero)
            {
                _controller.Move(platformMove);
            }
        }
    }

    private void FindPlatform()
    {
        _platform = null;

        RaycastHit hit;
        if (movingPlatform.enabled && grounded && Physics.Raycast(transform.position, Vector3.down, out hit, movingPlatform.checkDistance))
        {
            _platform = hit.collider.transform;
            _platformGlobalPoint = transform.position;
            _platformLocalPoint = _platform.InverseTransformPoint(_platformGlobalPoint);
        }
    }
}
