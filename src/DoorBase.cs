using UnityEngine;
using Overload;

/// <summary>
/// Base of the door behaviours; the level loader sets the lock from the placed door's properties.
/// </summary>
public class DoorBase : MonoBehaviour
{
    public DoorLock m_lock_type;
}
