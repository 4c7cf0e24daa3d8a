using ObmeLorEngine.Core.Console;
using UnityEngine;

/// <summary>
/// Handles processing and describing a command for the console.
/// </summary>
public abstract class UnityCommand : MonoBehaviour
{
    [SerializeField]
    private string _name;
    [SerializeField]
    private string _info;

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    /// <value>The name.</value>
    public string Name
    {
        get { return _name; }
        set { _name = value; }
    }

    /// <summary>
    /// Gets or sets the info.
    /// </summary>
    /// <value>The info.</value>
    public string Info 
    {
        get { return _info; }
        set { _info = value; }
    }

    /// <summary>
    /// Executes method to be defined by implementing class.
    /// </summary>
    /// <returns>The method.</returns>
    /// <param name="options">Options.</param>
    public abstract string ExecuteMethod(string[] options);

    /// <summary>
    /// Gives the user information around bad usage of options
    /// </summary>
    /// <returns>The length error.</returns>
    /// <param name="options">Options.</param>
    /// <param name="expectedNumber">Expected number.</param>
    protected string OptionsLengthError(string[] options, int expectedNumber)
    {
        // Shared message for wrong option counts, e.g. expected 1, received 3.
        return "ERROR: Expected " + expectedNumber + " options, but received " + options.Length;
    }
}
