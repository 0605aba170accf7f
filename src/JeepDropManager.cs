using UnityEngine;

/// <summary>
/// Places a jeep at JeepSpawnPoint at the start of each flight and removes it when the level
/// ends.
/// </summary>
public class JeepDropManager : MonoBehaviour
{
	public static JeepDropManager Instance;

	public GameObject JeepPrefab;
	public Transform JeepSpawnPoint;

	private GameObject ActiveJeep;

	void Awake()
	{
		Instance = this;
	}

	public void SpawnJeep()
	{
		CleanupJeep();

		if (JeepPrefab != null && JeepSpawnPoint != null)
		{
			ActiveJeep = (GameObject)Instantiate(JeepPrefab, JeepSpawnPoint.position, JeepSpawnPoint.rotation);
		}
	}

	public void CleanupJeep()
	{
		if (ActiveJeep != null)
		{
			Destroy(ActiveJeep);
			ActiveJeep = null;
		}
	}
}
