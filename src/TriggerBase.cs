using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of placed trigger entities; the level loader sets these from the trigger's properties.
/// </summary>
public class TriggerBase : MonoBehaviour
{
    public bool m_one_time;
    public float m_repeat_delay;
    public bool m_player_weapons;
    public Vector3 m_size;
    public List<GameObject> c_go_link = new List<GameObject>();
}
