/*
 * Serializable struct pairing an effect and a brightness value for bloom and for lens flare.
 */
using System;
using UnityEngine;

namespace ScionEngine {
	
	[Serializable]
	public struct LensDirtParameters {
		public float bloomEffect;
		public float bloomBrightness;
		public float lensFlareEffect;
		public float lensFlareBrightness;
	}
}
