/*
 * Console command that passes a user name and password to the login manager. Fewer than two
 * arguments throws; extras are ignored.
 */
using UnityEngine;
using ObmeLor.Common;
using System;

public class LogInUser : UnityCommand 
{
	public override string ExecuteMethod(string[] options)
	{
		if (options.Length < 2)
		{
            throw new IndexOutOfRangeException("LogInUser expected 2 arguments received " + options.Length);
		}

        string user = options[0];
        string pass = options[1];
		LoginManager.Login(user, pass);
		
		// Only the user name is echoed back.
		return "Logging in user: " + user;
	}
}
