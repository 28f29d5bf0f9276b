/*
 * Fades sub-emitters by multiplying their start-color alpha by fade_speed each frame; at 0.99
 * alpha halves in about 69 frames.
 */
using UnityEngine;

public class ExplosionSubEmitterScale : MonoBehaviour {

	public ParticleSystem[] sub_emitters;
	public float fade_speed = 0.99f;

	void Start () {
	
	}
	
	void Update () 
	{
		for(int i = 0; i < sub_emitters.Length; i++)
		{
			Color c = sub_emitters[i].startColor;
			c.a *= fade_speed;
			sub_emitters[i].startColor = c;
		}
	}
}
