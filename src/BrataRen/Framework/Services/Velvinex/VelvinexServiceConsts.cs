/*
 * Constants for the moderation service: the version sent in requests, persistency keys, default
 * limits, built-in report reasons, retry delays, error codes with message templates, endpoint
 * paths, analytics names, context keys and state names. Each Config property reads an override
 * from the shared Context under section NAME and falls back to a built-in default when the stored
 * value is null. Overrides are cast to the expected type, so a time limit must be stored as a
 * boxed long; a boxed int fails the unboxing cast. DEFAULT_REPORT_REASONS and
 * DEFAULT_TRY_COOLDOWN_VALUES_SECONDS build a new array on every read, so changing a returned
 * array does not affect later reads.
 */
using System.Collections.Generic;

namespace BrataRen.Framework.Services.Velvinex
{
    public static class VelvinexServiceConsts
    {
        public const string SDK_VERSION = "0.1.1";

        /// <summary>
        /// VelvinexService stores JSON under these keys for the reported-user map, the pending
        /// incident tags and the cached user state. Renaming a key leaves data saved under the old
        /// key unread.
        /// </summary>
        internal const string PERSISTENCY__REPORTED_USERS_INFO = "reported_users_info";
        internal const string PERSISTENCY__INCIDENT_TAGS_TO_INFORM = "incident_tags_to_inform";
        internal const string PERSISTENCY__USER_STATUS_INFO = "user_status_info";

        /// <summary>
        /// Default minimum gap between two reports of the same user, checked by CanReport.
        /// </summary>
        private const long DEFAULT_USER_REPORT_TIME_LIMIT_SECONDS = 86400L; //24 hours
        /// <summary>
        /// Fallback for USER_HTTP_TIME_OUT_LIMIT_SECOND when the Context holds no override.
        /// </summary>
        private const long DEFAULT_USER_HTTP_TIME_OUT_LIMIT_SECONDS = 10L;
        /// <summary>
        /// Fallback for USER_GET_STATE_TIME_LIMIT_SECONDS. The arithmetic gives 600 seconds.
        /// </summary>
        private const long DEFAULT_USER_STATE_REQUEST_COOLDOWN_SECONDS = 10 * 60L; //10 minutes

        private static ReportReason[] DEFAULT_REPORT_REASONS
        {
            get
            {
                // The first argument is the id that SubmitReport sends as ReportingReasonID and in
                // analytics. The second is the text sent as ReportingReason.
                return new ReportReason[]
                    {
                        new ReportReason("inappropriate_name", "Inappropriate or rude name", string.Empty),
                        new ReportReason("other", "Other", string.Empty),
                    };
            }
        }

        internal static int[] DEFAULT_TRY_COOLDOWN_VALUES_SECONDS 
        {
            get
            {
                // Retry delays indexed by attempt count. getCoolDownDurationSeconds clamps any
                // later attempt to the last value, 600.
                return new int[] { 60, 300, 600 };
            }
        }

        internal static class Error
        {
            public const int VELVINEX__REPORT_IS_NOT_SUBMITTED = 80000;
            public const int VELVINEX__USER_STATE_IS_NOT_FETCHED = 80001;
            public const int VELVINEX__USER_IS_NOT_INFORMED = 80002;

            /// <summary>
            /// VelvinexService registers these templates with GGErrorRepository in Start. {0} is a
            /// composite-format placeholder, and SubmitReport passes the caught exception's message
            /// as the argument for code 80000.
            /// </summary>
            public static readonly Dictionary<int, string> VELVINEX__ERROR_MESSAGE_MAP = new Dictionary<int, string>
            {
                { VELVINEX__REPORT_IS_NOT_SUBMITTED, "Couldn't submit the report: \"{0}\"" },
                { VELVINEX__USER_STATE_IS_NOT_FETCHED, "User state couldn't be fetched, using state : \"{0}\"" },
                { VELVINEX__USER_IS_NOT_INFORMED, "Server is not set as informed about the incident : \"{0}\"" },
            };
        }

        internal static class Config
        {
            /// <summary>
            /// CanReport reads this on every call, so a Context change takes effect without
            /// restarting the service.
            /// </summary>
            internal static long USER_REPORT_TIME_LIMIT_SECONDS
            {
                get
                {
                    if (global::BrataRen.Framework.Context.Context.GetInstance().GetData(Context.NAME, Context.KEY__USER_REPORT_TIME_LIMIT_SECONDS) != null)
                    {
                        return (long)global::BrataRen.Framework.Context.Context.GetInstance().GetData(Context.NAME, Context.KEY__USER_REPORT_TIME_LIMIT_SECONDS);
                    }

                    return DEFAULT_USER_REPORT_TIME_LIMIT_SECONDS;
                }
            }

