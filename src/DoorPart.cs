using UnityEngine;

public class DoorPart : MonoBehaviour
{
    public DoorSliding m_parent_door;


	// Use this for initialization
	void Start ()
    {
        // The parent door is looked up on this object or above it; without one, collisions here do
        // nothing.
        m_parent_door = GetComponentInParent<DoorSliding>();
        if (m_parent_door == null)
        {
            Debug.LogError("Door parent not found");
        }
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    void OnCollisionEnter(Collision collision)
    {
        if (m_parent_door != null)
        {
            // Any collision opens the door, without the opener check that the door's own collision
            // handler applies.
            m_parent_door.OpenDoor();
        }
    }
}
