/*
 * Shows the pre-entry popup for the current event. It fills the title, coming-soon text, power
 * requirement and teaser image, then either shows a countdown with an okay button before the event
 * starts or hides the countdown and shows a play button. If there is no current event, nothing is
 * filled and the transition never opens. The affirmative button closes the popup and enters the
 * event only while it is live.
 */
using BrataRen.MergeDragons;
using I2.Loc;
using UnityEngine;

public class Modal_EventEntry : MonoBehaviour, BrataRen.MergeDragons.Components.IModalDialog
{
	public UILabel TitleLabel;

	public UILabel ButtonLabel;

	public UILabel TimeLabel;

	public GameObject TimeContainer;

	public UILabel EventDescription;

	public UITexture TeaserImage;

	public BrataRen.MergeDragons.Components.Component_NGUI_UITransition Transitioner;

	public UILabel EntryRequirementLabel;

	public void InitFromDefinition(ModalDialogDefinition definition)
	{
        var currentEvent = GGEventManager.GetCurrentEvent();
        // Returning before Transitioner.Show leaves the popup hidden.
        if (currentEvent == null)
		{
            return;
		}

        Transitioner.Show();

		TitleLabel.text = string.Format(ScriptLocalization.Script.Event_Title, currentEvent.EventName);
        
		EventDescription.text = string.Format(ScriptLocalization.Script.ComingSoon, currentEvent.EventName);
		// The requirement text is built from the event's dragon power threshold.
		EntryRequirementLabel.text = string.Format(ScriptLocalization.Script.Pre_Event_Popup_Requirements, currentEvent.GetDragonPowerThreshold());

		TeaserImage.mainTexture = currentEvent.GetEventTeaserTexture();

		// Only the not-started state shows the countdown. Every other state hides it and labels
		// the button for play.
		if (currentEvent.GetEventState() == EnumGGEventState.NOT_STARTED)
		{
			TimeContainer.SetActive(true);
			TimeLabel.text = GGEventDefinition.FormatTimeSpan(currentEvent.GetTimeUntilEventStarts());

			ButtonLabel.text = ScriptLocalization.Script.Button_Okay;
		}
		else
		{
            TimeContainer.SetActive(false);
			ButtonLabel.text = ScriptLocalization.Script.Level_Play;
		}
	}

	private void Hide()
	{
        Transitioner.Hide();
    }

    public void OnAffirmativeButtonClick()
	{
        Hide();
        // Once the event has started the button reads as play, and enters it.
        if (GGEventManager.GetCurrentEvent().GetEventState() == GGEventDefinition.EventState.Live)
        {
            GGEventManager.EnterEvent();
        }
    }

    public void OnCancelClick()
    {
        Hide();
    }
}
