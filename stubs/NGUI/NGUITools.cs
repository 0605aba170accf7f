// Stand-in for NGUI's NGUITools: adding a copy of a prefab under a parent.
using UnityEngine;

public static class NGUITools
{
	/// <summary>Clones the prefab under the parent with a reset local pose and the parent's layer.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		if (parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}
}
