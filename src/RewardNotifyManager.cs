/*
 * Shows reward popups one at a time. A request made while the popup is active is stored as a
 * QueuedRewards entry, and Close hides the popup and then shows the oldest stored entry, so
 * rewards appear in the order they were requested. Coin rewards show a gold icon, and discount
 * rewards show the plane sprite and discount text.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the arguments of one deferred SetValues call.
/// </summary>
public class QueuedRewards
{
    public RewardNotifyManager.RewardType QueuedRewardType;
    public string QueuedDescription;
    public string QueuedPlaneSpriteName;
    public string QueuedPlaneDiscount;

    public QueuedRewards(RewardNotifyManager.RewardType InQueuedRewardType, string InQueuedDescription, string InQueuedPlaneSpriteName, string InQueuedPlaneDiscount)
    {
        QueuedRewardType = InQueuedRewardType;
        QueuedDescription = InQueuedDescription;
        QueuedPlaneSpriteName = InQueuedPlaneSpriteName;
        QueuedPlaneDiscount = InQueuedPlaneDiscount;
    }
}

public class RewardNotifyManager : MonoBehaviour 
{
    public enum RewardType
    {
        Coins,
        Discount,
    }

    public static RewardNotifyManager Instance;

    public List<QueuedRewards> RewardNotificationQueue = new List<QueuedRewards>();

    public UILabel RewardQuickInfo;
    public GameObject GoldIcon;
    public GameObject PlaneIcon;
    public UISprite PlaneIconSprite;
    public UILabel PlaneIconDiscountLabel;
    public UILabel RewardDescription;
    public GameObject RewardNotificationContainer;

    void Awake()
    {
        Instance = this;
    }

    public void SetValues(RewardType SelectedRewardType, string Description, string PlaneSpriteName = "", string PlaneDiscount = "")
    {
        // Uses activeInHierarchy, so this is true only while the container and all its parents are
        // active.
        if (RewardNotificationContainer.activeInHierarchy == true)
        {
            RewardNotificationQueue.Add(new QueuedRewards(SelectedRewardType, Description, PlaneSpriteName, PlaneDiscount));
            return;
        }

        RewardNotificationContainer.SetActive(true);

        switch (SelectedRewardType)
        {
            case RewardType.Coins:
                RewardQuickInfo.text = "congratulations [c][FFFFFF]coins rewarded![-][/c]";
                GoldIcon.SetActive(true);
                PlaneIcon.SetActive(false);
                break;

            case RewardType.Discount:
                RewardQuickInfo.text = "congratulations [c][FFFFFF]discount rewarded![-][/c]";
                PlaneIconSprite.spriteName = PlaneSpriteName;
                PlaneIconDiscountLabel.text = PlaneDiscount;
                GoldIcon.SetActive(false);
                PlaneIcon.SetActive(true);
                break;
        }
        RewardDescription.text = Description;
    }

    public void Close()
    {
        // Hiding first is required, because SetValues would otherwise see the popup still active
        // and queue the entry again instead of showing it. The entry is removed only after it has
        // been shown.
        RewardNotificationContainer.SetActive(false);
        if (RewardNotificationQueue.Count > 0)
        {
            SetValues(RewardNotificationQueue[0].QueuedRewardType, RewardNotificationQueue[0].QueuedDescription, RewardNotificationQueue[0].QueuedPlaneSpriteName, RewardNotificationQueue[0].QueuedPlaneDiscount);
            RewardNotificationQueue.RemoveAt(0);
        }
    }
}
