/*
 * Login handler variant whose click calls LoginManager.LoginSeamlessly.
 */
using UnityEngine;

public class UIGuestLoginOnClickHandler : UILoginOnClickHandler
{
    protected override void Login()
    {
	    LoginManager.LoginSeamlessly();
    }
}
