using System.Collections.Generic;
using BrataRen.MergeDragons.Components;
using UnityEngine;

namespace BrataRen.MergeDragons.BrataRen.Game.EggBank
{
	/// <summary>
	/// The decision egg's three options, each showing what the egg would hatch into; a tap chooses
	/// one, and the dialog's OK then opens the egg as it.
	/// </summary>
	public class Component_NGUI_DecisionEggOptions : MonoBehaviour
	{
		public List<Component_NGUI_DrawnObjectIcon> Options;

		void OnEnable()
		{
			for (int i = 0; i < Options.Count; i++)
			{
				DrawnObject.CreateIcon_ForNGUI(GGDecisionEggManager.GetEgg(EggContentSlot.Decision1 + i), Options[i], true);
			}
		}

		public void SelectOption1()
		{
			select(EggContentSlot.Decision1);
		}

		public void SelectOption2()
		{
			select(EggContentSlot.Decision2);
		}

		public void SelectOption3()
		{
			select(EggContentSlot.Decision3);
		}

		private void select(EggContentSlot slot)
		{
			GGDecisionEggManager.Select(slot);
			Singleton<Modal_DecisionEgg>.Instance.ItemSelected();
		}
	}
}
