// Stand-in for NGUI's UICenterOnChild: nothing moves, so centring finishes at once.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public System.Action onFinished;

	public void CenterOn(Transform target)
	{
		if (onFinished != null)
			onFinished();
	}
}
