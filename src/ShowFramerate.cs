using UnityEngine;

#if UNITY_EDITOR || DEBUG
/// <summary>
/// Shows the framerate.
/// </summary>
public class ShowFramerate : UnityCommand
{
	private bool _showingFramerate;

	/// <summary>
	/// Executes toggling whether we will display framerate on screen.
	/// </summary>
	public override string ExecuteMethod(string[] options)
	{
		_showingFramerate = !_showingFramerate;

		return "Showing frames per second: " + _showingFramerate;
	}

	void OnGUI()
	{
		if(_showingFramerate)
		{
			GUI.Box (new Rect (10.0f,100.0f,100.0f,50.0f), "FPS: " + (1.0f / Time.deltaTime));
		}
	}
}
#endif // #if UNITY_EDITOR || DEBUG
