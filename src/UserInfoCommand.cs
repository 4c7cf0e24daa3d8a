/*
 * Console command that reports the current user's id, gamer tag, catalog and device serial on
 * separate lines, or a message when no user is set.
 */
using UnityEngine;

public class UserInfoCommand : UnityCommand
{
	public override string ExecuteMethod(string[] options)
	{
		if(UserManager.CurrentUser != null)
		{
			return "UserId: " + UserManager.CurrentUser.UserId + "\n" + "GamerTag: " + UserManager.CurrentUser.GamerTag + "\n" + "Catalog: " + UserManager.CurrentUser.Catalog + "\n" + "DeviceSerial: " + UserManager.CurrentUser.DeviceSerial;
		}
		
		return "user is null.";
	}
}
