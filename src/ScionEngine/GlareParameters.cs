/*
 * Plain struct of glare and bloom values; unlike the other parameter structs here, not marked
 * Serializable.
 */
using UnityEngine;

namespace ScionEngine {
    
    public struct GlareParameters {
		public float intensity;
		public float brightness;
        public float distanceMultiplier;
        public float bloomNormalizationTerm;
        public int downsamples;
	}
}
