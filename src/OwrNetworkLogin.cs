/*
 * Adds Facebook login and account creation to the login contract.
 */
using UnityEngine;

public abstract class OwrNetworkLogin : NetworkLogin
{
	public abstract void LoginWithFacebook();
	public abstract void CreateFacebookAccount(string facebookId);
}
