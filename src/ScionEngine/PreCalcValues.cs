/*
 * Struct holding one cached value, tanHalfFoV; the struct itself never computes it.
 */
using UnityEngine;

namespace ScionEngine {
    public struct PreCalcValues {
        public float tanHalfFoV;
    }
}
