/*
 * Login handler variant whose click starts a Facebook login through LoginManager.
 */
using UnityEngine;

public class UIFacebookLoginOnClickHandler : UILoginOnClickHandler
{
    protected override void Login()
    {
        LoginManager.LoginWithFacebook();
    }
}
