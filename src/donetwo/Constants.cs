using System;

namespace donetwo
{
    /** Data types and constants from D1x-Rebirth source code (almost literally translated into C#). **/
    public static class Constants
    {
        /* Relevant general defines. */
        public const int BM_FLAG_TRANSPARENT = 1;
        /// <summary>
        /// The BM and DBM flags are single bits combined with OR; for example, transparent plus RLE
        /// is 1 | 8 = 9.
        /// </summary>
        public const int BM_FLAG_SUPER_TRANSPARENT = 2;
        public const int BM_FLAG_NO_LIGHTING = 4;
        public const int BM_FLAG_RLE = 8;
        public const int BM_FLAG_PAGED_OUT = 16;
        public const int BM_FLAG_RLE_BIG = 32;
        public const int DBM_FLAG_ABM = 64;
        public const int DBM_FLAG_LARGE = 128;

        /// <summary>
        /// Room for an 8.3 file name plus its terminator: 8 + 1 + 3 + 1 = 13.
        /// </summary>
        public const int FILENAME_LEN = 13;

        /// <summary>
        /// Each limit comes as a D1 and D2 pair; use the one that matches the game data being read.
        /// </summary>
        public const int D1_MAX_TEXTURES = 800;
        public const int D2_MAX_TEXTURES = 1200;

        public const int D1_MAX_SOUNDS = 250;
        public const int D2_MAX_SOUNDS = 254;

        public const int D1_VCLIP_MAXNUM = 70;
        public const int D2_VCLIP_MAXNUM = 110;
        public const int VCLIP_MAX_FRAMES = 30;

        public const int D1_MAX_EFFECTS = 60;
        public const int D2_MAX_EFFECTS = 110;

        public const int D1_MAX_WALL_ANIMS = 30;
        public const int D2_MAX_WALL_ANIMS = 60;

        public const int D1_MAX_CLIP_FRAMES = 20;
        public const int D2_MAX_CLIP_FRAMES = 50;

        public const int D1_MAX_ROBOT_TYPES = 30;
        public const int D2_MAX_ROBOT_TYPES = 85;

        public const int D1_MAX_ROBOT_JOINTS = 600;
        public const int D2_MAX_ROBOT_JOINTS = 1600;

        public const int D1_MAX_WEAPON_TYPES = 30;
        public const int D2_MAX_WEAPON_TYPES = 70;

        public const int D1_MAX_POWERUP_TYPES = 29;
        public const int D2_MAX_POWERUP_TYPES = 50;

        public const int D1_MAX_GAUGE_BMS = 80;
        public const int D2_MAX_GAUGE_BMS = 100;

        public const int D1_MAX_POLYGON_MODELS = 85;
        public const int D2_MAX_POLYGON_MODELS = 200;

        public const int D1_MAX_OBJ_BITMAPS = 210;
        public const int D2_MAX_OBJ_BITMAPS = 610;

        public const int D1_NUM_COCKPIT_BITMAPS = 4;
        public const int D2_NUM_COCKPIT_BITMAPS = 6;

        public const int D1_MAX_CONTROLCEN_GUNS = 4;
        public const int D2_MAX_CONTROLCEN_GUNS = 8;

        public const int D1_MAX_BITMAP_FILES = 1800;
        public const int D2_MAX_BITMAP_FILES = 2620;

        public const int NUM_DIFFICULTY_LEVELS = 5;

        public const int NUM_ANIM_STATES = 5;

        public const int MAX_SUBMODELS = 10;

        public const int NUM_PLAYER_GUNS = 8;

        /* from gamemine.c */
        public const int WCF_EXPLODES = 1;
        /// <summary>
        /// Like WCF_EXPLODES, these are single bits that can be combined.
        /// </summary>
        public const int WCF_BLASTABLE = 2;
        public const int WCF_TMAP1 = 4;
        public const int WCF_HIDDEN = 8;

        /// <summary>
        /// Wall types are plain values 0 to 7, compared with ==, not tested as bits.
        /// </summary>
        public const int WALL_NORMAL = 0;
        public const int WALL_BLASTABLE = 1;
        public const int WALL_DOOR = 2;
        public const int WALL_ILLUSION = 3;
        public const int WALL_OPEN = 4;
        public const int WALL_CLOSED = 5;
        public const int WALL_OVERLAY = 6;
        public const int WALL_CLOAKED = 7;

