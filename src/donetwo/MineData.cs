/*
 * Describes mine geometry as vertices and segments. Each segment holds vertex and child indices, a
 * special record, static light, flags and a side array with MAX_SIDES_PER_SEGMENT slots.
 */
using System;
using UnityEngine;

namespace donetwo
{
	public struct SegmentSpecial
	{
		public byte Special; //< what type of center this is
		public int MatcenNum; //< which center (index) this is
		public UInt16 Value;

		public void Initialize()
		{
			Special = 0;
			// -1 marks that no matcen index is assigned.
			MatcenNum = -1;
			Value = 0;
		}
	}
	
	public class Segment
	{
		public SegmentSpecial Special;
		public int[] Verts;
		public int[] Children;
		public float StaticLight;
		public SegmentSide[] Sides;
		public byte S2Flags;

		public Segment()
		{
			Special.Initialize();
			StaticLight = 0.0f;
			
			Sides = new SegmentSide[Constants.MAX_SIDES_PER_SEGMENT];
			
			S2Flags = 0;
		}
	}

	public class MineData
	{
		public Vertex[] Vertices;
		public Segment[] Segments;
	}
}
