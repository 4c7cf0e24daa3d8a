/*
 * Passes axis and button queries by input name straight to Unity's Input class and returns its
 * results unchanged.
 */
using UnityEngine;

public static class OuyaInputManager
{
    public static float GetAxis(string inputName)
    {
        return Input.GetAxis(inputName);
    }

    public static bool GetButton(string inputName)
    {
        return Input.GetButton(inputName);
    }

    /// <summary>
    /// Unity reports true only on the frame the button goes down; GetButtonUp does the same for
    /// release.
    /// </summary>
    public static bool GetButtonDown(string inputName)
    {
        return Input.GetButtonDown(inputName);
    }

    public static bool GetButtonUp(string inputName)
    {
        return Input.GetButtonUp(inputName);
    }
}