        /// <summary>
        /// These flag bits are separate from the wall types above: WALL_BLASTED and WALL_BLASTABLE
        /// are both 1 but belong to different fields. The highest bit, 128, still fits the byte
        /// WallInfo.Flags.
        /// </summary>
        public const int WALL_BLASTED = 1;
        public const int WALL_DOOR_OPENED = 2;
        public const int WALL_DOOR_LOCKED = 8;
        public const int WALL_DOOR_AUTO = 16;
        public const int WALL_ILLUSION_OFF = 32;
        public const int WALL_WALL_SWITCH = 64;
        public const int WALL_BUDDY_PROOF = 128;

        /// <summary>
        /// Door states are sequential values, one at a time, not bits.
        /// </summary>
        public const int WALL_DOOR_CLOSED = 0;
        public const int WALL_DOOR_OPENING = 1;
        public const int WALL_DOOR_WAITING = 2;
        public const int WALL_DOOR_CLOSING = 3;
        public const int WALL_DOOR_OPEN = 4;
        public const int WALL_DOOR_CLOAKING = 5;
        public const int WALL_DOOR_DECLOAKING = 6;

        /// <summary>
        /// Key bits start at 1, so KEY_NONE is a bit of its own and a Keys value of 0 matches none
        /// of these.
        /// </summary>
        public const int KEY_NONE = 1;
        public const int KEY_BLUE = 2;
        public const int KEY_RED = 4;
        public const int KEY_GOLD = 8;

        public const int MAX_SIDES_PER_SEGMENT = 6;
        public const int MAX_VERTICES_PER_SEGMENT = 8;
        public const int MAX_WALLS_PER_LINK = 10;
        public const int MAX_CONTROLCEN_LINKS = 10;

        /// <summary>
        /// Segment kinds run 0 to 6; MAX_CENTER_TYPES is their count and must grow with them.
        /// </summary>
        public const int SEGMENT_IS_NOTHING = 0;
        public const int SEGMENT_IS_FUELCEN = 1;
        public const int SEGMENT_IS_REPAIRCEN = 2;
        public const int SEGMENT_IS_CONTROLCEN = 3;
        public const int SEGMENT_IS_ROBOTMAKER = 4;
        public const int SEGMENT_IS_GOAL_BLUE = 5;
        public const int SEGMENT_IS_GOAL_RED = 6;

        public const int MAX_CENTER_TYPES = 7;

        /* types */
        public const int CT_NONE = 0;
        /// <summary>
        /// The values skip 3, 7 and 8, so they cannot serve as dense array indices.
        /// </summary>
        public const int CT_AI = 1;
        public const int CT_EXPLOSION = 2;
        public const int CT_FLYING = 4;
        public const int CT_SLEW = 5;
        public const int CT_FLYTHROUGH = 6;
        public const int CT_WEAPON = 9;
        public const int CT_REPAIRCEN = 10;
        public const int CT_MORPH = 11;
        public const int CT_DEBRIS = 12;
        public const int CT_POWERUP = 13;
        public const int CT_LIGHT = 14;
        public const int CT_REMOTE = 15;
        public const int CT_CNTRLCEN = 16;

        /// <summary>
        /// There is no value 2 in this group.
        /// </summary>
        public const int MT_NONE = 0;
        public const int MT_PHYSICS = 1;
        public const int MT_SPINNING = 3;

        public const int RT_NONE = 0;
        public const int RT_POLYOBJ = 1;
        public const int RT_FIREBALL = 2;
        public const int RT_LASER = 3;
        public const int RT_HOSTAGE = 4;
        public const int RT_POWERUP = 5;
        public const int RT_MORPH = 6;
        public const int RT_WEAPON_VCLIP = 7;

        /// <summary>
        /// Object flag bits; the highest is 64, so they fit in a byte.
        /// </summary>
        public const int OF_EXPLODING = 1;
        public const int OF_SHOULD_BE_DEAD = 2;
        public const int OF_DESTROYED = 4;
        public const int OF_SILENT = 8;
        public const int OF_ATTACHED = 16;
        public const int OF_HARMLESS = 32;
        public const int OF_PLAYER_DROPPED = 64;

        public const int WEAPON_ID_LASER = 0;
        public const int WEAPON_ID_MISSLE = 1;
        public const int WEAPON_ID_CANNONBALL = 2;

        public const float OBJECT_INITIAL_SHIELDS = 0.5f;

        /// <summary>
        /// Physics flag bits go up to 512, which needs more than a byte to hold.
        /// </summary>
        public const int PF_TURNROLL = 1;
        public const int PF_LEVELLING = 2;
        public const int PF_BOUNCE = 4;
        public const int PF_WIGGLE = 8;
        public const int PF_STICK = 16;
        public const int PF_PERSISTENT = 32;
        public const int PF_USES_THRUST = 64;
        public const int PF_BOUNCED_ONCE = 128;
        public const int PF_FREE_SPINNING = 256;
        public const int PF_BOUNCES_TWICE = 512;

