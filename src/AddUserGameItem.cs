using System;
using UnityEngine;
using ObmeLor.Common;

public class AddUserGameItem : UnityCommand
{
	/// <summary>
	/// Adds the user game item debug command.
	/// 
	/// This expects that you provide the GameItem Label, and then a variable # of GameItemAttribute arguments
	/// for the new GameItem
	/// </summary>
	/// <param name="options">Options.</param>
	public override string ExecuteMethod(string[] options)
	{
		if(options.Length > 0)
		{
			// Any label returns this message; with no arguments the command throws instead of
			// returning text.
			return "Can't run outside debug";
		}else{
			throw new IndexOutOfRangeException("Expected at least one argument (GameItem Label)");
		}
	}
}
