using System.Collections.Generic;
using ObmeLor.Common;
using PlayFab;

/// <summary>
/// Writes a failed PlayFab call's error to the game log.
/// </summary>
public static class PlayFabLogger
{
    /// <summary>
    /// One error line: the HTTP code and status, the PlayFab error code and message, then any
    /// details, e.g. "PlayFab error 400 BadRequest InvalidParams: Invalid input parameters | Email:
    /// Email address is not valid.".
    /// </summary>
    public static void LogPlayFabError(PlayFabError error)
    {
        string message = "PlayFab error " + error.HttpCode + " " + error.HttpStatus + " " + error.Error + ": " + error.ErrorMessage;
        if (error.ErrorDetails != null)
        {
            foreach (KeyValuePair<string, List<string>> detail in error.ErrorDetails)
            {
                message += " | " + detail.Key + ": " + string.Join(" ", detail.Value);
            }
        }
        Logger.Error(message);
    }
}
