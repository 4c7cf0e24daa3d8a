using UnityEngine;

#if UNITY_EDITOR || DEBUG
/// <summary>
/// Loads the level argument prodvided
/// usage load <level>
/// </summary>
public class LoadLevel : UnityCommand
{
	/// <summary>
	/// Executes the function for the command with the provided arguments.
	/// </summary>
	/// <returns>The method.</returns>
	/// <param name="options">Options.</param>
	public override string ExecuteMethod(string[] options)
	{
		if(options.Length > 0)
		{
			Application.LoadLevel(options[0]);

			return "Loaded level: " + options[0];
		}
		else
		{
			return "No level name given, type info " + this.Name.ToString() + " for usage instructions";
		}
	}
}
#endif // #if UNITY_EDITOR || DEBUG
