/*
 * Turns press and release calls into a scale animation, forwarded pointer events on an optional
 * Unity Button, and pressed, released and clicked events. A click is raised on release only when
 * the release point lies inside the element's rectangle and the button isn't dimmed. Start records
 * the first-seen colors of the images listed for dimming. SetDimmerActive fades every recorded
 * image from that color toward a scaled copy of it. The current icon image joins the table when
 * the icon changes or the dimmer is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using UnityEngine;


using System;

public class UIButton : UIElement
{
    /// <summary>
    /// Shared by all buttons, so each Awake hands out the next id; when the counter reaches
    /// int.MaxValue it restarts at 0.
    /// </summary>
    private static int _buttonIdIndex = 0;

    private const float PRESSED_PERCENT = 0.75f;
    private const float ANIMATION_DURATION = 0.1f;

    [SerializeField]
    private UIIcon _buttonIcon;
	public UIIcon ButtonIcon 		{ get { return _buttonIcon; } }

    [SerializeField]
    private Text _buttonText;
	public Text ButtonText 			{ get { return _buttonText; } }

    [SerializeField]
    private bool _animate;

    [SerializeField]
    private Button _button;

    protected Vector3 _originalLocalScale;

    public int ButtonId { get; set; }
    public int Action { get; set; }

    #region Events

    protected Action<UIButton> _buttonPressed;
    public event Action<UIButton> ButtonPressedEvent
    {
        add { _buttonPressed  += value; }
        remove { _buttonPressed -= value; }
    }

    protected Action<UIButton> _buttonReleased;
    public event Action<UIButton> ButtonReleasedEvent
    {
        add { _buttonReleased  += value; }
        remove { _buttonReleased -= value; }
    }

    protected Action<UIButton> _buttonClicked;
    public event Action<UIButton> ButtonClickedEvent
    {
        add { _buttonClicked  += value; }
        remove { _buttonClicked -= value; }
    }
    #endregion

	#region Dimmable things
	[SerializeField]
	private List<Image> _dimmableImages = new List<Image>();
	[SerializeField]
	private float _dimDuration = 0.5f;
	[SerializeField]
	private float _dimAmount = 0.75f;
	private bool _isDimmed;

	private Dictionary<Image, Color> _imageOriginalColorPair = new Dictionary<Image, Color>();
	#endregion

    protected override void Awake()
    {
        base.Awake();

        ButtonId = _buttonIdIndex;
        _buttonIdIndex++;
        if (_buttonIdIndex >= int.MaxValue)
            _buttonIdIndex = 0;

        // Recorded in Awake, so Scale targets are fractions of this starting size rather than of a
        // half-finished animation.
        _originalLocalScale = transform.localScale;
    }

	protected override void Start()
	{
		foreach (var image in _dimmableImages)
		{
			// Only the first color seen for an image is kept, so duplicates in the list and later
			// calls never overwrite the undimmed color.
			if (!_imageOriginalColorPair.ContainsKey(image))
				_imageOriginalColorPair.Add(image, image.color);
		}
	}

    public virtual void RaiseButtonPressed()
    {
        // Eat events if the button is not active
        if(!gameObject.activeInHierarchy) return;

        if (_animate)
        {
            // Started by name so the string overload of StopCoroutine can cancel an unfinished
            // scale first; the new one lerps from whatever scale is current, e.g. original (1,1,1)
            // toward (0.75,0.75,0.75).
            StopCoroutine("Scale");
            StartCoroutine("Scale", PRESSED_PERCENT);
        }

        if (_button != null)
        {
            ExecuteEvents.pointerDownHandler(_button, new PointerEventData(EventSystem.current));
        }

        if (_buttonPressed != null)
        {
            _buttonPressed(this);
        }
    }

    public virtual void RaiseButtonReleased(Vector2 position)
    {
        // Eat events if the button is not active
        if(!gameObject.activeInHierarchy) return;

        if (_animate)
        {
            StopCoroutine("Scale");
            StartCoroutine("Scale", 1);
        }

        if (_button != null)
        {
            ExecuteEvents.pointerUpHandler(_button, new PointerEventData(EventSystem.current));
        }

        if (_buttonReleased != null)
        {
            _buttonReleased(this);
        }

        // Pressed and released events still fire while dimmed; only the click is held back, and it
        // also needs the release point inside the element's screen rectangle.
        if (DidHitButton(position) && !_isDimmed && _buttonClicked != null)
        {
            _buttonClicked(this);
        }
    }

    IEnumerator Scale(float amount)
    {
        Vector3 endScale = _originalLocalScale * amount;

        Vector3 startScale = transform.localScale;

        float duration = 0.0f;

        while (ANIMATION_DURATION - duration > 0)
        {
            transform.localScale = Vector3.Lerp(startScale, endScale, duration / ANIMATION_DURATION);

            yield return null;

			duration += Time.deltaTime;
        }

        // The loop stops on elapsed time, so the last lerp step may fall short of 1; this
        // assignment lands exactly on the target.
        transform.localScale = endScale;
    }

	private void AddCurrentIconToWidgetColorPair()
	{
		if (ButtonIcon != null && ButtonIcon.CurrentIconImage != null)
		{
			var image = ButtonIcon.CurrentIconImage;
            if (image != null && !_imageOriginalColorPair.ContainsKey(image))
            {
                _imageOriginalColorPair.Add(image, image.color);
            }
		}
	}

    public bool DidHitButton(Vector2 screenPoint)
    {
        if (RectTransformUtility.RectangleContainsScreenPoint(ElementTransform, screenPoint))
        {
            return true;
        }

        return false;
    }

    public void ChangeIcon(string icon)
    {
        if (ButtonIcon != null)
        {
                ButtonIcon.RemoveIcon();
                ButtonIcon.CreateIcon(icon);
            // Pointer events forwarded on press and release now go to the Button found under the
            // new icon.
            _button = ButtonIcon.GetComponentInChildren<Button>();
        }

		AddCurrentIconToWidgetColorPair();
    }

 	/// <summary>
	/// Sets the dimmer active for the button. If dim is true, the widget and icon will be slightly dimmed.
	/// </summary>
	/// <param name="active">If set to <c>true</c> the button will be dimmed.</param>
	public void SetDimmerActive(bool active)
	{
		if (gameObject != null && gameObject.activeInHierarchy)
		{
			_isDimmed = active;

			// With _dimAmount 0.75, an original color (0.8, 0.6, 0.4, 1) fades toward (0.6, 0.45,
			// 0.3, 1); undimming uses 1 and fades back to the original, and alpha is never scaled.
			float colorSourceMultiplier = _dimAmount;
			if (!_isDimmed)
				colorSourceMultiplier = 1f;

            AddCurrentIconToWidgetColorPair();

			// Lerp to dim or lighter color
            foreach (var imageColorPair in _imageOriginalColorPair)
            {
                var lerpToColor = new Color(imageColorPair.Value.r * colorSourceMultiplier,
                                            imageColorPair.Value.g * colorSourceMultiplier,
                                            imageColorPair.Value.b * colorSourceMultiplier,
                                            imageColorPair.Value.a);
                // Each fade starts from the recorded original, not the image's current color.
                StartCoroutine(imageColorPair.Key.LerpToColorFromColor(imageColorPair.Value, lerpToColor, _dimDuration));
            }
		}
	}

}
