using UnityEngine;

namespace BrataRen.MergeDragons.BrataRen.Game.EggBank
{
	/// <summary>
	/// One egg of the egg bank's list. A tap opens an unopened egg into what the contents sheet
	/// rolls for it, and offers a decision egg's choice.
	/// </summary>
	public class Component_NGUI_EggBankSlot : MonoBehaviour
	{
		public Component_NGUI_DrawnObjectIcon Icon;
		public GGEggBankItemDefinition Egg { get; private set; }

		public void SetData(object data)
		{
			Egg = data as GGEggBankItemDefinition;
			if (Egg != null)
			{
				DrawnObject.CreateIcon_ForNGUI(Egg.Name, Icon, true);
			}
		}

		public void OnTapped()
		{
			if (Egg == null)
			{
				return;
			}
			if (GGEggBankItemDefinition.IsUnopened(Egg.Name))
			{
				GGEggBankManager.Open(Egg, GGDecisionEggManager.GetEggNameForSlot(EggContentSlot.Unopened));
			}
			else if (GGEggBankItemDefinition.IsDecision(Egg.Name))
			{
				Singleton<InLevel_UIEventHandler>.Instance.ShowDecisionEggSelection(Egg);
			}
		}
	}
}
