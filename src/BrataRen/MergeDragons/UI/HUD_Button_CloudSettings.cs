using UnityEngine;

namespace BrataRen.MergeDragons.UI
{
	/// <summary>
	/// The HUD's cloud save button: shows the cloud save's state, and a tap turns it on with the
	/// player's Facebook account or off. A save already in the cloud from another device is shown for
	/// the player to choose: one from a newer app version can't be loaded, any other can.
	/// </summary>
	public class HUD_Button_CloudSettings : MonoBehaviour
	{
		public UIButton cloudButton;
		public UILabel cloudLabel;

		/// <summary>
		/// The label follows the cloud save, which the start's sign-in may turn off or upload.
		/// </summary>
		void Update()
		{
			RefreshVisualState();
		}

		public void RefreshVisualState()
		{
			GGCloudSaveManager cloud = Game.Instance.CloudSaveManager;
			cloudLabel.text = !cloud.isActive ? "Cloud save: off" : cloud.isSyncing ? "Cloud save: saving" : cloud.didLastSyncFail ? "Cloud save: not saved yet" : "Cloud save: on";
		}

		public void Event_ButtonPress()
		{
			GGCloudSaveManager cloud = Game.Instance.CloudSaveManager;
			if (cloud.isActive)
			{
				cloud.Deactivate();
				RefreshVisualState();
				return;
			}
			string accessToken = GGServices.GetFacebookAdapter().GetCurrentAccessToken();
			if (accessToken == null)
			{
				GuiManager.ShowModal_1Button("Cloud save", "Log in with Facebook to keep your game in the cloud.");
				return;
			}
			cloud.Activate(accessToken, (result, mismatch) =>
			{
				if (result == GGCloudSaveManager.Result.Success)
				{
					GGSaveLoad.CloudSaveAll(_ => RefreshVisualState());
				}
				else if (result == GGCloudSaveManager.Result.Mismatch_Found)
				{
					showMismatch(mismatch);
				}
				else
				{
					GuiManager.ShowModal_1Button("Cloud save", "Cloud save could not be turned on. Try again later.");
				}
				RefreshVisualState();
			});
		}

		private void showMismatch(GGCloudSaveMismatch mismatch)
		{
			if (mismatch.remoteMetadata.IsFromNewerAppVersion())
			{
				PopupManager.Show(new CloudSaveMismatchPopupDefinition(CloudSaveMismatchPopupDefinition.Type.VERSION_INCOMPATIBLE, mismatch));
				FindObjectOfType<Modal_CloudSaveVersionIncompatible>().Show(mismatch);
				return;
			}
			GuiManager.ShowModal_2Button("Cloud save found", "A game saved in the cloud was found. Load it on this device, or keep the game on this device?", "Load", "Keep",
				() => Game.Instance.CloudSaveManager.ResolveMismatch(mismatch, GGCloudSaveMismatch.Action.LoadFromRemote, loaded =>
				{
					if (!loaded)
					{
						GuiManager.ShowModal_1Button("Cloud save", "The game in the cloud could not be loaded.");
					}
					else
					{
						// The upload tells the backend that this device holds the save now.
						GGSaveLoad.CloudSaveAll(null);
					}
					RefreshVisualState();
				}),
				() => PopupManager.Show(new CloudSaveMismatchPopupDefinition(CloudSaveMismatchPopupDefinition.Type.LOCAL_CHOICE, mismatch), PopupAdditionMode.REPLACE));
		}
	}
}
