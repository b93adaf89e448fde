/*
 * Client side of a moderation service. It lets the user report other users, limits how often the
 * same user can be reported, and fetches and acknowledges the current user's own moderation state.
 * Start checks that the three injected dependencies are set. It then loads three things from the
 * persistency service: the reported-user timestamps, the cached state and the incident tags still
 * awaiting server acknowledgement. Only after that does it start syncing the state and each
 * pending tag with the server. The public methods read these fields directly, so they rely on
 * Start having completed those loads. Failed state fetches and acknowledgements are retried
 * through scene-attached coroutines, with delays that grow per attempt.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using BrataRen.Framework.Logger;
using BrataRen.Framework.Core;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.Context;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.Analytics;
using BrataRen.Framework.Services.User;
using BrataRen.Framework.SceneAttach;
using System;

namespace BrataRen.Framework.Services.Velvinex
{
    public class VelvinexService : AbstractService, IVelvinexService
	{
		[ServiceDependency(typeof(IPersistencyService))]
		private readonly IPersistencyService persistenceService;

		[ServiceDependency(typeof(IUserService))]
        private readonly IUserService userService;

		[ServiceDependency(typeof(IAnalyticsService))]
        private readonly IAnalyticsService analyticsService;

 		/// <summary>
 		/// Sends the report, get-state and informed requests. It is built in the constructor rather
 		/// than injected like the three services above.
 		/// </summary>
 		private readonly IVelvinexAdapter adapter;

		/// <summary>
		/// Maps a reported user id to the epoch seconds of its last successful report. CanReport
		/// reads it, and it is persisted as JSON.
		/// </summary>
		private Dictionary<string, long> reportedUsers;
        private UserStateData userStateData;
        /// <summary>
        /// Incident tags that SetUserInformed has recorded but whose acknowledgement the server has
        /// not yet confirmed. They are persisted so Start resends them after a restart.
        /// </summary>
        private List<string> incidentTagsToInform;

        /// <summary>
        /// Position in the retry delay table for the state fetch. It is reset to 0 after a
        /// successful fetch.
        /// </summary>
        private int stateDataSyncIndex = 0;
        /// <summary>
        /// Retry counters for acknowledgements, kept per tag so each tag backs off independently of
        /// the others.
        /// </summary>
        private readonly Dictionary<string, int> incidentTagsSyncIndexes = new Dictionary<string, int>();

        public VelvinexService() : base(null)
        {
            this.adapter = new VelvinexAdapter();
        }

        #region GGComponent

        public override void Awake()
        {
            // The writer created here is used by Start and every later method, so Awake must run
            // before them. Its category is the short type name.
            logWriter = GGLogger.GetLogWriter(typeof(VelvinexService));
        }

        public override void Start()
        {
            this.registerGGErrors();

            // If any dependency is missing, Start logs and returns before loading, which leaves
            // the data fields unset.
            if (this.persistenceService == null)
            {
                logWriter.Critical("Service dependency did not work for IPersistencyService");
                return;
            }

            if (this.userService == null)
            {
                logWriter.Critical("Service dependency did not work for IUserService");
                return;
            }

            if (this.analyticsService == null)
            {
                logWriter.Critical("Service dependency did not work for IAnalyticsService");
                return;
            }

            // State and pending tags are loaded before the sync calls below, because those calls
            // read the fields and overwrite them.
            this.readUserStateData();
            this.readReportedUserData();
            this.readIncidentTagsToInform();

            // Both sync methods are async void. Each runs until its first await and then returns,
            // so Start does not wait for the network.
            this.syncUserStateDataWithServer();
            this.syncUninformedIncidentTagsWithServer();
        }

        #endregion

        #region AbstractService

        public override void Destroy()
        {
			// Only the reported-user map is written here, and it is flushed.
			this.saveReportedUserData(true);
        }

        #endregion

        #region IVelvinexService

        public ReportReason[] GetReportReasons()
        {
            // Returns the Context override when one is stored, otherwise the built-in list of two
            // reasons.
            return VelvinexServiceConsts.Config.USER_REPORT_REASONS;
        }

        public async Task<bool> SubmitReport(string i_reportedUserServogramId, ReportReason i_reason, string i_language = null)
        {
            var request = new ReportUserRequest();
            request.AppID = GGApp.AppID;
            request.AppVersion = GGApp.AppVersion;
            request.Header = null;
            request.Platform = GGApp.PlatformStr;
            request.SDKVersion = VelvinexServiceConsts.SDK_VERSION;

            request.UserID = this.userService.GetUserID();
            // Falls back to the device system language when i_language is null or empty.
            request.Language = string.IsNullOrEmpty(i_language) ? UnityEngine.Application.systemLanguage.ToString() : i_language;

            request.ReportedUserID = i_reportedUserServogramId;
            request.ReportingReasonID = i_reason.id;
            request.ReportingReason = i_reason.userText;

            try
            {
                var task = this.adapter.SubmitReportAsync(request);
                await task;

                var reportUserResponse = task.Result;

                // True is returned only when the task ran to completion and the server status is
                // exactly "ok". Any other reply returns false and leaves no stored timestamp and
                // no analytics event.
                if (task.Status == TaskStatus.RanToCompletion && reportUserResponse.Status == "ok")
                {
                    // Overwriting an earlier timestamp for the same id restarts the CanReport
                    // cooldown from now.
                    long reportTimestampSeconds = TimeUtils.GetEpochTimestamp();
                    if (this.reportedUsers.ContainsKey(i_reportedUserServogramId))
                    {
                        this.reportedUsers[i_reportedUserServogramId] = reportTimestampSeconds;
                    }
                    else
                    {
                        this.reportedUsers.Add(i_reportedUserServogramId, reportTimestampSeconds);
                    }
                    // Flushed right away, so the cooldown still holds if the app stops before
                    // Destroy.
                    this.saveReportedUserData(true);

                    this.analyticsService.TrackEvent(VelvinexServiceConsts.Analytics.REPORT_USER_COMPLAINTS, new Dictionary<string, string>() {
                        { VelvinexServiceConsts.Analytics.REPORTED_USER_ID, i_reportedUserServogramId },
                        { VelvinexServiceConsts.Analytics.REASON_ID, i_reason.id },
                        { VelvinexServiceConsts.Analytics.OTHER_DETAILS, i_reason.userText }
                    });

                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                // Any exception, including one from the adapter, is logged and then rethrown as a
                // framework exception with code 80000 that carries the original message.
                logWriter.Critical(e.Message);
                throw GGExceptionHelper.CreateException(VelvinexServiceConsts.Error.VELVINEX__REPORT_IS_NOT_SUBMITTED, typeof(VelvinexService), new[] { e.Message });
            }
        }

        /// <summary>
        /// Users never reported are always allowed. Otherwise the elapsed time must reach the
        /// configured limit. Example with a limit of 86400 and a report at 1000: at 50000 the
        /// elapsed time is 49000, which gives false; at 87400 it is 86400, which gives true.
        /// </summary>
        public bool CanReport(string i_reportedUserServogramId)
        {
            if (this.reportedUsers.ContainsKey(i_reportedUserServogramId))
            {
                return TimeUtils.GetEpochTimestamp() - this.reportedUsers[i_reportedUserServogramId] >= VelvinexServiceConsts.Config.USER_REPORT_TIME_LIMIT_SECONDS;
            }

            return true;
        }

        public UserStateData GetUserState()
        {
            // When IsWarned is true and the tag is still pending acknowledgement, a new CLEAR
            // state is returned. So a warning already marked as informed locally is not shown
            // again while the server call is outstanding. Other states are returned as stored.
            if (this.userStateData.IsWarned() && this.incidentTagsToInform.Contains(this.userStateData.incidentTag))
            {
                return new UserStateData(VelvinexServiceConsts.State.CLEAR);
            }

            return this.userStateData;
        }

        public void SetUserInformed()
        {
            if (this.userStateData.state == VelvinexServiceConsts.State.CLEAR)
            {
                logWriter.Info("No need to inform user about CLEAR state");
                return;
            }

            if (this.userStateData.isInformed)
            {
                logWriter.Info("User has already informed about state: " + this.userStateData.incidentTag);
                return;
            }

            // The tag is recorded and flushed before the request, so an acknowledgement cut off by
            // an app stop is resent by Start. The Contains check keeps duplicates out of the list.
            if (!this.incidentTagsToInform.Contains(this.userStateData.incidentTag))
            {
                this.incidentTagsToInform.Add(this.userStateData.incidentTag);
                this.saveIncidentTagsToInform(true);
            }

            this.setIncidentTagInformed(this.userStateData.incidentTag);
        }

        #endregion 

        #region internal

        private void registerGGErrors()
        {
            GGErrorRepository.RegisterError(VelvinexServiceConsts.Error.VELVINEX__ERROR_MESSAGE_MAP);
        }

        private void readReportedUserData()
        {
            var reportedUsersStr = persistenceService.GetString(VelvinexServiceConsts.PERSISTENCY__REPORTED_USERS_INFO, string.Empty);
			this.reportedUsers = !string.IsNullOrEmpty(reportedUsersStr) ? JsonConvert.DeserializeObject<Dictionary<string, long>>(reportedUsersStr) : new Dictionary<string, long>();
        }

        private void saveReportedUserData(bool i_isFlush = false)
        {
			var reportedUsersStr = JsonConvert.SerializeObject(this.reportedUsers);
            this.persistenceService.SetString(VelvinexServiceConsts.PERSISTENCY__REPORTED_USERS_INFO, reportedUsersStr, i_isFlush);
        }

		private void readUserStateData()
        {
            var userStateDataStr = persistenceService.GetString(VelvinexServiceConsts.PERSISTENCY__USER_STATUS_INFO, string.Empty);
            this.userStateData = !string.IsNullOrEmpty(userStateDataStr) ? JsonConvert.DeserializeObject<UserStateData>(userStateDataStr) : new UserStateData(VelvinexServiceConsts.State.CLEAR);
        }

        private void saveUserStateData(bool i_isFlush = false)
        {
			var userStateDataStr = JsonConvert.SerializeObject(this.userStateData);
            this.persistenceService.SetString(VelvinexServiceConsts.PERSISTENCY__USER_STATUS_INFO, userStateDataStr, i_isFlush);
        }

        private void readIncidentTagsToInform()
        {
            var incidentTagsStr = persistenceService.GetString(VelvinexServiceConsts.PERSISTENCY__INCIDENT_TAGS_TO_INFORM, string.Empty);
            this.incidentTagsToInform = !string.IsNullOrEmpty(incidentTagsStr) ? JsonConvert.DeserializeObject<List<string>>(incidentTagsStr) : new List<string>();
        }

        private void saveIncidentTagsToInform(bool i_isFlush = false)
        {
			var incidentTagsStr = JsonConvert.SerializeObject(this.incidentTagsToInform);
            this.persistenceService.SetString(VelvinexServiceConsts.PERSISTENCY__INCIDENT_TAGS_TO_INFORM, incidentTagsStr, i_isFlush);
        }

        private void syncUninformedIncidentTagsWithServer()
        {
            // Starts one independent async acknowledgement per pending tag. Each one removes its
            // own tag from the list when it succeeds.
            foreach (var incidentTag in this.incidentTagsToInform)
            {
                this.setIncidentTagInformed(incidentTag);
            }
        }

        /// <summary>
        /// This is async void, so callers cannot await it or see its exceptions. All failures are
        /// handled by the catch below.
        /// </summary>
        private async void setIncidentTagInformed(string i_incidentTag)
        {
            var request = new UserInformedRequest();
            request.AppID = GGApp.AppID;
            request.AppVersion = GGApp.AppVersion;
            request.Header = null;
            request.Platform = GGApp.PlatformStr;
            request.SDKVersion = VelvinexServiceConsts.SDK_VERSION;

            request.UserID = this.userService.GetUserID();
            request.IncidentTag = i_incidentTag;

            try
            {
                var response = await this.adapter.SetUserInformedAsync(request);

                this.analyticsService.TrackEvent(VelvinexServiceConsts.Analytics.REPORT_USER_STATE, new Dictionary<string, string>() {
                    { VelvinexServiceConsts.Analytics.ACTION_TYPE, VelvinexServiceConsts.Analytics.GET_INFORMED },
                    { VelvinexServiceConsts.Analytics.PREV_STATE, response.PreviousState },
                    { VelvinexServiceConsts.Analytics.NEW_STATE, response.NewState },
                    { VelvinexServiceConsts.Analytics.REASON_ID, this.userStateData.reasonId }
                });

                // The pending list is only changed after the server call succeeds, so a failed
                // call keeps the tag for a retry.
                if (this.incidentTagsToInform.Contains(i_incidentTag))
                {
                    this.incidentTagsToInform.Remove(i_incidentTag);
                    this.saveIncidentTagsToInform(true);
                }

                // isInformed is set to true here, so a second SetUserInformed returns early
                // instead of posting again. The reason id is carried over because the response
                // does not provide one. The reply for an older pending tag leaves the current
                // state as it is.
                if (this.userStateData.incidentTag == i_incidentTag)
                {
                    this.userStateData = new UserStateData(response.IncidentTag, response.ExpireTimeStamp, response.NewState, this.userStateData.reasonId, true);
                }
            }
            catch (Exception e)
            {
                // The tag stays pending on failure. The retry delay comes from this tag's own
                // counter.
                logWriter.Critical($"An error occured during posting informed data: {e.Message}\n Will be tried again.");

                if (!this.incidentTagsSyncIndexes.ContainsKey(i_incidentTag))
                {
                    this.incidentTagsSyncIndexes.Add(i_incidentTag, 0);
                }

                // The counter is read before it is incremented. So the first retry waits 60
                // seconds, the second 300, and the third and all later ones 600.
                SceneAttachment.AttachCoroutine(VelvinexUtil.delayedActionWithRegularWait(this.getCoolDownDurationSeconds(this.incidentTagsSyncIndexes[i_incidentTag]), this.setIncidentTagInformed, i_incidentTag));
                this.incidentTagsSyncIndexes[i_incidentTag]++;
            }
        }

        /// <summary>
        /// Replaces the cached state with the server's state and flushes it. Retries reuse this
        /// same method.
        /// </summary>
        private async void syncUserStateDataWithServer()
        {
            var request = new UserStateRequest();
            request.AppID = GGApp.AppID;
            request.AppVersion = GGApp.AppVersion;
            request.Header = null;
            request.Platform = GGApp.PlatformStr;
            request.SDKVersion = VelvinexServiceConsts.SDK_VERSION;

            request.UserID = this.userService.GetUserID();
            request.Language = UnityEngine.Application.systemLanguage.ToString();

            try
            {
                var task = this.adapter.GetUserStateAsync(request);
                await task;

                // Only a task that ran to completion updates the state and resets the backoff to
                // the first delay.
                if (task.IsCompleted && task.Status == TaskStatus.RanToCompletion)
                {
                    var response = task.Result;
                    this.userStateData = new UserStateData(response.IncidentTag, response.ExpireTimeStamp, response.State, response.ReasonId, response.IsInformed);
                    this.saveUserStateData(true);

                    this.stateDataSyncIndex = 0;
                }
            }
            catch (Exception e)
            {
                logWriter.Critical(e.Message);

                // Retries have no limit. Each failure moves the index forward, and
                // getCoolDownDurationSeconds caps it at the last table entry.
                SceneAttachment.AttachCoroutine(VelvinexUtil.delayedActionWithRegularWait(this.getCoolDownDurationSeconds(this.stateDataSyncIndex), this.syncUserStateDataWithServer));
                this.stateDataSyncIndex++;
            }
        }

        /// <summary>
        /// With the built-in table, index 0 gives 60, 1 gives 300, and 2 or more gives 600. Any
        /// index past the end gets the last value.
        /// </summary>
        private int getCoolDownDurationSeconds(int i_callIndex)
        {
            if (i_callIndex >= VelvinexServiceConsts.DEFAULT_TRY_COOLDOWN_VALUES_SECONDS.Length)
            {
                return VelvinexServiceConsts.DEFAULT_TRY_COOLDOWN_VALUES_SECONDS[VelvinexServiceConsts.DEFAULT_TRY_COOLDOWN_VALUES_SECONDS.Length - 1];
            }
            return VelvinexServiceConsts.DEFAULT_TRY_COOLDOWN_VALUES_SECONDS[i_callIndex];
        }

        #endregion 
    }
}
