// Stand-in for ProFlare's ProFlareBatch: the batch that draws the flares; nothing is drawn here.
using UnityEngine;

public class ProFlareBatch : MonoBehaviour
{
	/// <summary>Rebuilds the batch's flare list.</summary>
	public void ForceRefresh(bool force)
	{
	}
}