        /// <summary>
        /// 0x3fffffff is 1073741823; doubling it gives 2147483646, which still fits a signed int.
        /// </summary>
        public const int IMMORTAL_TIME = 0x3fffffff;

        /// <summary>
        /// Trigger types run 0 to 13. NUM_TRIGGER_TYPES is their count and must follow any
        /// addition.
        /// </summary>
        public const int TT_OPEN_DOOR = 0;
        public const int TT_CLOSE_DOOR = 1;
        public const int TT_MATCEN = 2;
        public const int TT_EXIT = 3;
        public const int TT_SECRET_EXIT = 4;
        public const int TT_ILLUSION_OFF = 5;
        public const int TT_ILLUSION_ON = 6;
        public const int TT_UNLOCK_DOOR = 7;
        public const int TT_LOCK_DOOR = 8;
        public const int TT_OPEN_WALL = 9;
        public const int TT_CLOSE_WALL = 10;
        public const int TT_ILLUSORY_WALL = 11;
        public const int TT_LIGHT_OFF = 12;
        public const int TT_LIGHT_ON = 13;
        public const int NUM_TRIGGER_TYPES = 14;

        /// <summary>
        /// Trigger flag bits; they fit in the ushort TriggerInfo.Flags.
        /// </summary>
        public const int TF_NO_MESSAGE = 1;
        public const int TF_ONE_SHOT = 2;
        public const int TF_DISABLED = 4;

        /* Copied from `OBJECT.H`. */
        public enum object_type_t : int
        {
            /// <summary>
            /// OBJ_NONE is 255, not 0, so a default object_type_t is OBJ_WALL and unset values read
            /// as walls.
            /// </summary>
            OBJ_NONE   = 255, // unused object
            OBJ_WALL   = 0, // A wall... not really an object, but used for collisions.
            OBJ_FIREBALL   = 1, // a fireball, part of an explosion.
            OBJ_ROBOT   = 2, // an evil enemy
            OBJ_HOSTAGE   = 3, // a hostage you need to rescue.
            OBJ_PLAYER   = 4, // the player on the console.
            OBJ_WEAPON   = 5, // A laser, missile, etc
            OBJ_CAMERA   = 6, // A camera to slew around with
            OBJ_POWERUP   = 7, // a powerup you can pick up
            OBJ_DEBRIS   = 8, // a piece of clutter
            OBJ_CNTRLCEN   = 9, // the control center
            OBJ_FLARE   = 10, // a flare
            OBJ_CLUTTER = 11, // misc objects
            OBJ_GHOST = 12, // what the player turns into when dead
            OBJ_LIGHT = 13, // a light source, & not used as an gameobject
            OBJ_COOP = 14, // a cooperative player object, main difference is rendering
            OBJ_MARKER = 15 // a map marker
        }
   }

    /* LIGHTING.H */
    public struct DeltaLightInfo
    {
        /// <summary>
        /// A ushort limits segment numbers to the range 0 to 65535.
        /// </summary>
        public ushort SegmentNumber; // was int
        public byte Side;
        public byte VertLight0;
        public byte VertLight1;
        public byte VertLight2;
        public byte VertLight3;
    }

    /* OBJECT.H */
    public struct EClipInfo
    {
        /// <summary>
        /// VClip is embedded by value, but copying this struct still shares its FrameIndices array.
        /// </summary>
        public VClipInfo VClip;
        public float TimeLeft;
        public int FrameCount;
        public int ChangingWallTexture;
        public int ChangingObjectTexture;
        public uint Flags;
        public int CritClip;
        public int DestBitmapNum;
        public int DestVClipNum;
        public int DestEClipNum;
        public float DestSize;
        public int SoundNum;
        public int SegmentNum;
        public int SideNum;
    }

    public struct JointListInfo
    {
        public int NumJoints;
        public int Offset;
    }

    public struct JointPos
    {
        public int JointNum;
        public short AnglePitch;
        public short AngleBank;
        public short AngleHeading;
    }

    public struct MatcenInfo
    {
        public uint Flags0;
        public uint Flags1;
        public float HitPoints;
        public float Interval;
        public ushort SegmentNumber;
        public int FuelCenterNum;
    }

