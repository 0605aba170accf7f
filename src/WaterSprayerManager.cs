using UnityEngine;

/// <summary>
/// The water plane's special: spraying drains the tank (WaterLevel 0 to 1) over SprayDuration
/// seconds and stops when it is empty; skimming water refills it. Below MinSprayAltitude over
/// ground the plane's special is locked.
/// </summary>
public class WaterSprayerManager : MonoBehaviour
{
	public static WaterSprayerManager Instance;

	public ParticleSystem WaterSprayEffect;
	public UILabel WaterLevelLabel;
	public int SprayerPlaneID = 2;
	public float SprayDuration = 20f;
	public float CollectRate = 0.1f;
	public int MinSprayAltitude = 200;

	public float WaterLevel = 1f;
	public bool HasLoggedOutOfWater { get; set; }

	private bool IsSpraying;

	void Awake()
	{
		Instance = this;
	}

	public void SetWaterSpray(bool State)
	{
		IsSpraying = State;

		if (WaterSprayEffect != null)
		{
			if (State)
			{
				WaterSprayEffect.Play(true);
			}
			else
			{
				WaterSprayEffect.Stop(true);
			}
		}
	}

	public void CollectWater(float Amount)
	{
		WaterLevel = Mathf.Clamp01(WaterLevel + Amount * CollectRate);
		HasLoggedOutOfWater = false;
	}

	void Update()
	{
		if (LevelManager.Instance.ActiveLevelState != LevelManager.PlayerLevelStates.Ingame || PlaneManager.Instance.CurrentPlane != SprayerPlaneID)
		{
			return;
		}

		FlightHandler Handler = FlightManager.Instance.FlightHandlerList[SprayerPlaneID];

		if (IsSpraying)
		{
			WaterLevel = Mathf.Clamp01(WaterLevel - Time.deltaTime / SprayDuration);

			if (WaterLevel <= 0)
			{
				Handler.ToggleSpecial(false);
				SetWaterSpray(false);

				if (!HasLoggedOutOfWater)
				{
					HasLoggedOutOfWater = true;
					MessageLogManager.Instance.AddMessage("Out of water! Skim across water to refill the tank.", MessageLogManager.MessageType.Warning);
				}

				MenuScreenManager.Instance.UpdateButtonStateHandlers();
			}
		}

		// Spraying is stopped before locking, as ToggleSpecial ignores a locked special.
		bool Locked = !FlightManager.Instance.IsOverWater && FlightManager.Instance.GetPublicAltitude() < MinSprayAltitude;

		if (Locked != Handler.SpecialLocked)
		{
			if (Locked)
			{
				Handler.ToggleSpecial(false);
			}

			Handler.SpecialLocked = Locked;
			MenuScreenManager.Instance.UpdateButtonStateHandlers();
		}

		if (WaterLevelLabel != null)
		{
			WaterLevelLabel.text = "Water: " + Mathf.RoundToInt(WaterLevel * 100) + "%";
		}
	}
}
