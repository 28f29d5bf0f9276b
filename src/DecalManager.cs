/// <summary>
/// Decals of the current level: no code places any, so none are kept.
/// </summary>
public static class DecalManager
{
    /// <summary>
    /// Per-level reset, called at level start: no code places decals, so there is nothing to destroy.
    /// </summary>
    public static void Init()
    {
    }
}