    public struct PlayerShipInfo
    {
        public int ModelNum;
        public int ExplosionVClipNum;
        public float Mass;
        public float Drag;
        public float MaxThrust;
        public float ReverseThrust;
        public float Brakes;
        public float Wiggle;
        public float MaxRotThrust;
        /// <summary>
        /// Copying the struct shares this array, so changes made through one copy show in the
        /// other.
        /// </summary>
        public Vertex[] GunPoints;
    }

    public struct PolymodelInfo
    {
        public int NumModels;
        public int ModelDataSize;
        public int ModelDataMaybeGarbage;
        public Vertex Mins;
        public Vertex Maxs;
        /// <summary>
        /// These arrays are null in a default instance and must be allocated before use.
        /// </summary>
        public int[] SubmodelPtrs;
        public Vertex[] SubmodelOffsets;
        public Vertex[] SubmodelNormals;
        public Vertex[] SubmodelPoints;
        public float[] SubmodelRads;
        public int[] SubmodelParents;
        public Vertex[] SubmodelMins;
        public Vertex[] SubmodelMaxs;
        public float Rad;
        /// <summary>
        /// A byte caps the texture count at 255.
        /// </summary>
        public byte NumTextures;
        public int FirstTexture;
        public int SimplerModel;
        public byte[] ModelData;
    }

    public struct PowerupInfo
    {
        public int VClipNum;
        public int HitSound;
        public float Size;
        public float Light;
    }

    public struct ReactorInfo
    {
        public int ModelNum;
        public int NumGuns;
        public Vertex[] GunPoints;
        public Vertex[] GunDirections;
    }

    public struct RobotInfo
    {
        public int ModelNum;
        public int NumGuns;
        public Vertex[] GunPoints;
        public int[] GunSubmodels;
        public ushort Exp1VClipNum;
        public ushort Exp1SoundNum;
        public ushort Exp2VClipNum;
        public ushort Exp2SoundNum;
        public int WeaponType;
        public int WeaponType2;
        public int ContainsId;
        public byte ContainsCount;
        public byte ContainsProb;
        public int ContainsType;
        public byte Kamikaze;
        public int ScoreValue;
        public byte BadAss;
        public byte EnergyDrain;
        public float Lighting;
        public float Strength;
        public float Mass;
        public float Drag;
        /// <summary>
        /// The length of 5 matches NUM_DIFFICULTY_LEVELS, so these arrays take one entry per level,
        /// indexed 0 to 4.
        /// </summary>
        public float[] FieldOfView; // length of 5
        public float[] FiringWait; // length of 5
        public float[] FiringWait2; // length of 5
        public float[] TurnTime; // length of 5
        public float[] MaxSpeed; // length of 5
        public float[] CircleDistance; // length of 5
        public int[] RapidfireCount; // length of 5
        public int[] EvadeSpeed; // length of 5
        public byte CloakType;
        public byte AttackType;
        public byte BossFlag;
        public byte SeeSound;
        public byte AttackSound;
        public byte ClawSound;
        public byte TauntSound;
        public byte Companion;
        public byte SmartBlobs;
        public byte EnergyBlobs;
        public byte Thief;
        public byte Pursuit;
        public byte LightCast;
        public byte DeathRoll;
        public byte Flags;
        public byte DeathrollSound;
        public byte Glow;
        public byte Behavior;
        public int Aim;
        /// <summary>
        /// A reference type: it is null in a default instance and shared when the struct is copied.
        /// </summary>
        public System.Collections.Generic.List<JointListInfo> AnimStates;
    }

    /* SEGMENT.H */
    public struct SegmentSide
    {
        public int WallIndex;
        public int TmapNum;
        public int TmapNum2;
        public SegmentUVL[] UVLs;
    }

    public struct SegmentUVL
    {
        public float u;
        public float v;
        public float l;
    }

    /* LIGHTING.H */
    public struct StaticLightInfo
    {
        public ushort SegmentNumber;
        public byte Side;
        public int Count;
        public int Index;
    }

    /* TEXTURES.H */
    public struct TMapInfo
    {
        /* in d1, it's [ 'a', 'r', 'e', 'a', '_', 'h', '1', '6', 0 ] */
        public string D1Filename;
        /// <summary>
        /// The D1 name above is 8 characters plus its 0 terminator, 9 bytes, within FILENAME_LEN of
        /// 13.
        /// </summary>
        public byte Flags;
        public float Lighting;
        public float Damage;
        public int eClipNum;
        public int DestroyedIndex;
        public short SlideU;
        public short SlideV;
    }

