/*
 * Seven patching states, from Start at zero through Sleep at six.
 */
namespace Enums
{
    public enum PatchingState
    {
        Start,
        Syncing,
        Check,
        Downloading,
        Loading,
        Idle,
        Sleep
    }
}
