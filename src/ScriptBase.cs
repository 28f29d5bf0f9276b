using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of placed script entities; the level loader sets the delay and the linked objects.
/// </summary>
public class ScriptBase : MonoBehaviour
{
    public float delay;
    public List<GameObject> c_go_link = new List<GameObject>();
}
