using UnityEngine;

public class LightRotating : MonoBehaviour
{

	public float m_spin_speed = 30f;
	Vector3 rot_vec = new Vector3(0, 0, 0);
	
	// Use this for initialization
	void Start()
	{
	
	}
	
	// Update is called once per frame
	void Update()
	{
		// Spin is about the Y axis only; 30 degrees per second is one full turn every 12 seconds.
		rot_vec.y = (rot_vec.y + m_spin_speed * Time.deltaTime) % 360;	//modulo to keep the value in 0-360 range
		transform.rotation = Quaternion.Euler(rot_vec);
	}

}
