/*
 * Shows the decision-egg selection modal. Show draws the header icon, hides the confirm button and
 * plays the open transition and a celebration sound. ItemSelected reveals the confirm button.
 * OnConfirmClick closes the selection and plays the confirm sound only when
 * GGDecisionEggManager.Submit returns true.
 */
using UnityEngine;
using BrataRen.Framework.Core.EventSystem;
using BrataRen.MergeDragons.BrataRen.Achievements;
using BrataRen.MergeDragons.BrataRen.Game.Economy;
using BrataRen.MergeDragons.BrataRen.Game.EggBank;

namespace BrataRen.MergeDragons.Components
{
	public class Modal_DecisionEgg : Singleton< Modal_DecisionEgg >
	{
		public GameObject OkayButton;
		public Component_NGUI_UITransition Transition;
		public Component_NGUI_DrawnObjectIcon HeaderIcon;

		public void Show()
		{
			// The icon is created on the first Show only; later shows reuse it.
			if (!HeaderIcon.HasDrawnObject)
			{
				DrawnObject.CreateIcon_ForNGUI("JeweledEggDecision", HeaderIcon, true);
			}
			OkayButton.SetActive(false);
			Transition.Show();
			Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_MediumCelebration_4);
		}

		public void OnConfirmClick()
		{
			if (GGDecisionEggManager.Submit())
			{
				Singleton<InLevel_UIEventHandler>.Instance.HideDecisionEggSelection();
				Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.ConfirmEggDecision);
			}
		}

		public void ItemSelected()
		{
			OkayButton.SetActive(true);
		}

		public void Hide()
		{
			Transition.Hide();
		}


	}
}
