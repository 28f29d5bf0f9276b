/*
 * Forwards a player trigger that stays inside this collider to whichever door reference is set.
 * Both door kinds create one of these in Start.
 */
using UnityEngine;
using Overload;

public class BasicTrigger : MonoBehaviour
{
    public DoorAnimating parent_door;
    public DoorSliding parent_door_sliding;

    void OnTriggerStay(Collider other)
    {
        // OnTriggerStay fires on every physics step while the overlap lasts, so OpenDoor keeps
        // being called and the door's stay-open countdown keeps restarting.
        if (other.gameObject.layer == (int)UnityObjectLayers.PLAYER_TRIGGER)
        {
            if (parent_door != null)
            {
                parent_door.OpenDoor();
            }
            if (parent_door_sliding != null)
            {
                parent_door_sliding.OpenDoor();
            }
        }
    }
}
