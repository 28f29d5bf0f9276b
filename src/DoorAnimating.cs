/*
 * Drives a door whose opening and closing are Animator clips, using a small state machine with
 * closed, open and closing states. Start gives every child collider a forwarding part and spawns a
 * trigger sphere at the door. Bumping into the door and coming near it both lead to OpenDoor.
 * OpenDoor checks the player ship's unlock level against the lock type, plays the open clip or
 * reverses a closing one, and restarts the stay-open timer. Update counts that timer down, starts
 * the close clip when it runs out, and marks the door closed one second later.
 */
using Overload;
using UnityEngine;

//-----------------------------------------------------------
// Doors that use Animator transitions
//-----------------------------------------------------------
public class DoorAnimating : DoorBase
{
    public enum DoorAnimState
    {
        CLOSED,
        OPEN,
        CLOSING,
        NUM
    }

    /// <summary>
    /// Animator state names passed to Animator.Play by name, so the door's controller needs states
    /// with these names.
    /// </summary>
    public static string ANIM_OPEN = "door_open";
    public static string ANIM_CLOSE = "door_close";
    public static string ANIM_CLOSE_REV = "door_close_rev";

    public Animator c_anim;
    public Transform c_transform;

    /// <summary>
    /// Seconds the door stays open after the latest successful OpenDoor call. Each call while the
    /// door is open restarts the countdown.
    /// </summary>
    public float m_door_stay_open_time = 5.0f;
    public float m_player_trigger_radius = 6f;

    /// <summary>
    /// Counts down the one second that the CLOSING state lasts before the door counts as closed
    /// again.
    /// </summary>
    float m_close_timer;

    DoorAnimState m_anim_state = DoorAnimState.CLOSED;
    /// <summary>
    /// Time left before an open door starts closing. Update clamps it at zero.
    /// </summary>
    float m_open_timer;



	// Use this for initialization
	void Start()
    {
        // Anything set on these public fields in the inspector is replaced by the components found
        // on this object.
        c_transform = GetComponent<Transform>();
        c_anim = GetComponent<Animator>();

        // Add a door collider component to all handles of the door object
        Collider[] door_colliders = GetComponentsInChildren<Collider>();
        foreach (Collider c in door_colliders)
        {
            // Each child collider gets a relay part, so a collision with any of them reaches
            // OnCollisionEnter on this door.
            DoorAnimatingPart p = c.gameObject.AddComponent<DoorAnimatingPart>();
            p.parent_door = this;
        }

        // The sphere is placed at the door's start position and is not parented. Its BasicTrigger
        // calls OpenDoor while a player trigger stays within m_player_trigger_radius.
        GameObject obj_player_trigger = new GameObject("_player_trigger");
        obj_player_trigger.transform.position = c_transform.position;
        // Layer 2 ("Ignore Raycast") collides with PLAYER_TRIGGER: the only layer pair the code ignores is
        // ENEMIES/ENEMIES, and the default raycast mask leaves this trigger sphere out of ray tests.
        obj_player_trigger.layer = (int)UnityObjectLayers.BUILTIN_2;

        BasicTrigger b = obj_player_trigger.AddComponent<BasicTrigger>();
        b.parent_door = this;

        SphereCollider sc = obj_player_trigger.AddComponent<SphereCollider>();
        sc.radius = m_player_trigger_radius;
        sc.isTrigger = true;
    }
	
	// Update is called once per frame
	void Update()
    {
        // While StateManager.m_must_escape is set, the timer is pinned at five seconds every
        // frame, so an open door never starts closing. A closed door still needs an OpenDoor call
        // to open.
        if( StateManager.m_must_escape) m_open_timer = 5.0f;

        m_open_timer = Mathf.Max(0.0f, m_open_timer - Time.deltaTime);
        m_close_timer = Mathf.Max(0f, m_close_timer - Time.deltaTime);

        switch (m_anim_state)
        {
            case DoorAnimState.OPEN :
                if (m_open_timer <= 0.0f)
                {
                    GameManager.m_audio_layer.PlayCuePos((int)SoundEffect.door_close, c_transform.position, 1f, 0.1f);
                    c_anim.Play(ANIM_CLOSE);
                    m_anim_state = DoorAnimState.CLOSING;
                    // One second is allowed for the close clip. An OpenDoor call during that
                    // second reverses the clip instead of restarting the open clip.
                    m_close_timer = 1f;
                }
                break;
            case DoorAnimState.CLOSING :
                if (m_close_timer <= 0f)
                {
                    m_anim_state = DoorAnimState.CLOSED;
                }
                break;
        }
	}

    public void OpenDoor()
    {
        // A door whose m_lock_type is above the player ship's unlock level ignores every open
        // request, including ones from collisions and the trigger sphere.
        if (GameManager.m_player_ship.m_unlock_level >= m_lock_type)
        {
            if (m_anim_state == DoorAnimState.CLOSED)
            {
                GameManager.m_audio_layer.PlayCuePos((int)SoundEffect.door_open, c_transform.position, 1f, 0.1f);
                c_anim.Play(ANIM_OPEN);
                m_anim_state = DoorAnimState.OPEN;
            }
            else if (m_anim_state == DoorAnimState.CLOSING)
            {
                // Reopens from part way through the close. For example, a normalizedTime of 0.3 on
                // the closing clip starts ANIM_CLOSE_REV at 1 - 0.3 = 0.7. Clamp01 keeps times
                // past the clip's end inside 0 to 1.
                float closing_percent = 0.0f;
                AnimatorStateInfo anim_state_info = c_anim.GetCurrentAnimatorStateInfo(0);
                closing_percent = anim_state_info.normalizedTime;
                closing_percent = 1f - Mathf.Clamp01(closing_percent);
                c_anim.Play(ANIM_CLOSE_REV, 0, closing_percent);
                m_anim_state = DoorAnimState.OPEN;
            }

            // Runs on every call that passes the lock check, so an already open door just has its
            // countdown refreshed.
            m_open_timer = m_door_stay_open_time;
        }
    }

    public void OnCollisionEnter(Collision collision)
    {
        GameObject other = collision.collider.gameObject;
        // A door that is open or closing reopens on contact with anything. A closed door opens
        // only for objects that RUtility.CanObjectOpenDoor accepts.
        if (RUtility.CanObjectOpenDoor(other) || (m_anim_state != DoorAnimState.CLOSED))
        {
            OpenDoor();
        }
    }
}
