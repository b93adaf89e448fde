using BrataRen.Framework.Services.Velvinex;

namespace BrataRen.MergeDragons.UI
{
	/// <summary>
	/// Holds the state data shown in the ban dialog.
	/// </summary>
	public class ModalBanReceivedDefinition : ModalDialogDefinition
	{
		public readonly UserStateData userStateData;

		public ModalBanReceivedDefinition(UserStateData userStateData) : base("Modal_BanReceived")
		{
			this.userStateData = userStateData;
		}
	}
}
