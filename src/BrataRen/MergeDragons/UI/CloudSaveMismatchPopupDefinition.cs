namespace BrataRen.MergeDragons.UI
{
	/// <summary>
	/// Opens one of the cloud save's mismatch popups with the mismatch it resolves.
	/// </summary>
	public class CloudSaveMismatchPopupDefinition : ModalDialogDefinition
	{
		public enum Type
		{
			VERSION_INCOMPATIBLE,
			LOCAL_CHOICE
		}

		public readonly GGCloudSaveMismatch Mismatch;

		public CloudSaveMismatchPopupDefinition(Type type, GGCloudSaveMismatch mismatch)
			: base(type == Type.LOCAL_CHOICE ? "Modal_CloudSaveUploadChoice" : "Modal_CloudSaveVersionIncompatible")
		{
			Mismatch = mismatch;
		}
	}
}
