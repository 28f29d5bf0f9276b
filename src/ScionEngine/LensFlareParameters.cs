/*
 * Serializable struct of lens flare ghost, halo, star, blur and downsample settings, with enums
 * choosing ghost and blur sample counts.
 */
using System;
using UnityEngine;

namespace ScionEngine {
    
	[Serializable]
    public struct LensFlareParameters {
        public LensFlareGhostSamples ghostSamples;
        public float ghostIntensity;
        public float ghostDispersal;
        public float ghostDistortion;
        public float ghostEdgeFade;
        public float haloIntensity;
        public float haloWidth;
        public float haloDistortion;
        public float starUVScale;
        public Texture2D starTexture;
        public Texture2D lensColorTexture;
        public LensFlareBlurSamples blurSamples;
        public float blurStrength;
        public int downsamples;
	}

    public enum LensFlareBlurSamples {
        Off,
        x4,
        x8
    }

    /// <summary>
    /// Explicit values 4 to 8 differ from the counts in the names, so an int cast yields 4 to 8.
    /// </summary>
    public enum LensFlareGhostSamples {
        x2 = 4,
        x3 = 5,
        x5 = 6,
        x7 = 7,
        x9 = 8
    }
}