    public struct TriggerInfo
    {
        public byte Type;
        public ushort Flags;
        public float Value;
        public float Time;
        public int LinkNum;
        public int NumLinks;
        /// <summary>
        /// Both arrays are null in a default instance.
        /// </summary>
        public int[] SegmentNumbers;
        public int[] Sides;
    }

    /* TYPES.H */
    public struct VClipInfo
    {
        public float PlayTime;
        public int NumFrames;
        public float FrameTime;
        public uint Flags;
        public int SoundNum;
        public int[] FrameIndices;
        public float LightValue;
    }

    /* from TYPES.H + GAMEMINE.H */
    public struct Vertex
    {
        /// <summary>
        /// A default Vertex is the origin, with all three components 0.
        /// </summary>
        public float x, y, z;
    }

    /* WALL.H */
    public struct WClipInfo
    {
        public float PlayTime;
        public int NumFrames;
        public int[] Frames;
        public int OpenSound;
        public int CloseSound;
        public ushort Flags;
        public string Filename;
    }

    public struct WallInfo
    {
        /// <summary>
        /// These are int here, while other records store segment numbers as ushort.
        /// </summary>
        public int Segnum; // seg
        public int Sidenum; // side
        public int LinkedWall; // linenum
        public int Trigger; // trigger
        public int ClipNum; // clip_num
        public int ControllingTrigger;
        public float HitPoints; // hps
        public byte State; /* wall state */
        public byte Type; /* type of wall: normal, blastable, door */
        public byte Flags; /* various flags */
        /// <summary>
        /// Since KEY_NONE is 1, a zero here does not mean KEY_NONE.
        /// </summary>
        public byte Keys; /* Which keys needed, if door is locked. */
        public byte CloakValue; /* If that wall is cloaked, the current cloaking value! */
    }

    /* WEAPON.H */
    public struct WeaponInfo
    {
        public int ModelNum;
        public int ModelNumInner;
        public int FlashVClip;
        public int RobotHitVClip;
        public int WallHitVClip;
        public int WeaponVClip;
        public int Children; // which weapon to create if I hit a wall?
        public ushort FlashSound;
        public ushort RobotHitSound;
        public ushort WallHitSound;
        public ushort Bitmap;
        public ushort Picture;
        public ushort HiresPicture;
        public byte RenderType;
        public byte Persistent; // Continues even after contact with player or wall? 0 = expires, 1 = continues.
        public byte FireCount; // how many bullets to fire each time cycle
        public byte AmmoUsage; // How many units of ammunition it uses each firing.
        public byte Destroyable; // Can you shoot this weapon?
        public byte Matter; // Is this a matter weapon? 1 is yes, 0 is no. Matter weapons are hindered by shields, energy are not.
        public byte Bounce; // 0 = do not bounce, 1 = bounce once, 2 = infinite bounce/roll
        public byte HomingFlag; // Set if this weapon is a homing weapon.
        public byte SpeedVar; // allowed variance in weapon speed. 0 = always his weapon_info.speed, 128 = hits weapon_info.speed * 1.0 to 1.5, 255 = hits speed * 1.0 to 2.0
        public byte Flags;
        public byte Flash; /* chance of having a flash */
        public byte AfterBurnerSize; /* Size of blobs in F1_0*5 units */
        public float EnergyUsage; // How much fuel is consumed to fire this weapon.
        public float FireWait; // Time until this weapon can be fired again.
        public float MultiDamageScale; // Scale damage by this amount when applying to player because of multiplayer.
        public float BlobSize; /* size of blobs for quad lasers */
        public float FlashSize; /* size of muzzle flash 0 = none, F1_0/2 = half size, etc */
        public float ImpactSize; /* size of impact explosion when weapon hits wall */
        public float Mass; // Mass of a particular weapon.  Thrust = FireWait * Mass * Speed.
        public float Drag; // Drag of a particular weapon.
        public float Thrust; // Rotational thrust.
        public float PoLengthToWidthRatio; /* Polygon model length-to-width ratio. 1.0 if not a polygon model. */
        public float Light; /* how bright the weapon is */
        public float Lifetime; // Maximum time the weapon can live.
        public float DamageRadius; // Blast radius from an exploding weapon.
        /// <summary>
        /// Both arrays are null in a default instance and must be allocated before indexing.
        /// </summary>
        public float[] Strength; // Damage a weapon does to something if it hits, at each of the skill levels.
        public float[] Speed; // Initial velocity of weapon - time zero thrust.
    }

    public enum WallType
    {
        WallTypesOPEN = Constants.WALL_OPEN,
    }

    public enum tmapInfoClFlags
    {
        Background = Constants.WCF_TMAP1,
    }
}
