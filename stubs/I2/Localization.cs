// Stand-in for the I2 Localization plugin: terms are read from the plain table that ships with the
// game (Resources/I2Languages.tsv beside the program: a header "Key<TAB>language...", a language
// written "Name [code]" where its code isn't its name's first two letters, then one term a line).
// A term missing from the table shows its key; a term left empty in a language shows the first
// language's text. Not the plugin itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static List<string> languages;
        static List<string> codes;
        static Dictionary<string, string[]> terms;

        public static string TermsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources", "I2Languages.tsv");
        /// <summary>
        /// Setting a language here only stores its name: any string is accepted and no text already
        /// shown is translated again. The plugin's setter instead ignores a language its sources
        /// don't support and refreshes the localized objects. When the name is not in the table,
        /// GetTranslation reads the first language's column.
        /// </summary>
        public static string CurrentLanguage { get; set; } = "English";
        public static string CurrentLanguageCode
        {
            get { return GetLanguageCode(CurrentLanguage); }
            set { Load(); int i = codes.IndexOf(value); if (i >= 0) CurrentLanguage = languages[i]; }
        }

        /// <summary>The languages of the table, in its column order.</summary>
        public static List<string> GetAllLanguages() { Load(); return languages.ToList(); }

        public static string GetLanguageCode(string language)
        {
            Load();
            int i = languages.IndexOf(language);
            return i >= 0 ? codes[i] : language.Substring(0, 2).ToLowerInvariant();
        }

        public static string GetTranslation(string term)
        {
            Load();
            int index = languages.IndexOf(CurrentLanguage);
            if (index < 0) index = 0;
            if (term == null || !terms.TryGetValue(term, out var texts)) return term;
            string text = index < texts.Length && texts[index].Length > 0 ? texts[index] : texts.Length > 0 && texts[0].Length > 0 ? texts[0] : term;
            return text.Replace("\\n", "\n");
        }

        static void Load()
        {
            // The table is read once and kept in the static fields, so a change to TermsPath or to
            // the file after the first lookup is not seen.
            if (terms != null) return;
            var lines = File.ReadAllLines(TermsPath).Where(l => l.Length > 0).Select(l => l.Split('\t')).ToList();
            var header = lines[0].Skip(1).Select(h => h.Split(new[] { " [", "]" }, StringSplitOptions.RemoveEmptyEntries)).ToList();
            languages = header.Select(h => h[0]).ToList();
            codes = header.Select(h => h.Length > 1 ? h[1] : h[0].Substring(0, 2).ToLowerInvariant()).ToList();
            terms = lines.Skip(1).ToDictionary(l => l[0], l => l.Skip(1).ToArray());
        }
    }

    /// <summary>The terms that the game's scripts read by name.</summary>
    public static class ScriptLocalization
    {
        public static string Get(string term) { return LocalizationManager.GetTranslation(term); }

        public static class Dialogs
        {
            public static string Block_Report_Question { get { return Get("Dialogs/Block_Report_Question"); } }
            public static string Block_Reporting_User_Already_Reported { get { return Get("Dialogs/Block_Reporting_User_Already_Reported"); } }
            public static string Report_Detail_Placeholder { get { return Get("Dialogs/Report_Detail_Placeholder"); } }
            public static string Report_Empty_Field { get { return Get("Dialogs/Report_Empty_Field"); } }
            public static string Friends_Connection_Error { get { return Get("Dialogs/Friends_Connection_Error"); } }
            public static string Modal_RenameDragon_Header { get { return Get("Dialogs/Modal_RenameDragon_Header"); } }
            public static string Friend_Block_Button { get { return Get("Dialogs/Friend_Block_Button"); } }
            public static string Friend_Unblock_Button { get { return Get("Dialogs/Friend_Unblock_Button"); } }
            public static string Block_Desc { get { return Get("Dialogs/Block_Desc"); } }
            public static string Unblock_Report_Desc { get { return Get("Dialogs/Unblock_Report_Desc"); } }
            public static string Block_Question { get { return Get("Dialogs/Block_Question"); } }
            public static string Unblock_Question { get { return Get("Dialogs/Unblock_Question"); } }
            public static string Block_Desc2 { get { return Get("Dialogs/Block_Desc2"); } }
            public static string Unblock_Desc2 { get { return Get("Dialogs/Unblock_Desc2"); } }
            public static string Friend_Gift_Orb_Label { get { return Get("Dialogs/Friend_Gift_Orb_Label"); } }
            public static string Friend_Sent_Button { get { return Get("Dialogs/Friend_Sent_Button"); } }
            public static string Friend_Social_Dragon_Desc { get { return Get("Dialogs/Friend_Social_Dragon_Desc"); } }
            public static string Friend_Social_Dragon_Desc_Short_Daily { get { return Get("Dialogs/Friend_Social_Dragon_Desc_Short_Daily"); } }
        }

        public static class Script
        {
            public static string Report_Desc { get { return Get("Script/Report_Desc"); } }
            public static string Friend_Generic_Error { get { return Get("Script/Friend_Generic_Error"); } }
            public static string Button_Okay { get { return Get("Script/Button_Okay"); } }
            public static string MergeN { get { return Get("Script/MergeN"); } }
            public static string Dialog_ConfirmMerge_Body { get { return Get("Script/Dialog_ConfirmMerge_Body"); } }
            public static string Button_Merge { get { return Get("Script/Button_Merge"); } }
            public static string Button_Cancel { get { return Get("Script/Button_Cancel"); } }
            public static string ObjectLevelLabel_WithNumber { get { return Get("Script/ObjectLevelLabel_WithNumber"); } }
            public static string DragonPower { get { return Get("Script/DragonPower"); } }
            public static string CampActionsLabel { get { return Get("Script/CampActionsLabel"); } }
            public static string TotalDragonPower { get { return Get("Script/TotalDragonPower"); } }
            public static string DragonBook_Discoveries { get { return Get("Script/DragonBook_Discoveries"); } }
            public static string TapToSetName { get { return Get("Script/TapToSetName"); } }
            public static string FirstDragon_Header { get { return Get("Script/FirstDragon_Header"); } }
            public static string Dialog_Purcahase_Cancelled_Title { get { return Get("Script/Dialog_Purcahase_Cancelled_Title"); } }
            public static string Dialog_Purcahase_Declined_Title { get { return Get("Script/Dialog_Purcahase_Declined_Title"); } }
            public static string Dialog_Purcahase_NotAvailable_Body { get { return Get("Script/Dialog_Purcahase_NotAvailable_Body"); } }
            public static string Dialog_Purcahase_NotInitialized_Body { get { return Get("Script/Dialog_Purcahase_NotInitialized_Body"); } }
            public static string Dialog_Purcahase_Unavailable_Title { get { return Get("Script/Dialog_Purcahase_Unavailable_Title"); } }
            public static string Dialog_Purcahse_BillingNotReady_Body { get { return Get("Script/Dialog_Purcahse_BillingNotReady_Body"); } }
            public static string Dialog_Purcahse_Declined_Body { get { return Get("Script/Dialog_Purcahse_Declined_Body"); } }
            public static string Dialog_Purcahse_ErrorUnknown_Body { get { return Get("Script/Dialog_Purcahse_ErrorUnknown_Body"); } }
            public static string Dialog_Purcahse_StillPending_Body { get { return Get("Script/Dialog_Purcahse_StillPending_Body"); } }
            public static string Dialog_Purcahse_Unavailable_Body { get { return Get("Script/Dialog_Purcahse_Unavailable_Body"); } }
            public static string Dialog_Purcahse_UserCancelled_Body { get { return Get("Script/Dialog_Purcahse_UserCancelled_Body"); } }
            public static string Dialog_Purchase_Error { get { return Get("Script/Dialog_Purchase_Error"); } }
            public static string Dialog_Purchase_Incomplete_Title { get { return Get("Script/Dialog_Purchase_Incomplete_Title"); } }
            public static string CRM_Offer_One_Time { get { return Get("Script/CRM_Offer_One_Time"); } }
            public static string Dialog_Purchase_Fail_Title { get { return Get("Script/Dialog_Purchase_Fail_Title"); } }
            public static string SuccessExclamation { get { return Get("Script/SuccessExclamation"); } }
            public static string Button_OkayExclaim { get { return Get("Script/Button_OkayExclaim"); } }
            public static string Level_OrbRewardsLable { get { return Get("Script/Level_OrbRewardsLable"); } }
            public static string Event_Title { get { return Get("Script/Event_Title"); } }
            public static string ComingSoon { get { return Get("Script/ComingSoon"); } }
            public static string Pre_Event_Popup_Requirements { get { return Get("Script/Pre_Event_Popup_Requirements"); } }
            public static string Level_Play { get { return Get("Script/Level_Play"); } }
            public static string Thanksgiving_End_of_Event_Title { get { return Get("Script/Thanksgiving_End_of_Event_Title"); } }
            public static string Thanksgiving_End_of_Event_Offer1 { get { return Get("Script/Thanksgiving_End_of_Event_Offer1"); } }
            public static string Thanksgiving_End_of_Event_Offer2_Confirm_Exit { get { return Get("Script/Thanksgiving_End_of_Event_Offer2_Confirm_Exit"); } }
            public static string Event_Reward_Title { get { return Get("Script/Event_Reward_Title"); } }
            public static string Event_Reward_Description { get { return Get("Script/Event_Reward_Description"); } }
            public static string Thanksgiving_Event_Gacha_Title { get { return Get("Script/Thanksgiving_Event_Gacha_Title"); } }
            public static string XChances { get { return Get("Script/XChances"); } }
            public static string Time_Day_Plural { get { return Get("Script/Time_Day_Plural"); } }
            public static string Time_Hour_Plural { get { return Get("Script/Time_Hour_Plural"); } }
            public static string Time_Hour_Unit { get { return Get("Script/Time_Hour_Unit"); } }
            public static string Time_Minute_Plural { get { return Get("Script/Time_Minute_Plural"); } }
            public static string Time_Minute_Unit { get { return Get("Script/Time_Minute_Unit"); } }
            public static string Time_Second_Plural { get { return Get("Script/Time_Second_Plural"); } }
            public static string Time_Second_Unit { get { return Get("Script/Time_Second_Unit"); } }
            public static string Daily_Quest__Giver_UI_TimeLeft { get { return Get("Script/Daily_Quest__Giver_UI_TimeLeft"); } }
            public static string Discount_Off { get { return Get("Script/Discount_Off"); } }
            public static string Dialog_PurchaseFail_NoPurchaseMode_Title { get { return Get("Script/Dialog_PurchaseFail_NoPurchaseMode_Title"); } }
            public static string Dialog_PurchaseFail_NoPurchaseMode_Body { get { return Get("Script/Dialog_PurchaseFail_NoPurchaseMode_Body"); } }
            public static string Dialog_BoughtGems_Title { get { return Get("Script/Dialog_BoughtGems_Title"); } }
            public static string Dialog_BoughtGems_Body { get { return Get("Script/Dialog_BoughtGems_Body"); } }
            public static string CloudSave_SaveFound_When { get { return Get("Script/CloudSave_SaveFound_When"); } }
            public static string CloudSave_StarProgress { get { return Get("Script/CloudSave_StarProgress"); } }
            public static string CloudSave_DragonPowerProgress { get { return Get("Script/CloudSave_DragonPowerProgress"); } }
            public static string CurrentGame { get { return Get("Script/CurrentGame"); } }
            public static string CloudSave { get { return Get("Script/CloudSave"); } }
            public static string CloudSave_SaveFound_MostProgress { get { return Get("Script/CloudSave_SaveFound_MostProgress"); } }
            public static string Event_Camp_Side_Button_Before { get { return Get("Script/Event_Camp_Side_Button_Before"); } }
            public static string Friend_Social_Dragon_Come_Back { get { return Get("Script/Friend_Social_Dragon_Come_Back"); } }
            public static string Setting_Edit_Profile_Title { get { return Get("Script/Setting_Edit_Profile_Title"); } }
            public static string Setting_Edit_Profile_Default_Name { get { return Get("Script/Setting_Edit_Profile_Default_Name"); } }
            public static string String_Not_Valid { get { return Get("Script/String_Not_Valid"); } }
            public static string Settings_Change_Confirmation { get { return Get("Script/Settings_Change_Confirmation"); } }
            public static string Friend_Show { get { return Get("Script/Friend_Show"); } }
            public static string Friend_Hide { get { return Get("Script/Friend_Hide"); } }
            public static string Smart_Timed_Shop_Quantity_Left { get { return Get("Script/Smart_Timed_Shop_Quantity_Left"); } }
            public static string Friend_Social_Dragon_Title { get { return Get("Script/Friend_Social_Dragon_Title"); } }
            public static string Friend_Social_Dragon_Obtained { get { return Get("Script/Friend_Social_Dragon_Obtained"); } }
            public static string Chest_Room_Collect { get { return Get("Script/Chest_Room_Collect"); } }
            public static string Victory_Chest_Misc_5 { get { return Get("Script/Victory_Chest_Misc_5"); } }
            public static string Button_Disable { get { return Get("Script/Button_Disable"); } }
            public static string Button_Enable { get { return Get("Script/Button_Enable"); } }
            public static string On { get { return Get("Script/On"); } }
            public static string Off { get { return Get("Script/Off"); } }
            public static string NoPurchaseMode_CurrentSetting { get { return Get("Script/NoPurchaseMode_CurrentSetting"); } }
            public static string NoPurchaseMode_Enable { get { return Get("Script/NoPurchaseMode_Enable"); } }
            public static string NoPurchaseMode_Disable { get { return Get("Script/NoPurchaseMode_Disable"); } }
            public static string Dialog_NoPurchaseMode_Directions_Enable { get { return Get("Script/Dialog_NoPurchaseMode_Directions_Enable"); } }
            public static string Dialog_NoPurchaseMode_Directions_Disable { get { return Get("Script/Dialog_NoPurchaseMode_Directions_Disable"); } }
            public static string NoPurchaseMode_IncorrectCode { get { return Get("Script/NoPurchaseMode_IncorrectCode"); } }
            public static string Dialog_EnableNoPurchaseMode_Title { get { return Get("Script/Dialog_EnableNoPurchaseMode_Title"); } }
            public static string Dialog_EnableNoPurchaseMode_Body { get { return Get("Script/Dialog_EnableNoPurchaseMode_Body"); } }
            public static string Dialog_DisableNoPurchaseMode_Title { get { return Get("Script/Dialog_DisableNoPurchaseMode_Title"); } }
            public static string Dialog_DisableNoPurchaseMode_Body { get { return Get("Script/Dialog_DisableNoPurchaseMode_Body"); } }
            public static string Number_0 { get { return Get("Script/Number_0"); } }
            public static string Number_1 { get { return Get("Script/Number_1"); } }
            public static string Number_2 { get { return Get("Script/Number_2"); } }
            public static string Number_3 { get { return Get("Script/Number_3"); } }
            public static string Number_4 { get { return Get("Script/Number_4"); } }
            public static string Number_5 { get { return Get("Script/Number_5"); } }
            public static string Number_6 { get { return Get("Script/Number_6"); } }
            public static string Number_7 { get { return Get("Script/Number_7"); } }
            public static string Number_8 { get { return Get("Script/Number_8"); } }
            public static string Number_9 { get { return Get("Script/Number_9"); } }
            public static string Dialog_ConfirmPurchase_Header { get { return Get("Script/Dialog_ConfirmPurchase_Header"); } }
            public static string Dialog_ConfirmPurchase_Body { get { return Get("Script/Dialog_ConfirmPurchase_Body"); } }
            public static string EggBank_Modal_MysteryBody_A { get { return Get("Script/EggBank_Modal_MysteryBody_A"); } }
            public static string EggBank_Modal_MysteryBody_B { get { return Get("Script/EggBank_Modal_MysteryBody_B"); } }
            public static string ProgressionDupe_TimerLabel { get { return Get("Script/ProgressionDupe_TimerLabel"); } }
            public static string Expired { get { return Get("Script/Expired"); } }
            public static string ContentsPerished { get { return Get("Script/ContentsPerished"); } }
            public static string MenuItem_BonusItem { get { return Get("Script/MenuItem_BonusItem"); } }
            public static string MenuItem_BonusItems { get { return Get("Script/MenuItem_BonusItems"); } }
            public static string Dialog_SelectAReward_Title { get { return Get("Script/Dialog_SelectAReward_Title"); } }
            public static string Dialog_SelectAReward_Body { get { return Get("Script/Dialog_SelectAReward_Body"); } }
            public static string Rewards_Elite { get { return Get("Script/Rewards_Elite"); } }
            public static string Rewards_Exalted { get { return Get("Script/Rewards_Exalted"); } }
            public static string ObjectLevelLabel { get { return Get("Script/ObjectLevelLabel"); } }
            public static string Daily_Quest_Complete { get { return Get("Script/Daily_Quest_Complete"); } }
            public static string Daily_Quest__Giver_UI_YourHelp { get { return Get("Script/Daily_Quest__Giver_UI_YourHelp"); } }
            public static string Dialog_Rate_Success_Title { get { return Get("Script/Dialog_Rate_Success_Title"); } }
            public static string Dialog_Rate_Success_Body { get { return Get("Script/Dialog_Rate_Success_Body"); } }
            public static string Competition_Dec_2017_Leadeboard_Final_Results { get { return Get("Script/Competition_Dec_2017_Leadeboard_Final_Results"); } }
            public static string Competition_Dec_2017_Tier_Diamond { get { return Get("Script/Competition_Dec_2017_Tier_Diamond"); } }
            public static string Competition_Dec_2017_Tier_Platinum { get { return Get("Script/Competition_Dec_2017_Tier_Platinum"); } }
            public static string Competition_Dec_2017_Tier_Gold { get { return Get("Script/Competition_Dec_2017_Tier_Gold"); } }
            public static string Competition_Dec_2017_Tier_Silver { get { return Get("Script/Competition_Dec_2017_Tier_Silver"); } }
            public static string Competition_Dec_2017_Tier_Bronze { get { return Get("Script/Competition_Dec_2017_Tier_Bronze"); } }
        }
    }
}
