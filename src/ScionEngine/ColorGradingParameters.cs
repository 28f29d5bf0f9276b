/*
 * Serializable struct with a grading mode, two textures and a blend factor, plus the mode and
 * compatibility enums.
 */
using System;
using UnityEngine;

namespace ScionEngine {
    [Serializable]
	public struct ColorGradingParameters {
        public ColorGradingMode colorGradingMode;
        public Texture2D colorGradingTex1;
        public Texture2D colorGradingTex2;
        public float colorGradingBlendFactor;
	}

	public enum ColorGradingMode {
		Off,
		On,
		Blend
	}
    /// <summary>
    /// ColorGradingParameters holds no field of this type.
    /// </summary>
    public enum ColorGradingCompatibility {
        Unity,
        Chromatica,
        Amplify
    }

}
