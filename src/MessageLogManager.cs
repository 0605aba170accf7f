/*
 * Keeps up to four short messages and shows them in one UILabel, newest on top, each fading out.
 * AddMessage stores the text at full alpha with a hex colour chosen from its type. While the level
 * is in game, Update rebuilds the label text every quarter second or so, lowering each alpha and
 * dropping messages that reach zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class MessageLogManager : MonoBehaviour
{
    public static MessageLogManager Instance;

    public UILabel MessageLogLabel;

    /// <summary>
    /// Unscaled time gathered since the last fade step; it is also the time each alpha is lowered
    /// by.
    /// </summary>
    private float TimeSinceLastAlphaUpdate = 0f;

    public List<MessageLogData> Messages = new List<MessageLogData>();

    public enum MessageType
    {
        Normal,
        Warning,
        Critical,
        Success
    }

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Text equal to a listed message is ignored unless AllowDuplicates is set; once four are
    /// listed, the oldest is dropped before adding.
    /// </summary>
    public void AddMessage(string Message, MessageType Type, bool AllowDuplicates = false)
    {
        if(AllowDuplicates == false)
        {
            for(int i = 0; i < Messages.Count; i++)
            {
                if(Message == Messages[i].Message)
                    return;
            }
        }

        Color MessageColor = Color.white;
        switch(Type)
        {
            case MessageType.Normal:
                MessageColor = Color.white;
                break;
            case MessageType.Warning:
                MessageColor = Color.yellow;
                break;
            case MessageType.Critical:
                MessageColor = Color.red;
                break;
            case MessageType.Success:
                MessageColor = Color.green;
                break;
        }

        if(Messages.Count >= 4)
        {
            Messages.RemoveAt(0);
        }

        Messages.Add(new MessageLogData(Message , 1f, ColorToHex (MessageColor)));
    }

    /// <summary>
    /// The Color argument converts to Color32, so each channel becomes two hex digits; Color.red
    /// gives "FF0000".
    /// </summary>
    private string ColorToHex(Color32 RGB)
    {
        return RGB.r.ToString("X2") + RGB.g.ToString("X2") + RGB.b.ToString("X2");
    }

    /// <summary>
    /// Alpha 1 gives "FF" and 0.2 gives "33" (51).
    /// </summary>
    private string AlphaToHex(float Alpha)
    {
        return Mathf.RoundToInt(Alpha * 255f).ToString("X2");
    }

    void Update()
    {
        if (LevelManager.Instance.ActiveLevelState != LevelManager.PlayerLevelStates.Ingame)
            return;

        // Unscaled time keeps messages fading while the game's time scale is zero.
        TimeSinceLastAlphaUpdate += Time.unscaledDeltaTime;

        if (TimeSinceLastAlphaUpdate < 0.25f)
            return;

        string NewMessageLog = string.Empty;

        if(Messages.Count > 0)
        {
            // Walking from the end shows the newest message first and keeps RemoveAt from skipping
            // entries.
            for (int i = Messages.Count-1; i >= 0; i--)
            {
                // Alpha falls by 0.075 per second, floored at zero, so a new message lasts about
                // 13.3 seconds.
                Messages[i].Alpha = Messages[i].Alpha - TimeSinceLastAlphaUpdate * 0.075f <= 0 ? 0 : Messages[i].Alpha - TimeSinceLastAlphaUpdate * 0.075f;

                if (Messages[i].Alpha <= 0)
                {
                    Messages.RemoveAt(i);
                }
                else
                {
                    if (NewMessageLog != string.Empty)
                    {
                        NewMessageLog += "\n";
                    }
                    // The tag puts colour and alpha as eight hex digits before the text, and [-]
                    // ends it.
                    NewMessageLog += "[" + Messages[i].HexColor + AlphaToHex(Messages[i].Alpha) + "]" + Messages[i].Message + "[-]";
                }
            }

            MessageLogLabel.text = NewMessageLog;
        }
        else
        {
            // With no messages, the label is written only when it still shows old text.
            if(MessageLogLabel.text != NewMessageLog)
            {
                MessageLogLabel.text = NewMessageLog;
            }
        }

        TimeSinceLastAlphaUpdate = 0f;
    }
}
