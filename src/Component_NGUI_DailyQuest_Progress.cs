/*
 * Shows daily quest progress: the requested item's icon, or a checkmark once complete, an "x/y"
 * label with a fill bar, and a give-now button. The button's pip count is the number of items that
 * can be handed over from camp.
 */
using UnityEngine;
using I2.Loc;

public class Component_NGUI_DailyQuest_Progress : MonoBehaviour
{
    public GameObject giveNowButton;
    public UILabel progressLabel;
    public UISprite progressSprite;

    public Component_NGUI_DrawnObjectIcon itemIcon;
    public GameObject doneCheckmark;

    public UILabel pipCount;

    /// <summary>
    /// Bar width at full progress; SetProgress scales it.
    /// </summary>
    public int initialProgressFillWidth;

    DrawnObject requestedItemIcon;

    public void SetItemIcon(string itemId)
    {
        if (Game.Instance.DailyQuestManager.IsCompleted())
        {
            ShowCheckmarkIcon();
        }
        else
        {
            this.requestedItemIcon = DrawnObject.CreateIcon_ForNGUI(itemId, this.itemIcon);
            // Turns off every 2D collider on the drawn icon so it isn't hit by 2D physics queries.
            Collider2D[] colliders = this.requestedItemIcon.gameObject.GetComponentsInChildren<Collider2D>();
            for (int i = 0; i < colliders.Length; i++)
            {
                colliders[i].enabled = false;
            }
            doneCheckmark.SetActive(false);
        }
    }

    public void SetProgress(int current, int requested)
    {
        // Completion shows only on exact equality; a count above requested still shows as "x/y".
        if (current == requested)
        {
            progressLabel.text = ScriptLocalization.Script.Daily_Quest_Complete;
            ShowCheckmarkIcon();
        }
        else
        {
            progressLabel.text = current + "/" + requested;
        }
        
        // For example, 3 of 5 with a full width of 200 gives floor(0.6 * 200) = 120.
        progressSprite.width = Mathf.FloorToInt((current / (float)requested) * initialProgressFillWidth);
    }

    public void ToggleGiveButton(bool isShown)
    {
        giveNowButton.SetActive(isShown);
        if (isShown)
        {
            // Capped by both what the camp holds and what the quest still needs; 4 in camp with 2
            // remaining shows 2.
            int availableItems = Mathf.Min(Game.Instance.DailyQuestManager.GetCountOfRequestedItemAvailableInCamp(), Game.Instance.DailyQuestManager.GetRemainingItemCount());
            pipCount.text = availableItems.ToString();
        }
    }

    public void OnClickGiveNow()
    {
        Game.Instance.DailyQuestManager.CollectAvailableItemsFromCamp();
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Kala_TapGiveButton, 1f);
    }

    private void ShowCheckmarkIcon()
    {
        // Destroys the drawn icon only when one exists and still verifies.
        if (requestedItemIcon != null && requestedItemIcon.Verify())
        {
            requestedItemIcon.DestroyDrawnObject_UI_Icon();
        }
        itemIcon.gameObject.SetActive(false);
        doneCheckmark.SetActive(true);
    }
}
