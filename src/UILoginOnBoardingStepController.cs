/*
 * Onboarding step that keeps the base button wiring and, on any LoginManager login success,
 * resolves to the step chosen in the inspector; OnDestroy removes the subscription.
 */
using UnityEngine;

public class UILoginOnBoardingStepController : UIButtonClickResolvedOnboardingStepController
{
    [SerializeField]
    private Enums.OnboardingStep _resolveToThisAfterLogin;

    protected override void Awake()
    {
        base.Awake();

        LoginManager.UserLoginSucceeded += ProceedToNextStep;
    }

    private void ProceedToNextStep(string notUsed)
    {
        RaiseResolvedToStep(_resolveToThisAfterLogin);
    }

    private void OnDestroy()
    {
        LoginManager.UserLoginSucceeded -= ProceedToNextStep;
    }
}
