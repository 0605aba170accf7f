/*
 * Drives one plane tile in the selection list. SetValues fills its sprite, title, border and
 * discount badge, and it stores the border color so SetSelectedState can switch to a green
 * highlight and back. Clicking the tile plays a sound and selects the plane.
 */
using UnityEngine;

public class PlaneSelectIconDataHandler : MonoBehaviour
{
	public int PlaneID;

	public UISprite Border;
	public UISprite PlaneImage;
	public UILabel PlaneTitle;
	public GameObject DiscountOverlay;
	public UILabel DiscountLabel;

	private GameObject LinkedPlaneSelectObject;

	private Color StoredBorderColor;

	public void SetValues(int ID, Color BorderColor, string PlaneSpriteName, string PlaneName, bool IsDiscounted, GameObject PlaneSelectObject, bool IsUsable = true, int DiscountAmount = 0)
	{
		PlaneID = ID;
		Border.color = BorderColor;
		StoredBorderColor = BorderColor;
		PlaneImage.spriteName = PlaneSpriteName;
		PlaneTitle.text = PlaneName;
		// The badge shows only for a positive discount, though the label is always written; 15
		// gives "-15%". IsUsable set to false hides the whole tile.
		DiscountOverlay.SetActive(IsDiscounted && DiscountAmount > 0);
		DiscountLabel.text = "-" + DiscountAmount.ToString() + "%";
		LinkedPlaneSelectObject = PlaneSelectObject;
		gameObject.SetActive(IsUsable);
	}

	public void SetSelectedState(bool IsSelected)
	{
		Border.color = (IsSelected == true) ? new Color(0.352f, 1f, 0.47f) : StoredBorderColor;
	}

	private void OnClick()
	{
		SoundManager.Instance.PlaySound(SoundManager.SoundList.Click, 1, 1, false);
		PlaneManager.Instance.SelectPlane(PlaneID, true);
	}
}
