namespace ObmeLorEngine.Core.Console
{
    /// <summary>
    /// A debug console command: its name, a line of help, and the method that runs it.
    /// </summary>
    public class Command
    {
        /// <summary>
        /// Runs a command with the words typed after its name and returns the text to show.
        /// </summary>
        public delegate string Execute(string[] options);

        public string Name { get; set; }

        public string Info { get; set; }

        public Execute ExecuteCommand { get; set; }
    }
}
