using UnityEngine;
using System;

namespace BrataRen.Framework.Services.GameBackend.Leaderboard
{
	/// <summary>
	/// Leaderboard names and GameSparks event keys. These strings must match the names configured
	/// on the backend exactly.
	/// </summary>
	public static class LeaderboardGBSModuleConsts
	{
        /// <summary>
        /// Leaderboard name for overall, global leaderboards that reset daily.
        /// </summary>
        public const String GS_LB_GLOBAL_OVERALL_RESET_DAILY = "global_overall_resetDaily";
        /// <summary>
        /// Leaderboard name for overall, global leaderboards that reset weekly.
        /// </summary>
        public const String GS_LB_GLOBAL_OVERALL_RESET_WEEKLY = "global_overall_resetWeekly";
        /// <summary>
        /// Leaderboard name for global leaderboards that show progress this week and resets weekly.
        /// </summary>
        public const String GS_LB_GLOBAL_WEEKLY_PROGRESS_RESET_WEEKLY = "global_weeklyProgress_resetWeekly";


        /// <summary>
        /// Leaderboard name for overall, local leaderboards that reset daily.
        /// </summary>
        public const String GS_LB_LOCAL_OVERALL_RESET_DAILY = "local_overall_resetDaily";
        /// <summary>
        /// Leaderboard name for overall, local leaderboards that reset weekly.
        /// </summary>
        public const String GS_LB_LOCAL_OVERALL_RESET_WEEKLY = "local_overall_resetWeekly";
        /// <summary>
        /// Leaderboard name for local leaderboards that show progress this week and resets weekly.
        /// </summary>
        public const String GS_LB_LOCAL_WEEKLY_PROGRESS_RESET_WEEKLY = "local_weeklyProgress_resetWeekly";

        /// <summary>
        /// Event short codes and attribute keys for GameSparks log-event requests and their
        /// responses. Renaming any of them breaks the contract with the backend.
        /// </summary>
        public static class GSEvent
		{
			public const String GET_LEADERBOARD = "getLeaderboard";
			public const String GET_LEADERBOARD__ATTR__LEADERBOARD_NAME = "leaderboardName";
			public const String GET_LEADERBOARD__ATTR__LEADERBOARD_INDEX = "leaderboardIndex";
			public const String GET_LEADERBOARD__ATTR__IS_AROUND_ME_LEADERBOARD = "isAroundMeLeaderboard";
			public const String GET_LEADERBOARD__ATTR__IS_SOCIAL = "isSocial";
			
			/// <summary>
			/// These keys are read from each leaderboard entry in the response. They are not sent
			/// as request attributes.
			/// </summary>
			public const String GET_LEADERBOARD__ATTR__IS_CURRENT_USER_KEY = "isCurrentUser";
			public const String GET_LEADERBOARD__ATTR__SCORE_KEY = "score";
			public const String GET_LEADERBOARD__ATTR__RANK_KEY = "rank";
			public const String GET_LEADERBOARD__ATTR__DISPLAY_NAME_KEY = "displayName";
			public const String GET_LEADERBOARD__ATTR__STATUS_ID_KEY = "statusID";
			public const String GET_LEADERBOARD__ATTR__SOCIAL_USER_DATA = "socialUserData";

            /// <summary>
            /// The "score" and "statusID" values match the getLeaderboard keys by value, but they
            /// are separate constants so each event can change alone.
            /// </summary>
            public const String SET_SCORE = "setScoreFromClient";
            public const String SET_SCORE__ATTR__SCORE_KEY = "score";
            public const String SET_SCORE__ATTR__STATUS_ID_KEY = "statusID";
            public const String SET_SCORE__ATTR__DISPLAY_NAME_KEY = "displayName";
            public const String SET_SCORE__ATTR__CUSTOM_DATA = "data";
		}
	}
}
