/*
 * A toggle button that opens and closes a set of animated sub-buttons. Their intros or outros
 * start one after another, _staggerAmount seconds apart. _isAnimating blocks further toggles until
 * the last animation should be done. Clicking any sub-button closes the set through
 * CloseSubButton.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CommunicatonButton : UIButton
{
    [SerializeField]
    private List<UIAnimatedButton> _subButtons;

    private bool _isOpen;
    private bool _isAnimating;

    [SerializeField]
    private float _staggerAmount = 0.1f;

    public List<UIAnimatedButton> SubButtons
    {
        get
        {
            return _subButtons;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // Sub-buttons start hidden at zero scale, and each one closes the whole set when clicked.
        foreach (var button in _subButtons)
        {
            button.transform.localScale = Vector3.zero;
            button.ClickedCallback = CloseSubButton;
        }

        ButtonClickedEvent += HandleButtonClicked;
    }

    private void HandleButtonClicked(UIButton button)
    {
        if (_isOpen)
        {
            if (!_isAnimating)
            {
                StartCoroutine(CloseButtons());
            }
        }
        else
        {
            if (!_isAnimating)
            {
                StartCoroutine(OpenButtons());
            }
        }
    }

    public void CloseSubButton()
    {
        if (_isOpen && !_isAnimating)
        {
            StartCoroutine(CloseButtons());
        }
    }

    private IEnumerator CloseButtons()
    {
        // _isOpen flips at the start, so the next click reverses the direction once the animation
        // lock clears.
        _isOpen = false;
        _isAnimating = true;

        var animationLength = 0f;
        foreach (var button in _subButtons)
        {
            animationLength = button.PlayOutro();
            yield return new WaitForSeconds(_staggerAmount);
        }

        // Waits the length returned by the last sub-button after its own stagger. The total is
        // count × stagger plus that length, e.g. 3 buttons, 0.1 s stagger and a 0.4 s clip give
        // 0.7 s.
        yield return new WaitForSeconds(animationLength);

        _isAnimating = false;
    }

    private IEnumerator OpenButtons()
    {
        _isOpen = true;
        _isAnimating = true;

        var animationLength = 0f;
        foreach (var button in _subButtons)
        {
            animationLength = button.PlayIntro();
            yield return new WaitForSeconds(_staggerAmount);
        }

        yield return new WaitForSeconds(animationLength);

        _isAnimating = false;
    }
}
