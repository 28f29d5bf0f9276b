using UnityEngine;

namespace Unity.Linq
{
    /// <summary>
    /// FollowParent is 0 here but 1 in TransformCloneType, so convert between the two by name, not
    /// by integer.
    /// </summary>
    public enum TransformMoveType
    {
        FollowParent = 0, // will scoping same world position
        Origin = 1, // will be zero
        DoNothing = 2 // just change parent, not modify local position, rotation and scale
    }

    /// <summary>
    /// Values sit one higher than in TransformMoveType because KeepOriginal takes 0.
    /// </summary>
    public enum TransformCloneType
    {
        KeepOriginal = 0, // will keeping original position (local position) structure
        FollowParent = 1, // will follow a target parent (will no change local position from original)
        Origin = 2, // local position and local rotation will be zeroed
        DoNothing = 3 // just cloned, not modify local position, rotation and scale
    }
}
