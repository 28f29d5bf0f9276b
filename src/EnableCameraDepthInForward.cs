using UnityEngine;

[RequireComponent(typeof(Camera))]
public class EnableCameraDepthInForward : MonoBehaviour
{
    void Start()
    {
		Set ();
	}
	
	/// <summary>
	/// Runs once from Start; a mode already set is left untouched, never overwritten.
	/// </summary>
	void Set()
	{
		// This will force camera depth rendering when using forward
		if (GetComponent<Camera>().depthTextureMode == DepthTextureMode.None)
        {
			GetComponent<Camera>().depthTextureMode = DepthTextureMode.Depth;
		}
	}
}
