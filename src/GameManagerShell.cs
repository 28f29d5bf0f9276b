/*
 * Placed in each scene so that exactly one GameManager is in use. On Start it either instantiates
 * the manager prefab at the origin or, if one already exists, re-binds the new level's objects
 * through AcquireGameObjects. Either way it then destroys its own object.
 */
using UnityEngine;

public class GameManagerShell : MonoBehaviour
{
    public GameObject m_game_manager;
    
    public void Start()
    {
        // If no game manager exists, create one
        if (GameManager.m_exists)
        {
            Debug.Log("Game Manager already exists");
            GameManager.AcquireGameObjects();
        }
        else
        {
            Debug.Log("Creating Game Manager");
            GameObject gm = (GameObject)(GameObject.Instantiate(m_game_manager));
            gm.transform.position = Vector3.zero;
            gm.transform.rotation = Quaternion.identity;
        }

        // Delete this
        Destroy(gameObject);
    }
}
