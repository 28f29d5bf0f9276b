using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the decals placed in the current level.
/// </summary>
public static class DecalManager
{
    static List<GameObject> m_decals = new List<GameObject>();

    /// <summary>
    /// Per-level reset: decals left from an earlier level are destroyed and the list emptied.
    /// </summary>
    public static void Init()
    {
        foreach (GameObject go in m_decals)
        {
            if (go != null)
            {
                Object.Destroy(go);
            }
        }
        m_decals.Clear();
    }
}
