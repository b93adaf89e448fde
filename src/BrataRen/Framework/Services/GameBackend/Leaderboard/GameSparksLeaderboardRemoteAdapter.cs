using System;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using BrataRen.Framework.Services.GameBackend.Social;
using GameSparks.Core;

namespace BrataRen.Framework.Services.GameBackend.Leaderboard
{
    /// <summary>
    /// Fetches rankings with the "getLeaderboard" event and submits scores with
    /// "setScoreFromClient". Callbacks run when GameSparks answers, but validation failures call
    /// the error callback before returning.
    /// </summary>
    public class GameSparksLeaderboardRemoteAdapter : ILeaderboardRemoteAdapter
    {
        /// <summary>
        /// These hold the last query so that Update(onSuccess, onError) can repeat it. Before any
        /// call they are index 0 with both flags false.
        /// </summary>
        private int _index;
        private bool _isAroundMeLeaderboard;
        private bool _isSocial;

        public GameSparksLeaderboardRemoteAdapter()
        {
            // Initialize members
            Rankings = new System.Collections.Generic.List<Ranking>();
        }

        #region GETTER_SETTERS

        public string Name { get; set; }
        public System.Collections.Generic.List<Ranking> Rankings { get; set; }
        public Ranking CurrentPlayersRanking { get; set; }

        #endregion

        #region INTERFACE_IMPLEMENTATION


        /// <summary>
        /// Update the leaderboard and calls a callback upon success or failure.
        /// </summary>
        /// <param name="i_onSuccess">Callback that should be called when the update finishes successfully.</param>
        /// <param name="i_onError">Callback that should be called when the update fails. Takes an exception that describes the error.</param>
        public void Update(Action i_onSuccess, Action<GameBackendServiceException> i_onError)
        {
            Update(i_onSuccess, i_onError, _index, _isAroundMeLeaderboard, _isSocial);
        }


        /// <summary>
        /// Update the leaderboard and calls a callback upon success or failure.
        /// </summary>
        /// <param name="i_onSuccess">Callback that should be called when the update finishes successfully.</param>
        /// <param name="i_onError">Callback that should be called when the update fails. Takes an exception that describes the error.</param>
        /// <param name="i_leaderboardIndex">The index of the leaderboard.</param>
        public void Update(Action i_onSuccess, Action<GameBackendServiceException> i_onError, int i_leaderboardIndex)
        {
            Update(i_onSuccess, i_onError, i_leaderboardIndex, false);
        }


        /// <summary>
        /// Update the leaderboard and calls a callback upon success or failure.
        /// </summary>
        /// <param name="i_onSuccess">Callback that should be called when the update finishes successfully.</param>
        /// <param name="i_onError">Callback that should be called when the update fails. Takes an exception that describes the error.</param>
        /// <param name="i_leaderboardIndex">The index of the leaderboard.</param>
        /// <param name="i_isAroundMeLeaderboard">Is the leaderboard an around me leaderboard?</param>
        public void Update(Action i_onSuccess, Action<GameBackendServiceException> i_onError, int i_leaderboardIndex, bool i_isAroundMeLeaderboard)
        {
            Update(i_onSuccess, i_onError, i_leaderboardIndex, i_isAroundMeLeaderboard, false);
        }


