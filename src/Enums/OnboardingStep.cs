namespace Enums
{
    /// <summary>
    /// Used in onboarding <see cref="OnboardingMenu"/> to decipher which popup to display
    /// </summary>
    public enum OnboardingStep
    {
        /// <summary>
        /// Onboarding popups, roughly in the order they are shown.
        /// </summary>
        ChooseNewOrExistingUser,
        LoginExistingUser, 
        LoginEmail,
        ChooseNewUserAccountType,
        ConfirmGuestAccount,
        CreateEmailAccount,
        ChooseUsername,
        ChooseProfileIcon,
        LetsGo,
        Tutorial,
        PullInformationFromServer
    }
}
