/*
 * Console command that deletes every PlayerPrefs key, ignoring its arguments.
 */
using UnityEngine;

public class ClearPlayerPrefsConsoleCommand : UnityCommand 
{
	public override string ExecuteMethod(string[] options) 
	{
		PlayerPrefs.DeleteAll();
		return "PlayerPrefs deleted";
	}
}
