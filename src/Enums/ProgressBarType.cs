/*
 * Three progress bar kinds: per-item patch, overall patch, and level loading.
 */
namespace Enums
{
    public enum ProgressBarType
    {
        PatchItem,
        PatchOverall,
        LoadingLevel
    }
}
