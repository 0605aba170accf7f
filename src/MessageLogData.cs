/*
 * Holds one on-screen log line: its text, current fade alpha and RRGGBB colour string.
 */
using UnityEngine;

public class MessageLogData
{
    public string Message;
    public float Alpha;
    public string HexColor;

    public MessageLogData(string InMessage, float InAlpha, string InHexColor)
    {
        Message = InMessage;
        Alpha = InAlpha;
        HexColor = InHexColor;
    }
}
