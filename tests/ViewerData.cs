/*
 * Writes a fresh SQLite level database for the viewer tests. It holds a palette, five 2x2
 * textures, a compressed XML table file and four compressed XML level rows, and it uses the
 * project's own types and CLZF2 compression throughout. Build is the entry point: it inserts the
 * palette rows first, then the textures, which need the hog row's Id. Table and Level build the
 * object graphs that are serialized into the table and level rows, with ModelData and Segment as
 * their helpers. The XML level is the same for all four level rows, so only the level names, file
 * names and versions differ.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using donetwo;
using SQLite4Unity3d;

namespace Tests
{
	/// <summary>
	/// Builds a small level database through the project's own classes: two cube segments joined by
	/// a door wall, one wall clip, one effect clip, a sprite and a two-bone robot.
	/// </summary>
	public static class ViewerData
	{
		/// <summary>
		/// Segment side 4 of segment 1 uses this value as its TmapNum. The table maps texture slot
		/// 4 to resource index 0, which has no texture row, and the tests expect a 64-wide texture
		/// named "bogus" in its place.
		/// </summary>
		public const int BogusTmap = 4;

		public static string Build(string folder)
		{
			Directory.CreateDirectory(folder);
			string path = Path.Combine(folder, "descent.db");
			// Deletes any earlier file so each run starts from an empty database rather than
			// adding rows to old ones.
			File.Delete(path);
			using (var db = new Database(path, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create))
			{
				// The palette is 256 RGB triples. The same bytes are stored as a raw file and as
				// the hog item GROUPA.256 that the textures point to.
				var palette = new byte[768];
				for (int i = 0; i < 256; i++) { palette[i * 3] = (byte)(i % 64); palette[i * 3 + 1] = 10; palette[i * 3 + 2] = 20; }
				var raw = new RawFileInfo { Filename = "descent.hog", DescentVersion = 1, CompressedData = CLZF2.Compress(palette) };
				db.Insert(raw);
				var hog = new HogFileItem { RawFileId = raw.Id, Filename = "GROUPA.256", DescentVersion = 1, CompressedData = CLZF2.Compress(palette), Filesize = 768 };
				db.Insert(hog);

				// The pixel arrays are the inputs that TexturesAreDecodedByTheirFlags checks.
				// Textures differ only in name, flags and pixels.
				AddTexture(db, hog.Id, 1, "rock", 0, new byte[] { 10, 20, 30, 40, 50, 60, 70, 80, 90, 100, 110, 120 });
				AddTexture(db, hog.Id, 2, "grate", 1, new byte[] { 255, 1, 2, 3, 7, 4, 5, 6, 7, 7, 8, 9, 7, 10, 11, 12 });
				AddTexture(db, hog.Id, 3, "sign", 2, new byte[] { 254, 1, 2, 3, 255, 4, 5, 6, 7, 7, 8, 9, 7, 10, 11, 12 });
				AddTexture(db, hog.Id, 4, "door", 0, new byte[12]);
				AddTexture(db, hog.Id, 5, "hull", 0, new byte[12]);

				db.Insert(new TableFileInfo { DescentVersion = 1, CompressedXmlData = Pack(XmlExt.Serialize(Table())) });
				// The levels are inserted out of name order and with mixed-case file names, so the
				// viewer's case-insensitive sort is really tested. The fourth level is the only
				// version 2 row.
				db.Insert(new LevelFileInfo { DescentVersion = 1, LevelName = "Second Level", Filename = "beta.rdl", CompressedXmlData = Pack(XmlExt.Serialize(Level())) });
				db.Insert(new LevelFileInfo { DescentVersion = 1, LevelName = "Third Level", Filename = "Gamma.rdl", CompressedXmlData = Pack(XmlExt.Serialize(Level())) });
				db.Insert(new LevelFileInfo { DescentVersion = 1, LevelName = "First Level", Filename = "alpha.RDL", CompressedXmlData = Pack(XmlExt.Serialize(Level())) });
				db.Insert(new LevelFileInfo { DescentVersion = 2, LevelName = "Other Game", Filename = "d2level.rl2", CompressedXmlData = Pack(XmlExt.Serialize(Level())) });
			}
			return path;
		}

		static byte[] Pack(string xml)
		{
			// The text is encoded as UTF-8 without a byte-order mark and then compressed.
			return CLZF2.Compress(new UTF8Encoding(false).GetBytes(xml));
		}

		static void AddTexture(Database db, int paletteHogId, int resIndex, string name, byte flags, byte[] pixels)
		{
			// The blob Id and the texture's PixelDataHash are both 1000 + resIndex, which is what
			// links each texture row to its pixel blob.
			db.Insert(new ResourceDataBlob { Id = 1000 + resIndex, CompressedData = CLZF2.Compress(pixels) });
			db.Insert(new TextureResourceFile { DescentVersion = 1, TextureResIndex = resIndex, Name = name, Width = 2, Height = 2, Flags = flags,
				PaletteFileHogFileIndex = paletteHogId, PixelDataHash = 1000 + resIndex });
		}

		static TableFileData Table()
		{
			var t = new TableFileData();
			t.NumTextures = 5;
			// Texture slot n resolves to resource TexturesIndices[n]. For example, slot 3 gives
			// resource 4, "door", and slot 4 gives resource 0, which has no texture row.
			t.TexturesIndices = new[] { 1, 2, 3, 4, 0 };
			t.NumWallAnims = 1;
			t.WallAnims = new[] { new WClipInfo { NumFrames = 2, Frames = new[] { 3, 1 }, Flags = 0, Filename = "door01" } };
			t.NumEffects = 1;
			t.eClipInfos = new[] { new EClipInfo { TimeLeft = 0.5f, ChangingWallTexture = 0, ChangingObjectTexture = -1,
				VClip = new VClipInfo { NumFrames = 2, FrameTime = 0.5f, FrameIndices = new[] { 1, 2 } } } };
			t.NumVClips = 1;
			t.vClipInfos = new[] { new VClipInfo { NumFrames = 2, FrameTime = 0.25f, FrameIndices = new[] { 2, 3 } } };
			t.ObjBitmaps = new[] { 5 };
			t.ObjBitmapPtrs = new uint[] { 0 };
			t.NumPolygonModels = 1;
			t.PolymodelInfos = new[] { new PolymodelInfo { NumModels = 2, FirstTexture = 0, NumTextures = 1, SubmodelParents = new[] { -1, 0 },
				SubmodelOffsets = new[] { new Vertex(), new Vertex { y = 5 } }, ModelData = ModelData() } };
			var states = new List<JointListInfo>();
			var joints = new JointPos[5];
			// Five animation states each hold one joint at offset i with pitch i*4096. State 0 is
			// therefore the rest pose, and state 1 is the 22.5-degree pose that the P-key test
			// expects.
			for (int i = 0; i < 5; i++)
			{
				states.Add(new JointListInfo { NumJoints = 1, Offset = i });
				joints[i] = new JointPos { JointNum = 1, AnglePitch = (short)(i * 4096) };
			}
			t.NumRobotTypes = 1;
			t.RobotInfos = new[] { new RobotInfo { ModelNum = 0, NumGuns = 0, AnimStates = states } };
			t.NumRobotJoints = 5;
			t.JointPositions = joints;
			return t;
		}

		/// <summary>
		/// Submodel 0: a textured quad, then a call into submodel 1: a flat triangle.
		/// </summary>
		static byte[] ModelData()
		{
			var s = new MemoryStream();
			var w = new BinaryWriter(s);
			// Each coordinate is written as a 32-bit integer scaled by 65536. For example, 5
			// becomes 327680.
			Action<float, float, float> vec = (x, y, z) => { w.Write((int)(x * 65536)); w.Write((int)(y * 65536)); w.Write((int)(z * 65536)); };
			w.Write((short)1); w.Write((short)4); vec(0, 0, 0); vec(1, 0, 0); vec(1, 1, 0); vec(0, 1, 0);
			w.Write((short)3); w.Write((short)4); vec(0, 0, 1); vec(0, 0, 0); w.Write((short)0);
			foreach (short v in new short[] { 0, 1, 2, 3, 0 }) w.Write(v);
			vec(0, 0, 0); vec(1, 0, 0); vec(1, 1, 0); vec(0, 1, 0);
			// The call record starts here. The offset to submodel 1 is not known yet, so a 0
			// placeholder is written and patched once the end of the stream is reached.
			int subcall = (int)s.Position;
			w.Write((short)6); w.Write((short)1); vec(0, 5, 0); w.Write((short)0); w.Write((short)0);
			w.Write((short)0);
			int sub = (int)s.Position;
			w.Write((short)1); w.Write((short)3); vec(0, 0, 0); vec(1, 0, 0); vec(0, 1, 0);
			w.Write((short)2); w.Write((short)3); vec(0, 0, 1); vec(0, 0, 0); w.Write((short)7);
			foreach (short v in new short[] { 0, 1, 2 }) w.Write(v);
			w.Write((short)0);
			var bytes = s.ToArray();
			// The placeholder sits 16 bytes past subcall, after two shorts and one 12-byte vector.
			// It receives the distance from the call record to the start of submodel 1.
			BitConverter.GetBytes((short)(sub - subcall)).CopyTo(bytes, subcall + 16);
			return bytes;
		}

		static LevelData Level()
		{
			var verts = new Vertex[12];
			// Corners 0..3 are one face and 4..7 the next, as the side table of LevelLoader reads them.
			float[,] corner = { { 1, 1 }, { 1, 0 }, { 0, 0 }, { 0, 1 } };
			// Vertex i takes corner i % 4 and sits on layer i / 4. For example, vertex 9 is corner
			// (1,0) on layer 2, giving (20,0,40). The three layers are the shared faces of two
			// stacked cubes.
			for (int i = 0; i < 12; i++)
				verts[i] = new Vertex { x = corner[i % 4, 0] * 20, y = corner[i % 4, 1] * 20, z = (i / 4) * 20 };
			// The tmaps array pairs TmapNum and TmapNum2 per side. Here side 1 uses texture 1, and
			// side 2 carries the overlay 0x8002, which the tests see in the material name
			// "DoubleTmap[0,32770]" with an _Angle of π.
			var seg0 = Segment(new[] { 0, 1, 2, 3, 4, 5, 6, 7 }, new[] { 0, 0, 1, 0, 0, 0x8002, 0, 0, 0, 0, 0, 0 });
			var seg1 = Segment(new[] { 4, 5, 6, 7, 8, 9, 10, 11 }, new[] { 0, 0, 1, 0, 0, 0, 0, 0, BogusTmap, 0, 0, 0 });
			// Side 4 of segment 0 and side 5 of segment 1 face each other. Linking them drops both
			// faces from the solid mesh, so twelve sides become the ten faces that the test
			// counts. The wall on side 4 shows overlay slot 3, "door".
			seg0.Children[4] = 1; seg0.Sides[4].WallIndex = 0; seg0.Sides[4].TmapNum2 = 3;
			seg1.Children[5] = 0; seg1.Sides[5].WallIndex = 1;
			var level = new LevelData { PaletteFilename = "groupa.256", Mine = new MineData { Vertices = verts, Segments = new[] { seg0, seg1 } } };
			level.Data = new GameObjectInfo { LevelName = "Sample" };
			level.Data.Walls = new[] {
				new WallInfo { Segnum = 0, Sidenum = 4, ClipNum = 0, Type = 2, LinkedWall = 1 },
				new WallInfo { Segnum = 1, Sidenum = 5, ClipNum = -1, Type = (byte)Constants.WALL_OPEN, LinkedWall = 0 } };
			var identity = new float[] { 1, 0, 0, 0, 1, 0, 0, 0, 1 };
			// The first object is the robot, using polymodel 0. The second is the sprite, drawn
			// from vclip 0 with empty movement and control info.
			level.Data.Objects = new[] {
				new ObjectInfo { Type = 2, ObjId = 0, RenderType = 1, Pos = new float[] { 10, 10, 10 }, Orient = identity, Size = 5,
					RenderTypeInfo = new XmlAnything<IRenderTypeInfo>(new ObjectInfo.RenderTypePolymodelInfo { ModelNum = 0 }),
					MovementTypeInfo = new XmlAnything<IMovementTypeInfo>(new ObjectInfo.MovementTypePhysicsInfo { Mass = 4 }),
					ControlTypeInfo = new XmlAnything<IControlTypeInfo>(new ObjectInfo.ControlTypeAIInfo()) },
				new ObjectInfo { Type = 7, RenderType = 5, Pos = new float[] { 10, 10, 30 }, Orient = identity, Size = 3,
					RenderTypeInfo = new XmlAnything<IRenderTypeInfo>(new ObjectInfo.RenderTypeVClipInfo { VClipNum = 0, FrameTime = 0.1f }),
					MovementTypeInfo = new XmlAnything<IMovementTypeInfo>(null), ControlTypeInfo = new XmlAnything<IControlTypeInfo>(null) } };
			return level;
		}

		/// <summary>
		/// tmaps holds TmapNum and TmapNum2 for each of the six sides.
		/// </summary>
		static Segment Segment(int[] vertIndices, int[] tmaps)
		{
			// Every child starts at -1, meaning no neighbour, and every wall index starts at -1.
			// Level then sets the one shared side of each segment.
			var seg = new Segment { Verts = vertIndices, Children = new[] { -1, -1, -1, -1, -1, -1 } };
			for (int side = 0; side < 6; side++)
			{
				seg.Sides[side] = new SegmentSide { WallIndex = -1, TmapNum = tmaps[side * 2], TmapNum2 = tmaps[side * 2 + 1],
					UVLs = new[] { new SegmentUVL { u = 0, v = 0 }, new SegmentUVL { u = 1, v = 0 }, new SegmentUVL { u = 1, v = 1 }, new SegmentUVL { u = 0, v = 1 } } };
			}
			return seg;
		}
	}
}
