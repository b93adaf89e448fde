/*
 * Shows a cloud-save conflict popup that compares remote and local progress and app versions. Show
 * stores the mismatch data, fills every label from it and then plays the open transition, so the
 * mismatch must be non-null when Show is called. The close button hides the popup and drops the
 * mismatch. The keep-local button sends analytics and replaces this popup with the local-choice
 * popup carrying the same mismatch. It then drops the mismatch and refreshes the cloud settings
 * HUD button.
 */
using UnityEngine;
using BrataRen.MergeDragons.UI;
using BrataRen.MergeDragons;
using BrataRen.Framework.Core.App;

public class Modal_CloudSaveVersionIncompatible : MonoBehaviour {

    public UILabel                      m_label_dateTime;
    public UILabel                      m_label_remoteAppVersion;
    public UILabel                      m_label_localAppVersion;
    public UILabel                      m_label_starProgress_cloud;
    public UILabel                      m_label_starProgress_local;
    public UILabel                      m_label_dragonPowerProgress_cloud;
    public UILabel                      m_label_dragonPowerProgress_local;
    public UILabel                      m_label_save_cloudHeader;
    public UILabel                      m_label_save_localHeader;

    /// <summary>
    /// Fetched from the same object on the first Show; Hide before any Show would find it unset.
    /// </summary>
    private Component_NGUI_UITransition m_transitioner;
    private GGCloudSaveMismatch         mismatchData;

    #region Public interface

    /**
     * \brief Call this function to initiate showing of this popup dialog.
     */
    public void Show( GGCloudSaveMismatch mismatch )
    {
        // Save mismatch data.
        mismatchData = mismatch;

        // Set dynamic text.
        RefreshDynamicText();

        // If transitioner is not yet inited, do so now.
        if( m_transitioner == null )
        {
            m_transitioner = GetComponent< Component_NGUI_UITransition > ();
        }

        // Show the dialog.
        m_transitioner.Show();
    }

    /**
     * \brief Call this function to initiate closing the dialog transation.
     */
    public void Hide()
    {
        m_transitioner.Hide();
    }

    /**
     * \brief Used to refresh the values in the dynamic text fields.
     */
    void RefreshDynamicText()
    {
        int localStarCount = mismatchData.localMetadata.stars;
        int localDragonPowerCount = mismatchData.localMetadata.dragonPower;
        // The date and time come from the remote save only: day/month/four-digit year, and a
        // 24-hour hour without zero padding.
        string date = mismatchData.remoteMetadata.date.ToString("dd/MM/yyyy");
        string time = mismatchData.remoteMetadata.date.ToString("H:mm");
        int remoteStarCount = mismatchData.remoteMetadata.stars;
        int remoteDragonPowerCount = mismatchData.remoteMetadata.dragonPower;

        // The localized template's {DATE} and {TIME} placeholders are filled in two passes over
        // the same text.
        m_label_dateTime.text = I2.Loc.ScriptLocalization.Script.CloudSave_SaveFound_When.Replace("{DATE}", date);
        m_label_dateTime.text = m_label_dateTime.text.Replace("{TIME}", time);
        
        m_label_starProgress_cloud.text = I2.Loc.ScriptLocalization.Script.CloudSave_StarProgress.Replace("{STARCOUNT}", remoteStarCount.ToString());

        m_label_starProgress_local.text = I2.Loc.ScriptLocalization.Script.CloudSave_StarProgress.Replace("{STARCOUNT}", localStarCount.ToString());
        
        m_label_dragonPowerProgress_cloud.text = I2.Loc.ScriptLocalization.Script.CloudSave_DragonPowerProgress.Replace("{DPCOUNT}", remoteDragonPowerCount.ToString());
        
        m_label_dragonPowerProgress_local.text = I2.Loc.ScriptLocalization.Script.CloudSave_DragonPowerProgress.Replace("{DPCOUNT}", localDragonPowerCount.ToString());

        // Set save descriptor appendices based on which save is the furthest progressed.
        m_label_save_localHeader.text = I2.Loc.ScriptLocalization.Script.CurrentGame;
        m_label_save_cloudHeader.text = I2.Loc.ScriptLocalization.Script.CloudSave;

        // A save is marked as most progressed only when it leads in both stars and dragon power.
        // Local 40 stars and 900 power against remote 35 and 1000 marks neither, and so does any
        // tie.
        if( (localStarCount > remoteStarCount) && (localDragonPowerCount > remoteDragonPowerCount) )
        {
            m_label_save_localHeader.text = I2.Loc.ScriptLocalization.Script.CurrentGame + " " + I2.Loc.ScriptLocalization.Script.CloudSave_SaveFound_MostProgress;
        }
        else if( (remoteStarCount > localStarCount) && (remoteDragonPowerCount > localDragonPowerCount) )
        {
            m_label_save_cloudHeader.text = I2.Loc.ScriptLocalization.Script.CloudSave + " " + I2.Loc.ScriptLocalization.Script.CloudSave_SaveFound_MostProgress;
        }

        m_label_remoteAppVersion.text = string.Format ("{0}", mismatchData.remoteMetadata.appVersion);
        // The local version comes from the running app, not from the local metadata.
        m_label_localAppVersion.text = string.Format ("{0}", GGApp.AppVersion);
    }

    #endregion

    #region UI events

    /**
     * \bried Called when the close (X) button is pressed.
     */
    public void Event_ButtonPress_CloseX()
    {
        Hide();
        // Show must supply a new mismatch before the popup is reused, since the labels are built
        // from it.
        mismatchData = null;
    }

    /**
     * \brief Called if the Keep/Discard Local save button has been pressed.
     */
    public void Event_ButtonPress_KeepLocalSave()
    {
        GGAnalyticsHelper.SendCloudSaveEvent ("keep_current", "cloud_save_found", null);

        // REPLACE swaps this popup for the local-choice popup, which receives the mismatch before
        // it is cleared below.
        PopupManager.Show
            (
                new CloudSaveMismatchPopupDefinition(CloudSaveMismatchPopupDefinition.Type.LOCAL_CHOICE, mismatchData),
                PopupAdditionMode.REPLACE
            );

        mismatchData = null;
        Singleton< HUD_Button_CloudSettings >.Instance.RefreshVisualState();
    }

    #endregion
}
