/*
 * Serializable struct of depth of field settings, split by its own markers into depth layer fields
 * and focus fields, with enums for focus mode and quality.
 */
using System;
using UnityEngine;

namespace ScionEngine {
    
	[Serializable]
	public struct DepthOfFieldParameters {
        /* depth layers */
        public LayerMask depthOfFieldMask;
        public bool useMedianFilter;
        public DepthOfFieldQuality quality;
        /* depth focus */
		public DepthFocusMode depthFocusMode;
        public float maxCoCRadius;
        public Vector2 pointAveragePosition;
        public float pointAverageRange;
        public bool visualizePointFocus;
        public float depthAdaptionSpeed;
		public float focalDistance; 
		public float focalRange;
	}

	/// <summary>
	/// Members take default values 0 to 2, so a zeroed struct reads as ManualDistance.
	/// </summary>
	public enum DepthFocusMode {
		ManualDistance,
		ManualRange,
		PointAverage
	}

    public enum DepthOfFieldQuality {
        Normal,
        High_DX11
    }

}
