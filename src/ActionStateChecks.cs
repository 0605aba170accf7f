/*
 * Pairs a boolean state with a log message, and lets a list of these pairs take new states by
 * position from a list of booleans.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActionStateChecks
{
    public bool State { get; set; }
    public string LogMessage { get; private set; }

    public ActionStateChecks(bool inState, string inLogMessage)
    {
        State = inState;
        LogMessage = inLogMessage;
    }
}

public class ActionStateItems
{
    public List<ActionStateChecks> items = new List<ActionStateChecks>();


    /// <summary>
    /// Assigns inItems[i] to items[i].State index by index; a count mismatch is only logged.
    /// </summary>
    public void UpdateItems(List<bool> inItems)
    {
        if (items.Count != inItems.Count)
            Debug.Log("Invalid inItem count!");
        for (int i = 0; i < items.Count; i++)
            items[i].State = inItems[i];

    }

}
