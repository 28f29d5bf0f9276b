/*
 * Groups one hit's damage, owner, stun multiplier, push force, torque, position and direction.
 */
using UnityEngine;

namespace Overload
{
    public struct DamageInfo
    {
        public GameObject owner;
        public float damage;
        public float stun_multiplier;
        public float push_force;
        public float push_torque;
        public Vector3 pos;
        public Vector3 push_dir;
    }
} // namespace Overload
