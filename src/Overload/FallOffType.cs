/*
 * Names falloff curve shapes, numbered from zero.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Overload
{
    public enum FallOffType
    {
        SLOW,
        LINEAR,
        QUICK,
        QUICK2,
        QUICK3,
        SMOOTH
    }
} // namespace Overload
