/*
 * Relays collisions on a door's child collider to whichever parent door reference is set. Both
 * door kinds attach one to every collider under them in Start.
 */
using UnityEngine;

public class DoorAnimatingPart : MonoBehaviour
{
    public DoorAnimating parent_door;
    public DoorSliding parent_door_sliding;

    void OnCollisionEnter(Collision collision)
    {
        if (parent_door != null)
        {
            parent_door.OnCollisionEnter(collision);
        }

        if (parent_door_sliding != null)
        {
            parent_door_sliding.OnCollisionEnter(collision);
        }
    }
}
