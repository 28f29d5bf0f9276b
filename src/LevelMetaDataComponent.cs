using System;
using UnityEngine;
using Parabox.Stl;

// SegmentData
// Contains all the baked geometry data of a segment.
// This data, combined with the vertex data in the mesh,
// is all that's needed by the game at runtime.
//
[Serializable]
public class SegmentData
{
	// Indices of vertices which form the segment enclosure mesh.
	// A segment volume must have a max of six planar side faces.
	// Two triangles (six vertices) per side, minimum of 4 verts per side.
	// In a handful of cases, a segment could have all 27 verts assigned among
	// 6 sides, which would be (6 sides * 2 triangles * 3 verts = 36 verts).
	// The vertex array is used to create mesh for side faces at float
	// and that mesh is used for drawing the face, for generation of
	// a rough bounding volume to test for collisions, and to bake visibility.
	// For clipping purposes, side plane formulas provided below are more convenient.
	public int[] VertIndices;

	// Approximate center of the segment, in case we need a rough
	// point located somewhere within the segment.
	public Vector3 Center;

	// The minimum and maximum corners of the segment's bounding volume
	public Vector3 MinCornerPos;
	/// <summary>
	/// Together with MinCornerPos this gives an axis-aligned box around the segment.
	/// </summary>
	public Vector3 MaxCornerPos;

	// Approximate edit-time plane formulas of the side planes.  Assumption is that these
	// would pretty closely match the clipping planes used on the runtime segments, so
	// these can be used to speed up collisions.
	public Vector4[] ApproxSidePlaneEquations;

	// Indices of portal side planes adjacent to this segment. If -1
	// it's a wall, otherwise it corresponds to the index in which
	// the segment plane has been assigned. Used to connect the graphs.
	public int[] Portals;

	// Define which verts constitute which faces of the segment mesh
	// ClockWise orientation
	// in addition to being easier for humans to check against Blender verts for debug,
	// this is the order expected for Mesh.Triangles when generating the final mesh
	// at the end of the conversion process
	public static readonly int[][] SideVertexOrder =
	{
		// X-             X+              Y-              Y+              Z-              Z+
		new[] { 7, 6, 2, 3 }, new[] { 0, 4, 7, 3 }, new[] { 0, 1, 5, 4 }, new[] { 2, 6, 5, 1 }, new[] { 4, 5, 6, 7 }, new[] { 3, 2, 1, 0 }
	};
}

/// <summary>
/// Exposes the level's metadata on a scene object.
/// </summary>
public class LevelMetaDataComponent : MonoBehaviour
{
	public LevelMetaData Data;
}
