using System.Collections.Generic;

namespace ObmeLorEngine.Core.Console
{
    /// <summary>
    /// The debug console's command registry. Names are matched without regard to case, and a
    /// command registered under a name already taken replaces the earlier one (a scene that is
    /// loaded again registers its commands again).
    /// </summary>
    public class ConsoleManager
    {
        private static ConsoleManager _instance;

        private Dictionary<string, Command> _commands = new Dictionary<string, Command>();

        public static ConsoleManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ConsoleManager();
                }
                return _instance;
            }
        }

        public void RegisterCommand(Command command)
        {
            _commands[command.Name.ToLower()] = command;
        }

        /// <summary>
        /// Runs the named command and returns what it returns, or an error line when no command has
        /// that name.
        /// </summary>
        public string ExecuteCommand(string name, string[] args)
        {
            Command command;
            if (!_commands.TryGetValue(name.ToLower(), out command))
            {
                return UnknownCommand(name);
            }
            return command.ExecuteCommand(args);
        }

        /// <summary>
        /// The help line of the named command, or an error line when no command has that name.
        /// </summary>
        public string GetCommandInfo(string name)
        {
            Command command;
            if (!_commands.TryGetValue(name.ToLower(), out command))
            {
                return UnknownCommand(name);
            }
            return command.Info;
        }

        private static string UnknownCommand(string name)
        {
            return "ERROR: Unknown command '" + name + "'";
        }
    }
}
