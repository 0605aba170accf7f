using UnityEngine;

/// <summary>
/// Folds the gear by turning it FoldAngle degrees around its local FoldAxis over FoldTime
/// seconds, and back down again; a broken gear no longer moves.
/// </summary>
public class LandingGearHandler : MonoBehaviour
{
	public Vector3 FoldAxis = Vector3.right;
	public float FoldAngle = 90f;
	public float FoldTime = 1f;

	private Quaternion DefaultLocalRot;
	private bool HasDefaultLocalRot;
	private float FoldAmount;
	private bool IsFolded;
	private bool IsBroken;

	/// <summary>
	/// The rest pose is taken on the first call, when PartData has just set the part's default.
	/// </summary>
	public void ResetLandingGear()
	{
		CaptureDefaultLocalRot();
		IsBroken = false;
		IsFolded = false;
		FoldAmount = 0f;
		transform.localRotation = DefaultLocalRot;
	}

	public void FoldLandingGear()
	{
		IsFolded = true;
	}

	public void UnFoldLandingGear()
	{
		IsFolded = false;
	}

	public void PartBroken()
	{
		IsBroken = true;
	}

	void Update()
	{
		float Target = IsFolded ? 1f : 0f;

		if (IsBroken || FoldAmount == Target)
		{
			return;
		}

		CaptureDefaultLocalRot();
		FoldAmount = Mathf.Clamp01(FoldAmount + (IsFolded ? 1f : -1f) * Time.deltaTime / FoldTime);
		transform.localRotation = DefaultLocalRot * Quaternion.Euler(FoldAxis * (FoldAngle * FoldAmount));
	}

	private void CaptureDefaultLocalRot()
	{
		if (!HasDefaultLocalRot)
		{
			DefaultLocalRot = transform.localRotation;
			HasDefaultLocalRot = true;
		}
	}
}
