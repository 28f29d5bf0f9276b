/*
 * Camera modes take bit values 0, 1, 2 and 4.
 */
using UnityEngine;

namespace ScionEngine 
{
    public enum CameraMode
    {
        Off = 0 ,
        Manual = 1 << 0,
        AutoPriority = 1 << 1,
        AperturePriority = 1 << 2
    }
}
