using System.Collections.Generic;

/// <summary>
/// A group of option buttons; with OnlyAllowOneActive exactly one of them is on (radio style).
/// </summary>
[System.Serializable]
public class OptionHandlerGroups
{
	public List<OptionsButtonHandler> OptionButtonHandlers = new List<OptionsButtonHandler>();
	public bool OnlyAllowOneActive;
}
