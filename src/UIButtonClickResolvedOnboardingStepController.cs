/*
 * Binds each serialized button to resolve onboarding to the step at the same index; buttons beyond
 * the shorter of the two arrays get no listener.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIButtonClickResolvedOnboardingStepController : UIOnboardingStepController
{
    [SerializeField]
    private int _numButtons;

    [SerializeField]
    protected Button[] _buttons;

    [SerializeField]
    protected Enums.OnboardingStep[] _onClickResolutionSteps;

    protected virtual void Awake()
    {
        for (int i = 0; i < _buttons.Length && i < _onClickResolutionSteps.Length; i++)
        {
            // Per-iteration copy so each lambda keeps its own index instead of the loop variable's
            // final value.
            int index = i;
            _buttons[i].onClick.AddListener(() => RaiseResolvedToStep(_onClickResolutionSteps[index]));
        }
    }
}
