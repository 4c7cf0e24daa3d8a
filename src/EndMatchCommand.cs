using System;
using UnityEngine;

#if UNITY_EDITOR || DEBUG
/// <summary>
/// I DON'T WANNA PLAY ANYMORE MATCH! STAHP THE GAME!
/// </summary>
public class EndMatchCommand : UnityCommand
{
	/// <summary>
	/// Executes sending EndMatch to the GameMode Component Object.
	/// </summary>
	/// <param name="options">Options.</param>
	public override string ExecuteMethod(string[] options)
	{
		GameMode gameMode = GameObject.FindObjectOfType<GameMode>();
		if(gameMode != null)
		{
			//Pass 0 as the argument because we won't have a player object.
			gameMode.SendMessage("EndMatch", 0, SendMessageOptions.DontRequireReceiver);
		}
		
		return "ending match";
	}
}
#endif //#if UNITY_EDITOR || DEBUG
