/*
 * Pairs a Mesh with its centroid point as one value.
 */
using UnityEngine;

namespace Exploder.Core
{
    public struct CutterMesh
    {
        public Mesh mesh;
        public Vector3 centroid;
    } // CutterMesh
}
