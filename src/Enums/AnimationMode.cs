using UnityEngine;

namespace Enums
{
    /// <summary>
    /// Used to describe which animations should be played with a <see cref="PlayerAnimation"/>
    /// </summary>
    public enum AnimationMode
    {
        /// <summary>
        /// The Weight and FadeLength variants name the extra argument that mode takes beyond the
        /// clip.
        /// </summary>
        Play,
        Blend,
        BlendWeight,
        BlendWeightFadeLength,
        Crossfade,
        CrossfadeFadeLength
    }
}
