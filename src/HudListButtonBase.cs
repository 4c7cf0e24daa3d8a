/*
 * Base for HUD buttons that own a list of sub-buttons built from a prefab. Initialize stores the
 * touch input and calls the subclass's CreateSubButtonList. That method uses CreateSubButton to
 * instantiate, parent, label and register each sub-button with the touch input. IconNames,
 * SubButtonDisplayText and ButtonActions are read by the same index, so each needs an entry for
 * every sub-button.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class HudListButtonBase : UIButton
{
    public List<string> IconNames { get; set; }
    public List<string> SubButtonDisplayText { get; set; }
    public List<Enums.HudButtonAction> ButtonActions { get; set; }
    public bool IsOpen
    {
        get
        {
            return _isOpen;
        }
    }
    protected InputStrategyTouchScreen _touchInput;
    protected List<UIButton> _subButtons;
    protected bool _isOpen;

    [SerializeField]
    protected GameObject _subButtonPrefab;

    protected override void Awake()
    {
        base.Awake();
        _subButtons = new List<UIButton>();
    }

    public virtual void Initialize(InputStrategyTouchScreen touchInput)
    {
        _touchInput = touchInput;
        CreateSubButtonList();
    }

    /// <summary>
    /// Press and release only invoke the _buttonPressed and _buttonReleased delegates and do not
    /// call the UIButton implementation.
    /// </summary>
    public override void RaiseButtonPressed()
    {
        if (_buttonPressed != null)
        {
            _buttonPressed(this);
        }
    }
    public override void RaiseButtonReleased(Vector2 position)
    {
        if (_buttonReleased != null)
        {
            _buttonReleased(this);
        }
    }

    protected abstract void CreateSubButtonList();

    protected UIButton CreateSubButton(int index)
    {
        if (_subButtonPrefab != null)
        {
            UIButton button = Instantiate(_subButtonPrefab).GetComponent<UIButton>();

            if (button != null)
            {
                // The new button is parented under this element so it moves with it.
                button.ElementTransform.parent = ElementTransform;

                if (button.ButtonIcon != null)
                {
                    button.ButtonIcon.CreateIcon(IconNames[index], 1f);
                }

                if (button.ButtonText != null)
                {
                    button.ButtonText.text = SubButtonDisplayText[index];
                }

                button.Action = (int)ButtonActions[index];

                // The Contains check keeps a button from being registered twice with the touch
                // input.
                if (!_touchInput.Buttons.Contains(button))
                {
                    _touchInput.Buttons.Add(button);
                }
            }

            // Returns null when the prefab has no UIButton component, and further down when no
            // prefab is set, so callers must filter out nulls.
            return button;
        }

        return null;
    }
}
