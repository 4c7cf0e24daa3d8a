/*
 * Creates an email account. On a next click, each email entry must match the regex and equal the
 * first entry, and each password entry must be 6 to 20 characters and equal the first entry. Only
 * then is LoginManager.CreateAccount called. Validation stops at the first failing check and puts
 * its message in the error text. When LoginManager reports login success, the first email and
 * password entries are stored under the "Email" and "PW" keys also used by the email login step,
 * and onboarding moves to ChooseUsername. A creation or login failure shows an error popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;


public class UIEmailAccountCreationOnboardingStep : UIButtonClickResolvedOnboardingStepController
{
	private const int MIN_PASSWORD_CHARS = 6;
    private const int MAX_PASSWORD_CHARS = 20;
    private const string VALID_EMAIL_REGEX = @"^[A-Z0-9._%+-]+@[A-Z0-9.-]+\.[A-Z]{2,}$";

    [SerializeField]
    private Button _nextButton;

    [SerializeField]
    private InputField[] _emailEntries;

    [SerializeField]
    private InputField[] _passwordEntries;

    [SerializeField]
    private Text _error;

    private PersistentString _email;
    private PersistentString _password;

	protected override void Awake()
    {
        // Keeps the base class's index-to-step button wiring alongside the next button.
        base.Awake();

		_email = new PersistentString("Email", string.Empty);
		_password = new PersistentString("PW", string.Empty);

        _nextButton.onClick.AddListener(TryCreateEmailAccount);

        LoginManager.UserLoginSucceeded += HandleUserAccountCreationSucceeded;
        LoginManager.UserAccountCreationFailed += HandleUserAccountCreationFailed;
        // Login failure uses the same handler as creation failure, so both show up as an error
        // popup.
        LoginManager.UserLoginFailed += HandleUserAccountCreationFailed;
    }

	private void OnDestroy()
	{
		LoginManager.UserLoginSucceeded -= HandleUserAccountCreationSucceeded;
		LoginManager.UserAccountCreationFailed -= HandleUserAccountCreationFailed;
		LoginManager.UserLoginFailed -= HandleUserAccountCreationFailed;
	}

    private void HandleUserAccountCreationSucceeded(string notUsed)
    {
        _email.Value = _emailEntries[0].text;
        _password.Value = _passwordEntries[0].text;

        RaiseResolvedToStep(Enums.OnboardingStep.ChooseUsername);
    }

    private void HandleUserAccountCreationFailed(string error)
    {
		UIConfirmMenu.CreateErrorPopup(error);
	}

    private void TryCreateEmailAccount()
    {
        // && short-circuits, so the password checks run, and can overwrite the error text, only
        // after the emails pass.
        if (EmailsAreValid() && PasswordsAreValid())
        {
	        LoginManager.CreateAccount(_passwordEntries[0].text, _emailEntries[0].text);
        }
    }

    private bool EmailsAreValid()
    {
        return EmailsPassRegexTest() && AllStringsInArrayMatch(_emailEntries);
    }

    private bool EmailsPassRegexTest()
    {
        for (int i = 0; i < _emailEntries.Length; i++)
        {
            bool conditionMet = Regex.IsMatch(_emailEntries[i].text, VALID_EMAIL_REGEX, RegexOptions.IgnoreCase);

            if (!conditionMet)
            {
                _error.text = "Invalid Email";
                return false;
            }
        }

        return true;
    }

    private bool AllStringsInArrayMatch(InputField[] inputFields)
    {
        // Every entry is compared against entry 0, so the loop's first pass always matches; an
        // empty array throws on this index.
        string first = inputFields[0].text;
        for (int i = 0; i < inputFields.Length; i++)
        {
            if (inputFields[i].text != first)
            {
                // The message is chosen by array reference, so any array other than _emailEntries
                // is reported as passwords.
                _error.text = inputFields == _emailEntries ? "Emails do not match" : "Passwords do not match";
                return false;
            }
        }

        return true;
    }

    private bool PasswordsAreValid()
    {
        return PasswordsContainCorrectNumberOfCharacters() && AllStringsInArrayMatch(_passwordEntries);
    }

    private bool PasswordsContainCorrectNumberOfCharacters()
    {
        for (int i = 0; i < _passwordEntries.Length; i++)
        {
            // Lengths 6 through 20 pass; for example 5 characters gets the minimum message and 21
            // gets the maximum one.
            if (_passwordEntries[i].text.Length < MIN_PASSWORD_CHARS)
            {
                _error.text = "Password must be at least " + MIN_PASSWORD_CHARS + " characters long.";
                return false;
            }

            if (_passwordEntries[i].text.Length > MAX_PASSWORD_CHARS)
            {
                _error.text = "Password can't be more than " + MAX_PASSWORD_CHARS + " characters long.";
                return false;
            }
        }

        return true;
    }
}
