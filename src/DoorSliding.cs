/*
 * Runs the same closed, open and closing state machine as the animated door, but moves two door
 * halves directly instead of playing clips. Start wires the child colliders and a child trigger
 * sphere to OpenDoor. OpenDoor checks the lock and restarts the stay-open timer. Update counts the
 * timers down and then calls SlideDoor. SlideDoor moves m_openness toward 1 or 0 based only on the
 * open timer, then places each half along the door's right axis from that value.
 */
using Overload;
using UnityEngine;

/// <summary>
/// Automatically controlled doors whose two halves
/// slide apart when opened
/// </summary>
public class DoorSliding : DoorBase
{
    public enum DoorAnimState
    {
        CLOSED,
        OPEN,
        CLOSING,
        NUM
    }

    /// <summary>
    /// Both halves are set by world position every frame, so any other movement applied to them is
    /// overwritten.
    /// </summary>
    public Transform door_left;
    public Transform door_right;

    public Transform c_transform;

    /// <summary>
    /// World distance each half moves out from the door's centre, scaled by the eased openness.
    /// </summary>
    public float m_open_distance = 1.75f;
    public float m_door_stay_open_time = 5.0f;
    public float m_player_trigger_radius = 6f;

    /// <summary>
    /// Slide progress, from 0 for closed to 1 for fully open. It changes by at most 1 per second,
    /// so a full open or close takes one second.
    /// </summary>
    public float m_openness;
    float m_close_timer;
    DoorAnimState m_anim_state = DoorAnimState.CLOSED;
    float m_open_timer;

    // Use this for initialization
    void Start()
    {
        c_transform = GetComponent<Transform>();

        // Add a door collider component to all handles of the door object
        Collider[] door_colliders = GetComponentsInChildren<Collider>();
        foreach (Collider c in door_colliders)
        {
            // Uses the same relay part type as the animated door, here pointed at the sliding-door
            // reference.
            DoorAnimatingPart p = c.gameObject.AddComponent<DoorAnimatingPart>();
            p.parent_door_sliding = this;
        }

        GameObject obj_player_trigger = new GameObject("_player_trigger");
        obj_player_trigger.transform.position = c_transform.position;
        // Layer 2 ("Ignore Raycast") collides with PLAYER_TRIGGER: the only layer pair the code ignores is
        // ENEMIES/ENEMIES, and the default raycast mask leaves this trigger sphere out of ray tests.
        obj_player_trigger.layer = (int)UnityObjectLayers.BUILTIN_2;

        BasicTrigger b = obj_player_trigger.AddComponent<BasicTrigger>();
        b.parent_door_sliding = this;

        SphereCollider sc = obj_player_trigger.AddComponent<SphereCollider>();
        sc.radius = m_player_trigger_radius;
        sc.isTrigger = true;

        // Setting the parent after the position keeps the sphere at the door's centre and makes it
        // follow the door if the door moves.
        obj_player_trigger.transform.parent = c_transform;
    }

    // Update is called once per frame
    void Update()
    {
        // Same escape rule as the animated door: while the flag is set, an open door stays open.
        if (StateManager.m_must_escape) m_open_timer = 5.0f;

        m_open_timer = Mathf.Max(0.0f, m_open_timer - Time.deltaTime);
        m_close_timer = Mathf.Max(0f, m_close_timer - Time.deltaTime);

        switch (m_anim_state)
        {
            case DoorAnimState.OPEN:
                if (m_open_timer <= 0.0f)
                {
                    GameManager.m_audio_layer.PlayCuePos((int)SoundEffect.door_close, c_transform.position, 1f, 0.1f);
                    // Entering CLOSING only plays the sound and changes the state. The halves are
                    // already closing, because SlideDoor sees the open timer at zero.
                    m_anim_state = DoorAnimState.CLOSING;
                    m_close_timer = 1f;
                }
                break;
            case DoorAnimState.CLOSING:
                // The one-second CLOSING state matches the time m_openness needs to fall from 1 to
                // 0.
                if (m_close_timer <= 0f)
                {
                    m_anim_state = DoorAnimState.CLOSED;
                }
                break;
        }

        SlideDoor();
    }

    public void SlideDoor()
    {
        // Openness follows the open timer, not m_anim_state. A locked door whose timer was never
        // set therefore never moves.
        if (m_open_timer > 0.0f)
        {
            m_openness = Mathf.Min(1.0f, m_openness + Time.deltaTime);
        }
        else
        {
            m_openness = Mathf.Max(0.0f, m_openness - Time.deltaTime);
        }

        // The halves move in opposite directions along the door's right axis. Each is offset by
        // Mathfx.Hermite of the openness times m_open_distance, negated for the left half.
        door_left.position = c_transform.position + c_transform.right * (-Mathfx.Hermite(0.0f, 1.0f, m_openness) * m_open_distance);
        door_right.position = c_transform.position + c_transform.right * (Mathfx.Hermite(0.0f, 1.0f, m_openness) * m_open_distance);
    }

    public void OpenDoor()
    {
        if (GameManager.m_player_ship.m_unlock_level >= m_lock_type)
        {
            if (m_anim_state == DoorAnimState.CLOSED)
            {
                GameManager.m_audio_layer.PlayCuePos((int)SoundEffect.door_open, c_transform.position, 1f, 0.1f);
                m_anim_state = DoorAnimState.OPEN;
            }
            else if (m_anim_state == DoorAnimState.CLOSING)
            {
                // Switching from closing back to open plays no sound. With the timer set below,
                // SlideDoor starts pushing the halves apart from their current openness on the
                // next frame.
                m_anim_state = DoorAnimState.OPEN;
            }

            m_open_timer = m_door_stay_open_time;
        }
    }

    public void OnCollisionEnter(Collision collision)
    {
        GameObject other = collision.collider.gameObject;
        // Same rule as the animated door: any contact reopens a door that is not closed, and a
        // closed door opens only for objects RUtility accepts.
        if (RUtility.CanObjectOpenDoor(other) || (m_anim_state != DoorAnimState.CLOSED))
        {
            OpenDoor();
        }
    }
}
