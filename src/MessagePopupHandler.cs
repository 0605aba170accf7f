using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One-button message popup. A persistent message is never replaced: while one is shown, or when
/// the new message is persistent and a popup is open, the new message waits until Close. Other
/// messages replace the shown text.
/// </summary>
public class MessagePopupHandler : MonoBehaviour
{
	public static MessagePopupHandler Instance;

	public GameObject MessageContainer;
	public UILabel MessageTitleLabel;
	public UILabel MessageBodyLabel;
	public UILabel ButtonLabel;

	private bool IsShowingPersistent;
	private List<QueuedPopupMessages> QueuedMessages = new List<QueuedPopupMessages>();

	void Awake()
	{
		Instance = this;
	}

	public void SetValues(string title, string message, string buttonTitle, bool isPersistent)
	{
		if (MessageContainer.activeSelf && (isPersistent || IsShowingPersistent))
		{
			QueuedMessages.Add(new QueuedPopupMessages(title, message, buttonTitle, isPersistent));
			return;
		}

		MessageContainer.SetActive(true);
		MessageTitleLabel.text = title;
		MessageBodyLabel.text = message;
		ButtonLabel.text = buttonTitle;
		IsShowingPersistent = isPersistent;
	}

	/// <summary>
	/// Hides the popup, then shows the oldest waiting message, if any.
	/// </summary>
	public void Close()
	{
		MessageContainer.SetActive(false);
		IsShowingPersistent = false;
		if (QueuedMessages.Count > 0)
		{
			QueuedPopupMessages Next = QueuedMessages[0];
			QueuedMessages.RemoveAt(0);
			SetValues(Next.Title, Next.Message, Next.ButtonTitle, Next.IsPersistent);
		}
	}
}
