/*
 * Serializable struct carrying camera and exposure settings as public fields, with no logic of its
 * own.
 */
using System;
using UnityEngine;

namespace ScionEngine {
    
    [Serializable]
    public struct CameraParameters {
        public CameraMode cameraMode;
        public float focalLength;
        public float apertureDiameter;
        public float fNumber;
        public float ISO;
        public float shutterSpeed;
        /// <summary>
        /// A Vector2 holding a pair of exposure limits in x and y.
        /// </summary>
        public Vector2 minMaxExposure;
        public float exposureCompensation;
        public float fieldOfView;
        public float adaptionSpeed;
        public float aspect;
        public float nearPlane;
        public float farPlane;
    }
}
