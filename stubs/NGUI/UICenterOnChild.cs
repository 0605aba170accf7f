// Stand-in for NGUI's UICenterOnChild: remembers the child a scroll view is centred on; nothing moves, so centring finishes at once.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public GameObject centeredObject;

	/// <summary>Called when the centring has finished (set up in the scene).</summary>
	public System.Action onFinished;

	/// <summary>Centres the scroll view on the target.</summary>
	public void CenterOn(Transform target)
	{
		centeredObject = target != null ? target.gameObject : null;
		if (onFinished != null)
			onFinished();
	}
}
