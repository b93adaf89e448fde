/*
 * Runs the modal dialog where the player sets a camp name and picks one of ten portraits.
 * InitFromDefinition fills the name field, builds the portrait list, maps each name to its picture
 * component and highlights the current one. Portrait clicks come back through OnProfilePicChanged,
 * which moves the highlight and remembers the choice in _pictureUrl. Saving checks the name
 * locally and then sends name and portrait to the friend service, whose success handler shows a
 * confirmation, logs analytics and pushes the player's stats.
 */
using System;
using System.Collections.Generic;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using UnityEngine;

public class Component_NGUI_EditCampProfile : MonoBehaviour, IModalDialog
{
    public UIInput CampNameInput;
    public Component_NGUI_CampProfilePic[] ProfilePics;
    public GameObject ChangeLaterReminder;
    public GameObject CloseButton;

    /// <summary>
    /// Maps each portrait name to its component so the highlight can be moved by name.
    /// </summary>
    private Dictionary<string, Component_NGUI_CampProfilePic> urlToPictureDictionary;
    /// <summary>
    /// Name of the portrait currently selected, sent to the service on save.
    /// </summary>
    private string _pictureUrl;
    private Component_NGUI_UITransition _transition;

    void OnEnable()
    {
        _transition = GetComponent<Component_NGUI_UITransition>();
    }

    public void InitFromDefinition(ModalDialogDefinition definition)
    {
        ISocialModuleFriendService service = GGServices.GetFriendService();
        GGUserModel.Player model = service == null ? null : service.GetMyUserModel();
        // Without a user model the dialog is left unfilled.
        if (model == null) return;
        string campName = model.CampName;
        List<string> pictureUrlList = null;
        string pictureUrl = model.ProfilePicUrl;
        bool firstTimeOpenCampProfile = !service.HasCampProfileBeenSet();

        CampNameInput.defaultText = campName;
        CampNameInput.value = campName;
        CampNameInput.characterLimit = 16;
        if(string.IsNullOrEmpty(campName))
        {
            // Random.Range with ints excludes the upper bound, so the suffix has four digits, 1000
            // to 9999.
            int number = UnityEngine.Random.Range(1000, 10000);
            CampNameInput.defaultText = string.Format("{0} #{1}", ScriptLocalization.Script.Setting_Edit_Profile_Default_Name, number);
            CampNameInput.value = string.Format("{0} #{1}", ScriptLocalization.Script.Setting_Edit_Profile_Default_Name, number);
        }

        urlToPictureDictionary = new Dictionary<string, Component_NGUI_CampProfilePic>();

        // Load pictures
        if (pictureUrlList == null)
        {
            // The list holds Profile_picture_1 through Profile_picture_10, so ProfilePics needs at
            // least ten entries, in the same order.
            pictureUrlList = new List<string>();
            for(int i = 0; i < 10; i++)
            {
                pictureUrlList.Add(string.Format("Profile_picture_{0}", i + 1));
            }
        }

        for (int i = 0; i < pictureUrlList.Count; ++i)
        {
            // Dictionary.Add throws on a duplicate name, so each name may appear only once.
            urlToPictureDictionary.Add(pictureUrlList[i], ProfilePics[i]);
            ProfilePics[i].Init(pictureUrlList[i], OnProfilePicChanged);
            ProfilePics[i].SetIsActive(false);
        }

        // Select user picture
        if (!pictureUrlList.Contains(pictureUrl))
        {
            // A saved picture that is not in the list, such as an empty one, falls back to
            // Profile_picture_1.
            pictureUrl = pictureUrlList[0];
        }

        urlToPictureDictionary[pictureUrl].SetIsActive(true);
        // On the first visit the close button is hidden and a reminder shown, so the player has to
        // save a profile to leave.
        ChangeLaterReminder.SetActive(firstTimeOpenCampProfile);
        CloseButton.SetActive(!firstTimeOpenCampProfile);
        _pictureUrl = pictureUrl;
    }

