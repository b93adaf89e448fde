/*
 * Polls the friend service for pending requests every five seconds while enabled. The pip is shown
 * with its count only when that count is above zero. UpdateUI is public, so callers can refresh
 * the pip right away.
 */
using System.Collections;
using UnityEngine;

public class Component_NGUI_FriendRequestCountPip : MonoBehaviour
{
    public GameObject FriendMessagePipContainer;
    public UILabel FriendMessagePipValueLabel;

    void OnEnable()
    {
        StartCoroutine(UpdateStatus());
    }

    IEnumerator UpdateStatus()
    {
        while (true)
        {
            // UpdateUI runs before the wait, so the pip is correct as soon as it is enabled.
            UpdateUI();
            yield return new WaitForSeconds(5f);
        }
    }

    public void UpdateUI()
    {
        int messageCount = BrataRen.MergeDragons.GGServices.GetFriendService().GetRequestCount();
        // Either field may be left unassigned.
        if (FriendMessagePipContainer != null)
        {
            FriendMessagePipContainer.SetActive(messageCount > 0);
        }
        if (FriendMessagePipValueLabel != null)
        {
            FriendMessagePipValueLabel.text = messageCount.ToString();
        }
    }

    void OnDisable()
    {
        // Disabling only the component would leave the loop running, and OnEnable would then start
        // a second one.
        StopAllCoroutines();
    }
}
