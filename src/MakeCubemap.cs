/*
 * Renders the assigned camera's view into the cubemap once, on Awake.
 */
using UnityEngine;

public class MakeCubemap : MonoBehaviour
{
	public Camera SelfCamera;
	public Cubemap InCubemap;

	void Awake()
	{
		SelfCamera.RenderToCubemap(InCubemap);
	}
}
