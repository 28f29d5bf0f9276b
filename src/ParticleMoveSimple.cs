using UnityEngine;

public class ParticleMoveSimple : MonoBehaviour {

	private Transform c_transform;
	public Vector3 move_speed = Vector3.zero;

	// Use this for initialization
	void Start () 
	{
		c_transform = gameObject.GetComponent<Transform>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Scaled by deltaTime so move_speed is in units per second.
		c_transform.position += move_speed * Time.deltaTime;
	}
}
