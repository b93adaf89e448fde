using UnityEngine;
using System;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;

/// <summary>
/// Popup shown on a cloud save mismatch. The player either keeps the local save and disconnects, or
/// uploads the local save over the remote one.
/// </summary>
public class Modal_CloudSaveUploadChoice : MonoBehaviour, BrataRen.MergeDragons.Components.IModalDialog {

    Component_NGUI_UITransition		_transitioner;
    GGCloudSaveMismatch				_mismatchData;

    public void InitFromDefinition(ModalDialogDefinition definition)
    {
        // If transitioner is not yet inited, do so now.
        if( _transitioner == null )
        {
            _transitioner = GetComponent< Component_NGUI_UITransition > ();
        }

        // Show the dialog.
        _transitioner.Show();

        // Init mismatch data.
        _mismatchData = (definition as CloudSaveMismatchPopupDefinition)?.Mismatch;
    }

    #region public interface calls

    /// <summary>
    /// Only valid after InitFromDefinition, because that is where _transitioner is first fetched.
    /// </summary>
    public void Hide()
    {
        _transitioner.Hide();
    }

    #endregion

    #region UI events

    /**
     * \brief Called when the close "X" button is pressed.
     */
    public void Event_ButtonPress_CloseX()
    {
        Hide();
    }

    /**
     * \brief Called when the Keep Local Save button is pressed.
     * \note Disables the cloud save and sets the save source to local.
     */
    public void Event_ButtonPress_KeepLocal()
    {
        // Hide the popup.
        Hide ();
        // Analytics is sent before resolving, so the event is recorded even if resolving throws.
        GGAnalyticsHelper.SendCloudSaveEvent ("dont_upload", "cloud_upload_choice", null);

        // Disable cloud save.
        Game.Instance.CloudSaveManager.ResolveMismatch(_mismatchData, GGCloudSaveMismatch.Action.KeepLocalAndDisconnect, null);
        // Cleared after resolving so the same mismatch cannot be resolved twice from this popup.
        _mismatchData = null;
        // The cloud button state depends on whether cloud save is still active, so it is refreshed
        // after the mismatch is resolved.
        Singleton< HUD_Button_CloudSettings >.Instance.RefreshVisualState();
    }

    /**
     * \brief Called when the Upload Local Save button is pressed.
     * \note Sets the source save data to local then initiates an upload.
     */
    public void Event_ButtonPress_Upload()
    {
        GGAnalyticsHelper.SendCloudSaveEvent ("upload_save", "cloud_upload_choice", null);
        // Show a confirmation dialog.
        string  title       = "Upload";
        string  message     = "Your current game will be now be uploaded to the cloud.";
        string  okMessage   = "Upload Now";

        // REPLACE swaps this popup for the confirmation. Cancelling it only logs analytics and
        // does not reopen this popup.
        PopupManager.Show
        (
            ModalGeneric2ButtonDefinition.Presets.Simple2Button(title, message, okMessage, I2.Loc.ScriptLocalization.Script.Button_Cancel, Event_InitiateUploadNow, null, Event_UploadConfirmation_DialogCancelled),
            PopupAdditionMode.REPLACE
        );
    }

    /**
     * \brief Called if popup is cancelled without making a selection.
     */
    void Event_UploadConfirmation_DialogCancelled()
    {
        GGAnalyticsHelper.SendCloudSaveEvent ("upload_save_cancel", "cloud_upload_choice", null);
    }


    /**
     * \brief Called after the upload confirmation popup dialog has been dismissed.
     * \note Initiates an upload to the cloud.
     */
    public void Event_InitiateUploadNow()
    {
        GGAnalyticsHelper.SendCloudSaveEvent ("upload_save_confirm", "cloud_upload_choice", null);

        // The local save overrides the remote one only when the Facebook link is hijacked.
        // Otherwise cloud save is deactivated and the failure popup is shown.
        GGServices.GetFriendService().HijackFacebookLink(
            (hijacked) => {
                if(hijacked){
                    // _mismatchData is read when this callback runs, not when the button is
                    // pressed. A Keep Local press in between would have set it to null.
                    Game.Instance.CloudSaveManager.ResolveMismatch(_mismatchData, GGCloudSaveMismatch.Action.OverrideRemoteWithLocal, 
                        (success) => {
                            if(success)
                            {
                                Event_UploadSuccessful();
                            } else {
                                Event_UploadFailed();
                            }
                         
                        });
                } else {
                    Game.Instance.CloudSaveManager.Deactivate();
                    Event_UploadFailed();
                }
            });
    }

    /**
     * \brief Called if an upload has been succesfully completed.
     */
    public void Event_UploadSuccessful()
    {
        string	title	= "Success!";
        string	message	= "Your current game is now in the cloud and available for playing on other devices.";

        // REPLACE puts the result popup in place of whatever popup is current at that moment.
        PopupManager.Show
            (
                ModalGeneric1ButtonDefinition.Presets.Simple1Button(title, message),
                PopupAdditionMode.REPLACE
            );

        Singleton< HUD_Button_CloudSettings >.Instance.RefreshVisualState();
    }

    /**
     * \brief Called if the upload was not sucessful.
     */
    public void Event_UploadFailed()
    {
        string	title	= "Whoops!";
        string	message	= "Upload failed for some reason. Cloud save will not be used for now. Try again later.";

        PopupManager.Show
        (
            ModalGeneric1ButtonDefinition.Presets.Simple1Button(title, message),
            PopupAdditionMode.REPLACE
        );

        Singleton< HUD_Button_CloudSettings >.Instance.RefreshVisualState();
    }


    #endregion
}