            internal static long USER_HTTP_TIME_OUT_LIMIT_SECOND
            {
                get
                {
                    if (global::BrataRen.Framework.Context.Context.GetInstance().GetData(Context.NAME, Context.KEY__USER_HTTP_TIME_OUT_LIMIT_SECONDS) != null)
                    {
                        return (long)global::BrataRen.Framework.Context.Context.GetInstance().GetData(Context.NAME, Context.KEY__USER_HTTP_TIME_OUT_LIMIT_SECONDS);
                    }

                    return DEFAULT_USER_HTTP_TIME_OUT_LIMIT_SECONDS;
                }
            }

            internal static long USER_GET_STATE_TIME_LIMIT_SECONDS
            {
                get
                {
                    if (global::BrataRen.Framework.Context.Context.GetInstance().GetData(Context.NAME, Context.KEY__USER_GET_STATE_TIME_LIMIT_SECONDS) != null)
                    {
                        return (long)global::BrataRen.Framework.Context.Context.GetInstance().GetData(Context.NAME, Context.KEY__USER_GET_STATE_TIME_LIMIT_SECONDS);
                    }

                    return DEFAULT_USER_STATE_REQUEST_COOLDOWN_SECONDS;
                }
            }

            /// <summary>
            /// The override must be a ReportReason[]. It is returned as stored, not copied.
            /// </summary>
            internal static ReportReason[] USER_REPORT_REASONS
            {
                get
                {
                    if (global::BrataRen.Framework.Context.Context.GetInstance().GetData(Context.NAME, Context.KEY__USER_REPORT_REASONS) != null)
                    {
                        return (ReportReason[])global::BrataRen.Framework.Context.Context.GetInstance().GetData(Context.NAME, Context.KEY__USER_REPORT_REASONS);
                    }

                    return DEFAULT_REPORT_REASONS;
                }
            }

            internal static string SECRET_KEY
            {
                get
                {
                    if (global::BrataRen.Framework.Context.Context.GetInstance().GetData(Context.NAME, Context.KEY__SECRET_KEY) != null)
                    {
                        return (string)global::BrataRen.Framework.Context.Context.GetInstance().GetData(Context.NAME, Context.KEY__SECRET_KEY);
                    }

                    return string.Empty;
                }
            }
        }

        internal static class API
        {
            internal const string PRODUCTION_URL = "https://moderation.example";
            internal const string INFO_ENDPOINT = "/info";
            internal const string REPORT_ENDPOINT = "/user/report";
            internal const string GET_STATE_ENDPOINT = "/user/get-state";
            internal const string USER_INFORMED_ENDPOINT = "/user/informed";
        }

        /// <summary>
        /// Event and parameter names passed to IAnalyticsService by SubmitReport and
        /// setIncidentTagInformed.
        /// </summary>
        internal static class Analytics
        {
            internal const string REPORT_USER_STATE = "report_user_state";
            internal const string REPORT_USER_COMPLAINTS = "report_user_complaints";
            internal const string ACTION_TYPE = "action_type";
            internal const string PREV_STATE = "prev_state";
            internal const string NEW_STATE = "new_state";
            internal const string REASON_ID = "reason_id";
            internal const string REPORTED_USER_ID = "reported_user_id";
            internal const string OTHER_DETAILS = "other_details";
            internal const string GET_INFORMED = "GET_INFORMED";
        }

        /// <summary>
        /// Section name and keys under which hosts store Context values that the Config properties
        /// read.
        /// </summary>
        public static class Context
        {
            public const string NAME = "VelvinexService";
            public const string KEY__USER_REPORT_TIME_LIMIT_SECONDS = "userreporttimelimits_seconds";
            public const string KEY__USER_HTTP_TIME_OUT_LIMIT_SECONDS = "userhttptimeoutlimits_seconds";
            public const string KEY__USER_GET_STATE_TIME_LIMIT_SECONDS = "usergetstatetimelimits_seconds";
            public const string KEY__USER_REPORT_REASONS = "userreport_reasons";
            public const string KEY__SECRET_KEY = "velvinex_secret_key";
            public const string KEY__URL = "velvinex_url";
        }

        /// <summary>
        /// State names used for user state. VelvinexService compares only CLEAR directly.
        /// </summary>
        internal static class State
        {
            internal const string CLEAR = "CLEAR";
            internal const string WARNED = "WARNED";
            internal const string BANNED = "BANNED";
            internal const string BANNED_PERMANENTLY = "BANNED_PERMANENTLY";
        }
    }
}
