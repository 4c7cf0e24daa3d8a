using System.Text;
using System.Collections.Generic;
using ObmeLorEngine.Core.Console;
using UnityEngine;
using UnityEngine.UI;

public class ConsoleGui : MonoBehaviour
{
    private bool _isOpen = false;
    private List<string> _history;
    private List<string> _commandHistory;
    private int _index = 0;
    private int _lines = 0;

    [SerializeField]
    private CanvasGroup _displayChildren;

    /// <summary>
    /// The text field.
    /// </summary>
    [SerializeField]
    private InputField _inputTextField;

    /// <summary>
    /// The history text.
    /// </summary>
    [SerializeField]
    private Text _historyText;

    /// <summary>
    /// The button to open the console.
    /// </summary>
    [SerializeField]
    private Button _consoleToggleButton;

    private const string CONSOLE_BUTTON_NAME = "open console";
    private const float CONSOLE_BUTTON_HEIGHT_PERCENT = 0.1f;

    #region Public Functions
    #pragma warning disable 0067
    /// <summary>
    /// Creates the console if we are in debug.
    /// 
    /// this stub exists here to be the only callable function outside of this class
    /// </summary>
    public static void CreateConsole()
    {
        Debug.LogWarning("Trying to create console when not in DEBUG");
    }
    #pragma warning restore 0067

    #endregion

    #region Protected Functions
    /// <summary>
    /// Run out initial setup here.
    /// </summary>
    protected virtual void Start() 
    {
        _inputTextField.onEndEdit.AddListener(this.TryProcessCommand);
        _consoleToggleButton.onClick.AddListener(this.ToggleConsole);
        _history = new List<string>();
        _commandHistory = new List<string>();
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    void Update()
    {
        if(Input.GetKeyUp(KeyCode.BackQuote))
        {
            ToggleConsole();
        }

        if(_isOpen)
        {
            DisplayHistory();
        }
    }

    #endregion

    #region Private functions

    /// <summary>
    /// Toggles the console on and off, system will start out off.
    /// </summary>
    private void ToggleConsole()
    {
        _isOpen = !_isOpen;

        _displayChildren.interactable = _isOpen;
        _displayChildren.alpha = _isOpen ? 1 : 0;
        _displayChildren.blocksRaycasts = _isOpen;
    }

    /// <summary>
    /// Draw the historical portions of the console
    /// </summary>
    private void DisplayHistory()
    {
        StringBuilder sb = new StringBuilder();

        for(int i = 0; i < _history.Count; ++i)
        {
            sb.Append(_history[i] + "\n");
        }

        _historyText.text = sb.ToString();
    }

    /// <summary>
    /// Try to process the users input as a command
    /// </summary>
    /// <param name="input">Input.</param>
    private void TryProcessCommand(string input)
    {
        string[] values = input.Split(' ');

        if(values.Length > 0)
        {
            _history.Add("> " + input);
            _lines++;

            _commandHistory.Add(input);
            _index = _commandHistory.Count;

            string[] commandArgs = new string[values.Length-1];
            for(int i = 0; i < commandArgs.Length; ++i)
            {
                commandArgs[i] = values[i+1];
            }

            string command = values[0].ToLower();

            string result = ConsoleManager.Instance.ExecuteCommand(command, commandArgs);
            _lines += result.Split('\n').Length;

            _history.Add(result);
        }

        _inputTextField.text = string.Empty;
    }
    #endregion
}
