/*
 * Declares a callback that takes a PlayFabError and returns nothing.
 */
namespace PlayFab
{
    public delegate void ErrorCallback(PlayFabError error);
}
