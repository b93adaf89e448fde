namespace BrataRen.MergeDragons
{
    /// <summary>
    /// Keys of the remote settings that the game reads from the settings store, with their
    /// defaults.
    /// </summary>
    public static class MDConsts
    {
        public const string LOOT_BOX_INFO_ENABLED_FIELD = "loot_box_info_enabled";
        public const string UPDATE_OPTIMISATION_ENABLED = "update_optimisation_enabled";
        public const string FRIENDS_NOTIFICATIONS_POLLING_INTERVAL_FIELD = "friends_notifications_polling_interval";
        public const int FRIENDS_NOTIFICATIONS_POLLING_INTERVAL_DEFAULT = 60;
        public const string FRIENDS_ENABLED_FIELD = "friends_enabled";
        public const bool FRIENDS_ENABLED_DEFAULT = true;
        public const string UPLOAD_CAMP_TO_NAKAMA = "upload_camp_to_nakama";
        public const string REPORTING_ENABLED = "reporting_enabled";

        /// <summary>
        /// Whether CRM requests use the user attributes kept on the server. Off unless set.
        /// </summary>
        public static bool crmUseServerAttributes = false;
    }
}
