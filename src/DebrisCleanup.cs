using UnityEngine;

/// <summary>
/// On the debris container, which survives level loads: the debris of the old level is destroyed
/// when a new level has loaded.
/// </summary>
public class DebrisCleanup : MonoBehaviour
{
    void OnLevelWasLoaded(int level)
    {
        // The list includes the container itself, which is kept.
        foreach (Transform t in GetComponentsInChildren<Transform>(true))
        {
            if (t != transform)
            {
                Destroy(t.gameObject);
            }
        }
    }
}
