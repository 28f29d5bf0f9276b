/*
 * Yaw, pitch and roll amounts with a falloff time and type.
 */
using UnityEngine;

namespace Overload
{
	public class ShakeProps{
		public float falloff_time;
		public FallOffType falloff_type;
		public float yaw;
		public float pitch;
		public float roll;
	}
}
