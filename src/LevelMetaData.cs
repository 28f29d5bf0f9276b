using System;
using UnityEngine;

// The baked level data the robots navigate by: segments, the portals joining them, and the
// lookup structures for finding the segment that holds a point. All positions are in level space.
[Serializable]
public class LevelMetaData
{
	public SegmentData[] Segments;
	public PortalData[] Portals;

	// Flattened N x N table, [destination * N + current]: the side of the current segment to leave
	// by on the way to the destination, or -1 when there is no route.
	public int[] SegmentToSegmentSideLookup;

	// Vertex positions the portal polygons index into.
	public Vector3[] SegmentVerts;

	// BSP nodes of all segments; each segment's tree starts at its entry in SegmentRootIndicesIntoPerSegmentBSPData.
	public SegmentBSPNode[] PerSegmentBSPData;
	public int[] SegmentRootIndicesIntoPerSegmentBSPData;

	// Bounding box tree over the segments; node 0 is the root.
	public SegmentAABBNode[] SegmentAABBTree;
}

/// <summary>
/// A portal joins a master and a slave segment; its polygons face the master segment.
/// </summary>
[Serializable]
public class PortalData
{
	public int MasterSegmentIndex;
	public int SlaveSegmentIndex;
	public PortalPolygon[] Polygons;
}

[Serializable]
public struct PortalPolygon
{
	// Plane: Dot(Normal, p) + PlaneEqD = 0.
	public Vector3 Normal;
	public float PlaneEqD;
	// A convex fan into LevelMetaData.SegmentVerts.
	public int[] VertIndices;
}

[Serializable]
public struct SegmentBSPNode
{
	// Dot(PlaneEq, (x, y, z, 1)) > 0 is the front side. A child index of -1 ends the walk.
	public Vector4 PlaneEq;
	public int FrontNodeIndex;
	public int BackNodeIndex;
}

[Serializable]
public struct SegmentAABBNode
{
	public AABB Bounds;
	// Both -1 on a leaf, which holds SegmentIndex.
	public int MinChildIndex;
	public int MaxChildIndex;
	public int SegmentIndex;
}

[Serializable]
public struct AABB
{
	public Vector3 MinXYZ;
	public Vector3 MaxXYZ;
}
