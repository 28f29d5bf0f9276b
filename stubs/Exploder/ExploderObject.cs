// Stand-in for Exploder's ExploderObject (mesh shattering): removes the active "Exploder"-tagged objects within Radius; no fragments are made.
using UnityEngine;

namespace Exploder
{
	public class FragmentOption
	{
		public bool UseGravity = true;
		public float MaxVelocity = 1000f;
		public float MaxAngularVelocity = 7f;
		public string Layer = "Default";
	}

	public class ExploderObject : MonoBehaviour
	{
		public float Radius = 10f;
		public float Force = 30f;
		public int TargetFragments = 30;
		public float FrameBudget = 15f;
		public bool ExplodeSelf = true;
		public bool HideSelf = true;
		public bool DestroyOriginalObject;
		public bool ExplodeFragments = true;
		public FragmentOption FragmentOptions = new FragmentOption();
		public DeactivateOptions m_DeactivateOptions = DeactivateOptions.Never;
		public float m_DeactivateTimeoutMin = 10f;
		public float m_DeactivateTimeoutMax = 10f;
		public FadeoutOptions m_FadeoutOptions = FadeoutOptions.None;

		/// <summary>
		/// Exploder shatters targets into pushed fragments; this stub only deactivates or destroys
		/// each tagged object within Radius, at once.
		/// </summary>
		public void Explode()
		{
			var center = transform.position;
			foreach(var go in GameObject.FindGameObjectsWithTag("Exploder")) {
				if(!go.activeInHierarchy || (!ExplodeSelf && go == gameObject)) continue;
				if((go.transform.position - center).sqrMagnitude > Radius * Radius) continue;
				if(DestroyOriginalObject) Destroy(go);
				else go.SetActive(false);
			}
		}
	}
}
