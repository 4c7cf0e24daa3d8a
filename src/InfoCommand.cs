/*
 * Console command that returns the console manager's stored info for exactly one command name. Any
 * other argument count is reported instead.
 */
using ObmeLorEngine.Core.Console;

public class InfoCommand : UnityCommand
{
    /// <summary>
    /// info <command>
    /// </summary>
    public override string ExecuteMethod(string[] options)
    {
        if(options.Length != 1)
        {
            return "Options out of range, expected 1 element was given: " + options.Length;
        }

        return ConsoleManager.Instance.GetCommandInfo(options[0]);
    }
}
