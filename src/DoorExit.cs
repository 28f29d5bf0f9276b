/*
 * Ends the level when an object on the PLAYER layer collides with this exit. It first stops all
 * sounds and camera shakes and removes projectiles and effects, then hands control to
 * GameManager.GoToNextLevel.
 */
using UnityEngine;
using Overload;

public class DoorExit : MonoBehaviour
{

    // Use this for initialization
    void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

    void OnCollisionEnter(Collision collision)
    {
        GameObject other = collision.collider.gameObject;
        if (other != null && other.layer == (int)UnityObjectLayers.PLAYER)
        {
            Debug.Log("Exit the level!");
            GameManager.m_audio_layer.KillAllSounds();
            GameManager.m_shake_manager.KillAllShakes();
            GameManager.KillAllProjectilesAndEffects();
            GameManager.GoToNextLevel();
        }
    }
}
