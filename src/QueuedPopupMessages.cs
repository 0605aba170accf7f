/// <summary>
/// Holds one message waiting for the message popup.
/// </summary>
public class QueuedPopupMessages
{
	public string Title;
	public string Message;
	public string ButtonTitle;
	public bool IsPersistent;

	public QueuedPopupMessages(string InTitle, string InMessage, string InButtonTitle, bool InIsPersistent)
	{
		Title = InTitle;
		Message = InMessage;
		ButtonTitle = InButtonTitle;
		IsPersistent = InIsPersistent;
	}
}