    public void OnCampNameInputChange()
    {
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_TextEntryCharacter);

    }

    public void OnProfilePicChanged(string pictureUrl)
    {
        // The clicked picture has already highlighted itself, so only the old highlight needs
        // clearing; clicking the selected one leaves it highlighted.
        if(pictureUrl != _pictureUrl)
        {
            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_Profile_SelectPortrait);
            urlToPictureDictionary[_pictureUrl].SetIsActive(false);

            _pictureUrl = pictureUrl;

            urlToPictureDictionary[_pictureUrl].SetIsActive(true);
        }
    }

    public void OnCampProfileSaveClicked()
    {
        // Trimming and removing newlines mean a name of only spaces becomes empty and fails
        // validation.
        string newCampName = CampNameInput.value.Trim().Replace("\n", string.Empty);

        if (!IsValidCampName(newCampName))
        {
            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_Profile_ProfanityFound);
            PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(
                ScriptLocalization.Script.Setting_Edit_Profile_Title,
                ScriptLocalization.Script.String_Not_Valid,
                ScriptLocalization.Script.Button_Okay,
                true),
                PopupAdditionMode.STACK);
        }
        else
        {
            //Update camp profile
            GGServices.GetFriendService().SetProfileInfo(newCampName, _pictureUrl, _setProfileInfoSuccessHandler, _setProfileInfoErrorHandler);
        }
    }

    private bool IsValidCampName(string newCampName)
    {
        if (string.IsNullOrEmpty(newCampName))
		{
            return false;
        }
        // Spaces, dots and underscores are removed before the profanity check, so a spaced word
        // like "b a d" is checked as "bad".
        if (ProfanityCheck.IsProfane(newCampName.Replace(" ", string.Empty).Replace(".", string.Empty).Replace("_", string.Empty)))
        {
            return false;
        }
        // Names that look like web addresses are rejected.
        if (newCampName.StartsWith("www.") ||
            newCampName.Contains("://") ||
            newCampName.EndsWith(".com"))
        {
            return false;
        }
        return true;
    }
			
    private string GetBestLevelId()
    {
        if (Game.InWorld && Singleton<WorldMapManager>.Exists)
        {
            // In the world map the value is read live from the highest unlocked level; elsewhere
            // the cached user model supplies it.
            return Singleton<WorldMapManager>.Instance.GetHighestUnlockedLevel().m_levelID;
        }
        else
        {
            return GGServices.GetFriendService().GetMyUserModel().BestLevelId;
        }
    }

    private int GetCampScore()
    {
        if (Game.InAHomeArea)
        {
            return Game.Instance.CurrentLevel.Points;
        }
        else
        {
            if (!LevelDataManager.LevelData.ContainsKey(Level.HOME_LEVEL_ID))
            {
                GuiManager.ErrorMessage("Could not find level with ID: Level_Home");
                return 0;
            }
            LevelData levelDataHome = LevelDataManager.LevelData[Level.HOME_LEVEL_ID];
			// Missing home stats give a score of zero.
			return levelDataHome.HomeStats?.m_runningScore ?? 0;
        }
    }

    private void _setProfileInfoSuccessHandler()
    {
        // The confirmation replaces the current popup, and its button closes this dialog through
        // OnExitClicked.
        PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(
            ScriptLocalization.Script.Setting_Edit_Profile_Title,
            string.Format(ScriptLocalization.Script.Settings_Change_Confirmation, GGServices.GetFriendService().GetMyUserModel().CampName),
            ScriptLocalization.Script.Button_Okay,
            true,
            OnExitClicked,
            null),
            PopupAdditionMode.REPLACE);

        GGAnalyticsHelper.SendProfileEvent(CampNameInput.value);

        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_Profile_Save);

        // Update user stats
        GGServices.GetFriendService().SetUserStats(DrawnObject.GetCampDragonPower(), LevelDataManager.TotalHomeStarsEarned, GetCampScore(), Monster.GetTotalDragonsDiscovered(), GetBestLevelId(), () => {}, () => {});
    }

    private void _setProfileInfoErrorHandler()
    {
        // A generic error is shown while the backend is reachable, a connection error otherwise.
        string message = GGServices.GetGameBackendService().IsAvailable ? ScriptLocalization.Script.Friend_Generic_Error : ScriptLocalization.Get("Dialogs/Friends_Connection_Error");
        PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(
            string.Empty,
            message,
            ScriptLocalization.Script.Button_Okay,
            true), PopupAdditionMode.REPLACE);
    }

    public void OnExitClicked()
    {
        AudioManager.PlayDialogClosedSound();
        Hide();
    }

    private void Hide()
    {
        // The dialog can only be hidden through the transition found in OnEnable; without one,
        // closing plays the sound and nothing else.
        if(_transition != null)
        {
            _transition.Hide();
        }
    }
}
