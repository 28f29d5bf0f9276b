/*
 * Describes one level object: type, ids, segment, position, orientation, size, shields and
 * contained items. It also carries three detail records for movement, control and render. Each is
 * wrapped in XmlAnything over an interface, and the nested classes here implement those
 * interfaces. Vectors and the orientation matrix are stored as plain float arrays.
 */
using System;
using System.Xml.Serialization;

namespace donetwo
{
	public partial struct ObjectInfo
	{
		/// <summary>
		/// Physics state: mass, drag and brakes, plus linear and rotational velocity and thrust.
		/// Each vector is a three-float array allocated per instance.
		/// </summary>
		public class MovementTypePhysicsInfo : IMovementTypeInfo
		{
			public float Mass;
			public float Drag;
			public float Brakes;
			public float[] Velocity = new float[3];
			public float[] Thrust = new float[3];
			public float[] RotVel = new float[3];
			public float[] RotThrust = new float[3];
			public short TurnRoll;
			public UInt16 Flags;
		}

		public class MovementTypeSpinningInfo : IMovementTypeInfo
		{
			public float[] SpinRate = new float[3];
		}
		
		/// <summary>
		/// AI state. Flags always has MAX_AI_FLAGS (11) entries, and the path fields are shorts.
		/// </summary>
		public class ControlTypeAIInfo : IControlTypeInfo
		{
			public const int MAX_AI_FLAGS = 11;
			
			//ai info
			public byte Behavior;
			public int[] Flags = new int[MAX_AI_FLAGS];
			public short HideSegment;
			public short HideIndex;
			public short PathLength;
			public short CurrPathIndex;
			public short FollowPathStartSeg = -1; // -1 means not set.
			public short FollowPathEndSeg = -1; // -1 means not set.
		}

		public class ControlTypeExplosionInfo : IControlTypeInfo
		{
			public float SpawnTime;
			public float DeleteTime;
			public int DeleteObjNum;
		}

		public class ControlTypeWeaponInfo : IControlTypeInfo
		{
			//weapon info
			public short ParentType;
			public short ParentNum;
			public UInt32 ParentSignature;
		}

		public class ControlTypeLightInfo : IControlTypeInfo
		{
			//light info
			public float Intensity;
		}

		public class ControlTypePowerupInfo : IControlTypeInfo
		{
			//powerup info
			public int Count; //how many/much we pick up
		}

		public class RenderTypePolymodelInfo : IRenderTypeInfo
		{
			public int ModelNum;
			public const int MAX_SUBMODELS = 10;
			/// <summary>
			/// One pitch, bank and heading triple of shorts per submodel, MAX_SUBMODELS (10) in
			/// all. Entries start at zero because AngleVec is a struct.
			/// </summary>
			public AngleVec[] AnimAngles = new AngleVec[MAX_SUBMODELS];
			public UInt32 SubObjFlags;
			public int TextureMapOverride;

			public struct AngleVec
			{
				public short Pitch;
				public short Bank;
				public short Heading;
			}
		}
		
		/// <summary>
		/// The object's place in a video clip: the clip index, time and current frame byte.
		/// </summary>
		public class RenderTypeVClipInfo : IRenderTypeInfo
		{
			public int VClipNum;
			public float FrameTime;
			public byte FrameNum;
		}

		public byte Type;
		public int ObjId;
		public byte ControlType;
		public byte MovementType;
		public byte RenderType;
		public byte Flags;
		public short Segnum;
		public float[] Pos; //was vector
		public float[] LastPos; //was vector
		public float[] Orient; //was matrix
		public float Size; // 3d size of object - for scaling
		
		public float Shields;
		
		public int ContainsType;
		public int ContainsId;
		public int ContainsCount;

		public XmlAnything<IMovementTypeInfo> MovementTypeInfo;
		public XmlAnything<IControlTypeInfo> ControlTypeInfo;
		public XmlAnything<IRenderTypeInfo> RenderTypeInfo;
	}
}
