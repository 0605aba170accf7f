// Stand-in for NGUI's UITable: lays out its children; nothing is drawn here, so they keep their places.
using UnityEngine;

public class UITable : MonoBehaviour
{
	public void Reposition()
	{
	}
}
