/*
 * Abstract login and account contract. Results come back only through its four events: login
 * success or failure, and account creation success or failure. The string payloads are left to
 * each implementation.
 */
using System;
using UnityEngine;

public abstract class NetworkLogin
{
	public abstract event Action<string> UserLoginSucceeded;
	public abstract event Action<string> UserLoginFailed;
	public abstract event Action UserAccountCreationSucceeded;
	public abstract event Action<string> UserAccountCreationFailed;

	public abstract bool IsLoggedIn
	{
		get;
	}

	public abstract void CreateAccountSeamlessly();
	public abstract void LoginSeamlessly();
	public abstract void Login(string username, string password);
	public abstract void LoginWithEmail(string email, string password);
	public abstract void CreateAccount(string password, string email, string username = "");
}
