// Stand-ins for the camera image/light effects (SSAOPro, Smaa.SMAA, ScionEngine.ScionPostProcess, LightShafts): plain behaviours, no rendering.
using UnityEngine;

public class SSAOPro : MonoBehaviour { }

public class LightShafts : MonoBehaviour
{
	public static bool DISABLED;
}

namespace Smaa
{
	public class SMAA : MonoBehaviour { }
}

namespace ScionEngine
{
	public class ScionPostProcess : MonoBehaviour { }
}