        /// <summary>
        /// Update the leaderboard and calls a callback upon success or failure.
        /// </summary>
        /// <param name="i_onSuccess">Callback that should be called when the update finishes successfully.</param>
        /// <param name="i_onError">Callback that should be called when the update fails. Takes an exception that describes the error.</param>
        /// <param name="i_leaderboardIndex">The index of the leaderboard.</param>
        /// <param name="i_isAroundMeLeaderboard">Is the leaderboard an around me leaderboard?</param>
        /// <param name="i_isSocial">Is the leaderboard a social leaderboard?</param>
        public void Update(Action i_onSuccess, Action<GameBackendServiceException> i_onError, int i_leaderboardIndex, bool i_isAroundMeLeaderboard, bool i_isSocial)
        {
            // These are stored before validation, so a call rejected below still changes what a
            // later parameterless Update requests.
            _index = i_leaderboardIndex;
            _isAroundMeLeaderboard = i_isAroundMeLeaderboard;
            _isSocial = i_isSocial;

            // An empty name is rejected the same as null.
            if (string.IsNullOrEmpty(Name))
            {
                i_onError.Invoke(new GameBackendServiceException("You must set a name for the leaderboard before updating its content."));
                return;
            }

            if (!GS.Authenticated)
            {
                i_onError.Invoke(new GameBackendServiceException("You are not authenticated to the GameSparks service. You must complete the authentication to continue."));
                return;
            }

            String _servogramUserID = GameBackendServiceUtils.GetServogramUserID();

            if (_servogramUserID == null)
            {
                i_onError.Invoke(new GameBackendServiceException("Failed to set score for user, because Servogram User ID could not be get from the user service."));
                return;
            }

            // The backend receives the two flags as 1 or 0, not as booleans.
            new LogEventRequest()
                .SetEventKey("getLeaderboard")
                .SetEventAttribute("servogramUserID", _servogramUserID)
                .SetEventAttribute("leaderboardName", Name)
                .SetEventAttribute("leaderboardIndex", _index)
                .SetEventAttribute("isAroundMeLeaderboard", _isAroundMeLeaderboard ? 1 : 0)
                .SetEventAttribute("isSocial", _isSocial ? 1 : 0)
                .Send(response =>
                {
                    if (!response.HasErrors)
                    {
                        // Rankings is cleared only on success, so a failed response leaves the
                        // previous list in place.
                        Rankings.Clear();

                        // Without ScriptData the list stays empty and success is still reported.
                        if (response.ScriptData != null)
                        {
                            foreach (var data in response.ScriptData.GetGSData("result").GetGSDataList("data"))
                            {
                                // A missing or null flag counts as not the current user.
                                bool isCurrentUser = false;

                                if (data.ContainsKey("isCurrentUser"))
                                    if (data.GetBoolean("isCurrentUser").HasValue)
                                        isCurrentUser = data.GetBoolean("isCurrentUser").Value;

                                int score = 0;

                                // Convert.ToInt32 on a null boxed value gives 0, so a present but
                                // null score is 0. A malformed score also stays 0.
                                if (data.ContainsKey("score"))
                                {
                                    try
                                    {
                                        score = Convert.ToInt32(data.GetInt("score"));
                                    }
                                    catch (FormatException e) { }
                                }

                                // -1 marks a missing rank, but a rank key with a null value
                                // becomes 0, not -1.
                                int rank = -1;

                                if (data.ContainsKey("rank"))
                                {
                                    try
                                    {
                                        rank = Convert.ToInt32(data.GetInt("rank"));
                                    }
                                    catch (FormatException e) { }
                                }

                                // statusID arrives as a string and has no key check. A null string
                                // gives 0, and non-numeric text also leaves 0.
                                int statusID = 0;

                                try
                                {
                                    statusID = Convert.ToInt32(data.GetString("statusID"));
                                }
                                catch (FormatException e) { }

                                Ranking leaderboardScore = new Ranking(rank, data.GetString("displayName"), score, statusID, isCurrentUser);

                                // Social data is read only for social requests. Any failure while
                                // reading it leaves SocialUser unset, but the entry is still
                                // added.
                                if (i_isSocial)
                                {
                                    try
                                    {
                                        // If the data object contains social user informations - get the information.
                                        if (data.ContainsKey("socialUserData"))
                                        {
                                            leaderboardScore.SocialUser = SocialUser.GetSocialUserFromFriendData(data.GetGSData("socialUserData"));
                                        }
                                    }
                                    catch (System.Exception e)
                                    {

                                    }
                                }

                                Rankings.Add(leaderboardScore);
                            }
                        }

                        i_onSuccess.Invoke();
                    }
                    else
                    {
                        // Failed

                        String error = response.Errors.JSON;
                        // The raw error JSON goes both into the message and as a separate
                        // argument.
                        i_onError.Invoke(new GameBackendServiceException("Could not update leaderboard for user. Error details: " + error, error));
                    }
                });


        }


