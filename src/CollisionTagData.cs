/// <summary>
/// How many parts of a plane touch objects with one tag.
/// </summary>
[System.Serializable]
public class CollisionTagData
{
	public string TagName;
	public int TotalActive;

	public CollisionTagData(string InTagName, int InTotalActive)
	{
		TagName = InTagName;
		TotalActive = InTotalActive;
	}
}
