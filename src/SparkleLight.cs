/*
 * Flickers the attached light by picking a new random intensity and range between the min and max
 * values every frame.
 */
using UnityEngine;

public class SparkleLight : MonoBehaviour
{
	public float m_intense_min = 0.5f;
	public float m_intense_max = 2.0f;
	public float m_range_min = 3.0f;
	public float m_range_max = 5.0f;
	
	private Light c_light;
	
	// Use this for initialization
	void Start () 
	{
		c_light = gameObject.GetComponent<Light>();
		
		if(c_light != null)
		{
			// A negative minimum turns off flicker for that property: the maximum is set once
			// here, and Update then leaves it as is.
			if(m_intense_min < 0f)
			{
				c_light.intensity = m_intense_max;
			}
			if(m_range_min < 0f)
			{
				c_light.range = m_range_max;
			}
		}
	}
	
	//Update the intensity and the range every frame.
	void Update () 
	{
		if(c_light != null)
		{
			if(m_intense_min >= 0f)
			{
				c_light.intensity = Random.Range(m_intense_min, m_intense_max);
			}
			if(m_range_min >= 0f)
			{
				c_light.range = Random.Range(m_range_min, m_range_max);
			}
		}
	}
}
