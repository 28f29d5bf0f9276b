/*
 * Serializable struct of shared grain, vignette, chromatic aberration and white point settings,
 * with no logic.
 */
using System;
using UnityEngine;

namespace ScionEngine {
    
    [Serializable]
    public struct CommonPostProcess {
        public float grainIntensity;
        public float vignetteIntensity;
        public float vignetteScale;
        public Color vignetteColor;
        /// <summary>
        /// A bool switch; the two floats after it hold its distortion and intensity.
        /// </summary>
        public bool chromaticAberration;
        public float chromaticAberrationDistortion;
        public float chromaticAberrationIntensity;
        public float whitePoint;
    }
    
}
