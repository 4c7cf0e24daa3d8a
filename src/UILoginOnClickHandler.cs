/*
 * Base class for login buttons. The first click subscribes to login failure and calls the
 * subclass's Login. Later clicks do nothing until a reported failure unsubscribes, logs the error
 * and clears the flag, which allows another try.
 */
using UnityEngine;

public abstract class UILoginOnClickHandler : UIButtonOnClickHandler
{
    private bool _clicked; // Service throttler

    protected override void HandleOnClick()
    {
        if (!_clicked)
        {
            LoginManager.UserLoginFailed += HandleLoginFailed;

            // The failure subscription is added before Login so a failure reported during the call
            // is still caught.
            Login();
        }
        // Prevent double login
        _clicked = true;
    }

	protected abstract void Login();

	private void HandleLoginFailed(string error)
	{
        LoginManager.UserLoginFailed -= HandleLoginFailed;
        Debug.LogError("Facebook login failed with error " + error);
        _clicked = false;
    }

    void OnDestroy()
    {
        LoginManager.UserLoginFailed -= HandleLoginFailed;
    }
}
