/*
 * Base for onboarding step controllers. RaiseResolvedToStep tells ResolvedToStep subscribers, if
 * there are any, the next step, then sends an "Onboarding" design tracking event with the step
 * name.
 */
using System;

public abstract class UIOnboardingStepController : UIBaseComponentController
{
    public event Action<Enums.OnboardingStep> ResolvedToStep;

    protected void RaiseResolvedToStep(Enums.OnboardingStep nextStep)
    {
        if (ResolvedToStep != null)
        {
            ResolvedToStep(nextStep);
        }

		// Sent whether or not anyone is subscribed.
		EventTrackingManager.SendDesignEvent("Onboarding", nextStep.ToString());
	}
}
