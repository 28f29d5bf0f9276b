/// <summary>
/// Chooses how often the occlusion shadowmap for light shafts gets rebuilt.
/// </summary>
public enum LightShaftsShadowmapMode
{
	Dynamic, // Dynamic mode will regenerate shadowmap for occlusion mask every frame: This will be costly to the performance if you have many scene objects
	Static // Static mode will be optimised for static directional lights shafts with static objects and will only regenerate shadowmap when light direction changes
}
