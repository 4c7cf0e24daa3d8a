using Enums;
using System;
using UnityEngine;

/// <summary>
/// Holds one strategy for the local player. Each CreateStrategy call replaces it.
/// </summary>
public class InputStrategyManager
{
    private static InputStrategyManager _instance;

    private InputStrategyBase _inputStrategy;

    private Action<InputStrategyType> _changedInputStrategy;

    private bool _editInterfaceModeOn = true;

    private InputStrategyManager()
    {
    }

    public static InputStrategyManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new InputStrategyManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Explicit accessors over a private delegate, so only this class can raise the event.
    /// </summary>
    public event Action<InputStrategyType> OnChangedInputStrategy
    {
        add { _changedInputStrategy += value; }
        remove { _changedInputStrategy -= value; }
    }

    /// <summary>
    /// Gets the input strategy for the current platform.
    /// </summary>
    /// <returns>The platform's input strategy.</returns>
    public static InputStrategyType GetPlatformInputStrategy()
    {
        InputStrategyType input = InputStrategyType.WASD;

        // The Moga scheme is chosen only for a Bluetooth connection. Every other case gets
        // touchscreen.
        if (MogaControllerManager.Instance.Connection == MogaController.ControllerConnection.Bluetooth)
        {
            input = InputStrategyType.Moga;
        }
        else
        {
            input = InputStrategyType.Touchscreen;
        }

        return input;
    }

    public bool EditInterfaceModeOn
    {
        get
        {
            return _editInterfaceModeOn;
        }

        set
        {
            _editInterfaceModeOn = value;
        }
    }

    /// <summary>
    /// Gets the input strategy for the local player
    /// </summary>
    /// <value>The input strategy for the local player</value>
    public InputStrategyBase Strategy
    {
        get
        {
            return _inputStrategy;
        }

        set
        {
            _inputStrategy = value;
        }
    }

    /// <summary>
    /// Adds the input strategy component of the given type to a player
    /// </summary>
    /// <param name="player"> The game object to add the input strategy to</param>
    /// <param name="strategy">The type of input strategy to add</param>
    public void CreateStrategy(GameObject player, InputStrategyType strategy)
    {
        // The component is added to the given player, and Strategy now refers to that newest
        // component.
        switch (strategy)
        {
            case InputStrategyType.AIPlayer:
                _inputStrategy = player.AddComponent<InputStrategyAIPlayer>();
                break;
            case InputStrategyType.WASD:
                _inputStrategy = player.AddComponent<InputStrategyWASD>();
                break;
            case InputStrategyType.Ouya:
                _inputStrategy = player.AddComponent<InputStrategyOUYA>();
                break;
            case InputStrategyType.Touchscreen:
                _inputStrategy = player.AddComponent<InputStrategyTouchScreen>();
                break;
            case InputStrategyType.Moga:
                _inputStrategy = player.AddComponent<InputStrategyMoga>();
                break;
            case InputStrategyType.RemotePlayer:
                _inputStrategy = player.AddComponent<InputStrategyRemotePlayer>();
                break;
            default:
                // An unknown type adds nothing and keeps the previous Strategy, but listeners are
                // still notified below.
                Logger.Debug("InputManager.cs: Unidentified InputStrategy");
                break;
        }

        // Listeners run after the component has been added.
        if (_changedInputStrategy != null)
        {
            _changedInputStrategy(strategy);
        }
    }
}
