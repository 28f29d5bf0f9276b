/*
 * Sets a random starting orientation once at startup, then gives the Rigidbody a random push and
 * spin whose sizes come from the min–max ranges, so the object drifts and tumbles on physics alone
 * afterwards.
 */
using UnityEngine;

public class DebrisFloating : MonoBehaviour {

    public float m_start_move_min = 5.0f;
    public float m_start_move_max = 15.0f;

    public float m_start_spin_min = 0.5f;
    public float m_start_spin_max = 2.5f;

    private Rigidbody c_rigidbody;

	// Use this for initialization
	void Start () {
        Vector3 euler = Random.onUnitSphere * Random.Range(0f, 360f);
        Vector3 spin = Random.onUnitSphere * Random.Range(m_start_spin_min, m_start_spin_max);
        Vector3 move = Random.onUnitSphere * Random.Range(m_start_move_min, m_start_move_max);
        transform.rotation = Quaternion.Euler(euler);

        c_rigidbody = GetComponent<Rigidbody>();

        if (c_rigidbody != null)
        {
            // Scaling by mass gives the same acceleration whatever the piece's mass.
            c_rigidbody.AddForce(move * c_rigidbody.mass);
            c_rigidbody.AddTorque(spin * c_rigidbody.mass);
        }
        else
        {
            Debug.LogError("You're trying to make floating debris out of an object with no Rigidbody");
        }
	}

	// Update is called once per frame
	void Update () {
        
	}
}
