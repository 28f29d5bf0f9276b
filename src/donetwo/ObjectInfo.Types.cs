namespace donetwo
{
	public interface IMovementTypeInfo { }
	public interface IControlTypeInfo { }
	public interface IRenderTypeInfo { }

	public partial struct ObjectInfo
	{
		public enum RenderTypes
		{
			Polyobj = Constants.RT_POLYOBJ,
			/// <summary>
			/// Placed sprites are powerups, so they carry the powerup render type.
			/// </summary>
			RT_VCLIP = Constants.RT_POWERUP,
		}

		public enum Types
		{
			Robot = Constants.object_type_t.OBJ_ROBOT,
		}
	}
}
