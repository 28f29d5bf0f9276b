/*
 * Renders each reflection probe under this object once, on the first frame whose accumulated time
 * exceeds half a second.
 */
using UnityEngine;

public class RPRefresher : MonoBehaviour {

	public float timer = 0.0f;
	public bool refreshed = false;

	public void Update()
	{
		if(!refreshed && timer > 0.5f)
		{
			RefreshProbes();
			refreshed = true;
		}

		timer += Time.deltaTime;
	}

	public void RefreshProbes()
	{
		ReflectionProbe[] probes = gameObject.GetComponentsInChildren<ReflectionProbe>();

		foreach(ReflectionProbe rp in probes)
		{
			rp.RenderProbe();
		}
	}
}
