using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Manages the virtual joystick
/// </summary>
public class JoyStick : UIElement
{
    [SerializeField] private UIElement _nub;                    // Nub manipulated by the user
    [SerializeField] private UIElement _dimmer;                 // Rect that is used to Inicate that joystick is only sticky

    private Vector2 _centerNubPosition;                         // Center of the joystick
    private bool _wasNubMoved;                                  // Flag to indicate that the nub has been moved in a previous frame
    private bool _isShown;

    public bool IsShown {
        get { return _isShown; }
        set { _isShown = value; }
    }
    public bool Detachable {
        get;
        set;
    }

    /// <summary>
    /// Unity's Awake
    /// </summary>
    protected override void Awake() {
        base.Awake();
        // Shown by default. PlaceJoystick may hide the nub, and DelayedInitialize applies whatever
        // IsShown holds one frame after Start.
        IsShown = true;
    }

    /// <summary>
    /// Unity start
    /// </summary>
    protected override void Start() {
        base.Start();
        StartCoroutine(DelayedInitialize());
    }

    /// <summary>
    /// Waits until next frame to cache the joystick's initial screen position; for some reason canvas scaling
    /// wont update right away after the virtual controller is instantiated, so this method catches it after
    /// scaling is allieviated
    /// </summary>
    /// <returns>The initialize.</returns>
    IEnumerator DelayedInitialize() {
        yield return null;
        _centerNubPosition = _nub.AnchoredPosition;
        _nub.gameObject.SetActive(IsShown);
    }

    /// <summary>
    /// Moves the nub towards the given position
    /// </summary>
    /// <param name="screenPosition">Screen position.</param>
    public void UpdateNub(Vector2 screenPosition) {
        if(_nub != null) {
            // Call this every frame the touch is held; LateUpdate snaps the nub back to center on
            // any frame without it.
            _wasNubMoved = true;
            _nub.ScreenPosition = screenPosition;
            CheckBoundsCircle();
        }
    }
    
    /// <summary>
    /// Places the joystick at the final position of detachable joystick
    /// </summary>
    /// <param name="screenPosition">Screen position.</param>
    public void PlaceJoystick(Vector2 screenPosition, bool isShown) {
        // Ignored unless Detachable is set, so a fixed joystick never moves.
        if (Detachable) {
            IsShown = isShown;
            _nub.gameObject.SetActive(isShown);
            ScreenPosition = screenPosition;
            _dimmer.ScreenPosition = screenPosition;
            _nub.ScreenPosition = screenPosition;
            _centerNubPosition = _nub.AnchoredPosition;
        }
    }

    /// <summary>
    /// Checks that the Nub's current position is within the bounds of the circle that the nub can move, if not, 
    /// clamps it to that position
    /// </summary>
    private void CheckBoundsCircle()
    {
        // The nub may travel half the joystick's width, e.g. 100 units on a 200-wide rect.
        float radius = (ElementTransform.rect.width * 0.5f);

        if (Vector2.Distance(_centerNubPosition, _nub.AnchoredPosition) > radius)
        {
            // Pulling the nub back by the overshoot puts it exactly on the rim: with center (0,0)
            // and radius 100, a nub at (150,0) moves to (100,0).
            float distanceFromCenter = Vector2.Distance(_centerNubPosition, _nub.AnchoredPosition) - radius;
            Vector2 direction = _nub.AnchoredPosition - _centerNubPosition;
            direction.Normalize();
            _nub.AnchoredPosition -= direction * distanceFromCenter;
        }
    }

    /// <summary>
    /// End of the frame
    /// </summary>
    public void LateUpdate()
    {
        // If the nub was not moved
        if (!_wasNubMoved)
        {
            // Move the back to it's center position
            _nub.AnchoredPosition = _centerNubPosition;
        }

        // Set the flag
        _wasNubMoved = false;
    }

    /// <summary>
    /// Called when the joystick is destroyed
    /// </summary>
    private void OnDestroy() {
        if(_nub != null) {
            // Destroying the nub's object here ties its lifetime to the joystick's.
            Destroy(_nub.gameObject);
        }
    }

}
