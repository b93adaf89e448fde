namespace BrataRen.MergeDragons.UI
{
	/// <summary>
	/// A popup about one live event the player has seen: its saved record.
	/// </summary>
	public class EventRewardPopupDefinition : ModalDialogDefinition
	{
		public readonly SaveData_Event EventSave;

		public EventRewardPopupDefinition(string popupName, SaveData_Event eventSave) : base(popupName)
		{
			EventSave = eventSave;
		}
	}
}