        /// <summary>
        /// Set the score for the current user. The user will be updated in the leaderboard.
        /// </summary>
        /// <param name="i_score">Score for the user</param>
        /// <param name="i_statusID">Status ID for the user.</param>
        /// <param name="i_displayName">Display name for the user.</param>
        /// <param name="i_onSuccess">Called when the score was successfully set.</param>
        /// <param name="i_onError">Called when there were an error while setting the score</param>
        public void SetScore(int i_score, int i_statusID, string i_displayName, Action i_onSuccess, Action<GameBackendServiceException> i_onError)
        {
            // With null custom data, "{}" is sent as the data attribute.
            SetScore(i_score, i_statusID, i_displayName, null, i_onSuccess, i_onError);
        }


        /// <summary>
        /// Set the score for the current user. The user will be updated in the leaderboard.
        /// </summary>
        /// <param name="i_score">Score for the user</param>
        /// <param name="i_statusID">Status ID for the user.</param>
        /// <param name="i_displayName">Display name for the user.</param>
        /// <param name="i_customData">A custom data object for the score. If called with null it will be ignored.</param>
        /// <param name="i_onSuccess">Called when the score was successfully set.</param>
        /// <param name="i_onError">Called when there were an error while setting the score</param>
        public void SetScore(int i_score, int i_statusID, string i_displayName, System.Object i_customData, Action i_onSuccess, Action<GameBackendServiceException> i_onError)
        {
            // The local copy changes before any check or request. It keeps the new values even if
            // the submit is rejected or fails. This happens only when a caller has assigned
            // CurrentPlayersRanking, since this class never sets it.
            if (CurrentPlayersRanking != null)
            {
                CurrentPlayersRanking.Score = i_score;
                CurrentPlayersRanking.StatusID = i_statusID;
                CurrentPlayersRanking.PlayerName = i_displayName;
            }

            if (!GS.Authenticated)
            {
                i_onError.Invoke(new GameBackendServiceException("You are not authenticated to the GameSparks service. You must complete the authentication to continue."));
                return;
            }

            String _servogramUserID = GameBackendServiceUtils.GetServogramUserID();

            if (_servogramUserID == null)
            {
                i_onError.Invoke(new GameBackendServiceException("Failed to set score for user, because Servogram User ID could not be get from the user service."));
                return;
            }

            String _customDataJson = "{}";

            try
            {
                if (i_customData != null)
                {
                    // A serialization failure is reported through the error callback and no
                    // request is sent.
                    _customDataJson = GSJson.To(i_customData);
                }
            }
            catch(Exception ex)
            {
                i_onError.Invoke(new GameBackendServiceException(ex.Message));
                return;
            }

            // Score and status go as integers, and the custom data goes as a JSON string.
            new LogEventRequest()
                .SetEventKey("setScoreFromClient")
                .SetEventAttribute("servogramUserID", _servogramUserID)
                .SetEventAttribute("score", i_score)
                .SetEventAttribute("statusID", i_statusID)
                .SetEventAttribute("displayName", i_displayName)
                .SetEventAttribute("data", _customDataJson)
                .Send((response) =>
                {
                    if (!response.HasErrors)
                    {
                        i_onSuccess.Invoke();
                    }
                    else
                    {
                        // Failed

                        String error = response.Errors.JSON;
                        i_onError.Invoke(new GameBackendServiceException("Could not set score data for user. Error details: " + error, error));
                    }
                });
        }

        #endregion
    }
}
