using UnityEngine;

/// <summary>
/// On an explosion effect: the object whose shot made it, so damage it deals is credited to it.
/// </summary>
public class Explosion : MonoBehaviour
{
    public GameObject m_owner;
}
