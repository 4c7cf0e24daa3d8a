/*
 * On Awake, wraps every UnityCommand component on this GameObject in a console Command and
 * registers it with the console manager.
 */
using System;
using UnityEngine;
using ObmeLorEngine.Core;
using ObmeLorEngine.Core.Console;

public class CommandInitializer : MonoBehaviour 
{
    void Awake()
    {
        UnityCommand[] commands = gameObject.GetComponents<UnityCommand>();

        foreach(UnityCommand command in commands)
        {
            // The name is lowercased because ConsoleGui lowercases the typed command word before
            // executing it.
            Command newCommand = new Command()
            {
                Name = command.Name.ToLower(),
                Info = command.Info,
                ExecuteCommand = new Command.Execute(command.ExecuteMethod)
            };

            ConsoleManager.Instance.RegisterCommand(newCommand);
        }
    }
}
