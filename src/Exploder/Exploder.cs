using UnityEngine;
using UnityEngine.Events;

namespace Exploder
{
    /// <summary>
    /// Choose when you what the explosion to go away. If you choose Timeout the explosion will last forever it self will go away after a delay.
    /// </summary>
    public enum DeactivateOptions
    {
        Never,
        OutsideOfCamera, //disable exploding object whenevever it wont be visible in any Camera
        Timeout //disable exploding object when it no fragment is visible in any Camera for a specified amout of time
    }

    /// <summary>
    /// Choose cutting fadeout options to controll how fragments gets deleted.
    /// </summary>
    public enum FadeoutOptions
    {
        /// <summary>
        /// Values are fixed explicitly, so serialized settings keep their meaning if members are
        /// reordered.
        /// </summary>
        None = 0,
        FadeoutAlpha = 1,
        ScaleDown = 2
    }
}
