/*
 * Looks up a named child of a GameObject, returning null when the object or the child is missing.
 */
using UnityEngine;

// Common utility functions for gameobjects
public static class GameObjectExtensions
{
	public static GameObject GetChildByName(this GameObject go, string name)
	{
		if (!go)
		{
			return null;
		}
		Transform t = go.transform.FindChild(name);
		if (!t)
		{
			return null;
		}
		return t.gameObject;
	}
}
