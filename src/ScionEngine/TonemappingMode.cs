/*
 * Serializable enum of four tonemapping modes, implicitly numbered 0 to 3.
 */
using System;
using UnityEngine;

namespace ScionEngine {
    
    [Serializable]
    public enum TonemappingMode {
        Reinhard,
        LumaReinhard,
        Filmic,
        Photographic
    }
}
