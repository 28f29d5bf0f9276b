using UnityEngine;

public class RotateEffect : MonoBehaviour {

	private float m_rotation = 0.0f;
	public float m_rotate_speed = 30.0f;
	
	private Transform c_transform;

	// Use this for initialization
	void Start () 
	{
		c_transform = gameObject.GetComponent<Transform>();
	}
	
	// Update is called once per frame
	void FixedUpdate () 
	{
		//calculate the current rotation
		m_rotation += m_rotate_speed * Time.fixedDeltaTime;
		
		//apply the rotation
		c_transform.localRotation = Quaternion.Euler(m_rotation, 0.0f, 0.0f);
	}
}
