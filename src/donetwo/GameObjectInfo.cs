/*
 * Holds a level's game-side records: object, wall, trigger, matcen and light arrays, plus
 * control-center trigger segments and sides in fixed arrays of MAX_CONTROLCEN_LINKS beside a link
 * count.
 */
namespace donetwo
{
	public class GameObjectInfo
	{
		public string LevelName;
		
		public string[] PofNames;
		
		public int ControlCenterTriggerNumLinks;
		public int[] ControlCenterTriggerSegnum = new int[Constants.MAX_CONTROLCEN_LINKS];
		public int[] ControlCenterTriggerSide = new int[Constants.MAX_CONTROLCEN_LINKS];
		
		public ObjectInfo[] Objects;
		public WallInfo[] Walls;
		public TriggerInfo[] Triggers;
		//matcens
		public MatcenInfo[] Segments;
		public StaticLightInfo[] StaticLights; //> Static lighting info.
		public DeltaLightInfo[] DeltaLights;

	}
}
