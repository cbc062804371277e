/*
 * GameObject helpers: one returns an existing component or adds it, the other sets a layer on an
 * object and all its descendants, depth first.
 */
using UnityEngine;

internal static class GameObjectExtensions
{
	public static T AddOrGetComponent<T>(this GameObject obj) where T : Component
	{
		// Unity's overloaded null check also treats a destroyed object as null here.
		if (obj == null)
		{
			return null;
		}
		T val = obj.GetComponent<T>();
		if (val == null)
		{
			val = obj.AddComponent<T>();
		}
		return val;
	}

	public static void ChangeLayersRecursively(this GameObject obj, int layer)
	{
		obj.layer = layer;
		for (int i = 0; i < obj.transform.childCount; i++)
		{
			Transform child = obj.transform.GetChild(i);
			child.gameObject.ChangeLayersRecursively(layer);
		}
	}
}
