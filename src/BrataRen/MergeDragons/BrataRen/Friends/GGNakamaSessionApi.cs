/*
 * Connects the client to a Nakama server and keeps one authenticated session and account for the
 * rest of the Friends code. Authenticate first tries the token saved in PlayerPrefs and falls back
 * to device authentication. It then loads the account, optionally registers a servogram id by RPC,
 * and links Facebook when possible, before raising OnAuthenticate. Any failure goes through
 * Invalidate, which clears both the in-memory state and the saved token, so the next attempt
 * starts from device authentication.
 */
using System;
using System.Threading.Tasks;
using System.Diagnostics;
using Nakama;
using Newtonsoft.Json;
using BrataRen.Framework.Services;

namespace BrataRen.MergeDragons.BrataRen.Friends
{
    public class GGNakamaSessionApi
    {
        /// <summary>
        /// Connection settings used only to build the client in the constructor.
        /// </summary>
        public struct ServerProfile
        {
            public string serverKey;
            public string host;
            public int port;
            public bool isSecure;

            /// <summary>
            /// The server the settings name: the Context's "nakama" entries host, port and
            /// server_key; plain HTTP unless "secure" is set.
            /// </summary>
            public static ServerProfile FromContext()
            {
                var context = global::BrataRen.Framework.Context.Context.GetInstance();
                return new ServerProfile
                {
                    host = (string)context.GetData(CONTEXT, "host"),
                    port = (int)context.GetData(CONTEXT, "port"),
                    serverKey = (string)context.GetData(CONTEXT, "server_key"),
                    isSecure = true.Equals(context.GetData(CONTEXT, "secure")),
                };
            }
        }

        public const string CONTEXT = "nakama";

        public delegate void SessionHandler(GGNakamaSessionApi session);

        /// <summary>
        /// PlayerPrefs key holding the last session token, so a later launch can restore the
        /// session without a new device login.
        /// </summary>
        const string KEY_SESSION_AUTH_TOKEN = "__nakama_session_token";

        /// <summary>
        /// Raised only at the end of a successful Authenticate, after the account fetch, the
        /// servogram registration and the Facebook linking attempt.
        /// </summary>
        public event SessionHandler OnAuthenticate;

        /// <summary>
        /// True only when a session is held, that session has not expired, and an account has been
        /// fetched. It logs an error every time it is false, including when SetServogramId checks
        /// it.
        /// </summary>
        public bool isAuthenticated
        {
            get
            {
                bool ret = session != null && !session.IsExpired && account != null;
                if (!ret)
                {
                    UnityEngine.Debug.LogError("[Nakama] session not authenticated!");
                }

                return ret;
            }
        }

        public IClient client { get; }

        public ISession session { get; private set; }

        public IApiAccount account { get; private set; }

        #region ctor

        public GGNakamaSessionApi(ServerProfile profile)
        {
            client = new Client(profile.isSecure ? "https" : "http", profile.host, profile.port, profile.serverKey);
        }
        #endregion

        public async Task<bool> Authenticate()
        {
            bool ret = false;

            // GetString returns an empty string when the key is absent, which skips the restore.
            string authToken = UnityEngine.PlayerPrefs.GetString(KEY_SESSION_AUTH_TOKEN);
            if (!string.IsNullOrEmpty(authToken))
            {
                ISession restoredSession = Nakama.Session.Restore(authToken);
                // An expired token is ignored, leaving session unchanged so device authentication
                // can replace it.
                if (!restoredSession.IsExpired)
                {
                    session = restoredSession;
                }
            }

            // Device login runs only when nothing was restored and no earlier call set a session.
            if (session == null)
            {
                try
                {
                    UnityEngine.Debug.LogWarning("[Nakama] Device authentication to host=" + client.Host);
                    var deviceId = UnityEngine.SystemInfo.deviceUniqueIdentifier;
                    session = await client.AuthenticateDeviceAsync(deviceId);
                    // The new token is saved at once, so the next launch can restore it even if
                    // the account fetch below fails.
                    UnityEngine.PlayerPrefs.SetString(KEY_SESSION_AUTH_TOKEN, session.AuthToken);
                    UnityEngine.PlayerPrefs.Save();
                }
                catch (Exception)
                {
                    Invalidate();
                    return false;
                }
            }

            try
            {
                // The account is fetched before SetServogramId runs, so its isAuthenticated check
                // passes without starting a nested Authenticate.
                account = await client.GetAccountAsync(session);

                // Registration is attempted only when a user service is registered. A null or
                // empty id, or a failed RPC, makes the whole authentication fail.
                if(ServiceLocator.Instance.HasService<global::BrataRen.Framework.Services.User.IUserService>())
                {
                    var gsid = GGServices.GetUserService()?.GetUserID();
                    if (!await SetServogramId(gsid))
                    {
                        Invalidate();
                        return false;
                    }
                }

                var fbId = !string.IsNullOrEmpty(account.User.FacebookId);
                var fb = GGServices.GetFacebookAdapter();
                var fbLoggedIn = fb.IsLoggedIn();
                // Linking happens only when the account has no Facebook id yet and the adapter
                // reports a login. A linking error is logged and does not fail authentication.
                if (!fbId && fbLoggedIn)
                {
                    try
                    {
                        await client.LinkFacebookAsync(session, fb.GetCurrentAccessToken());
                    }
                    catch(Exception ex)
                    {
                        UnityEngine.Debug.LogException(ex);
                    }
                }

                OnAuthenticate?.Invoke(this);
            }
            catch (ApiResponseException e)
            {
                switch (e.GrpcStatusCode)
                {
                    // For these two status codes the state is cleared and a fresh Authenticate is
                    // started. This call then returns whatever isAuthenticated reports afterwards.
                    case 16: // ERR_UNAUTHENTIC_TOKEN:
                    case 5: // ERR_NOT_FOUND:
                        Invalidate();
                        Authenticate();
                        break;
                    default:
                        Invalidate();
                        return false;
                }
            }
            catch (Exception)
            {
                Invalidate();
                return false;
            }

            return isAuthenticated;
        }

        /// <summary>
        /// Sends the id to the "set_servogram_id" RPC as JSON. For example, "abc" produces
        /// {"servogram_id":"abc"}; the doubled braces in the format string yield literal braces.
        /// The result is true only when the reply's status_code is 1, and false on any exception.
        /// </summary>
        async Task<bool> SetServogramId(string servogramId)
        {
            // Authenticate is tried only when there is no valid session and account.
            if (!isAuthenticated && !await Authenticate())
            {
                return false;
            }

            if (string.IsNullOrEmpty(servogramId))
            {
                return false;
            }

            try
            {
                string payload = string.Format("{{\"servogram_id\":\"{0}\"}}", servogramId);
                var result = await client.RpcAsync(session, "set_servogram_id", payload);
                var response = JsonConvert.DeserializeObject<GGNakamaFriendApi.Response>(result.Payload);
                return response.status_code == 1;
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Clearing the saved token as well forces the next Authenticate to use device login rather
        /// than restoring the same token.
        /// </summary>
        public void Invalidate()
        {
            session = null;
            account = null;

            UnityEngine.PlayerPrefs.DeleteKey(KEY_SESSION_AUTH_TOKEN);
            UnityEngine.PlayerPrefs.Save();
        }

        /// <summary>
        /// Refreshes the account using the current session. Any failure invalidates everything, so
        /// the caller must authenticate again.
        /// </summary>
        public async Task<bool> FetchAccount()
        {
            try
            {
                account = await client.GetAccountAsync(session);
                return true;
            }
            catch (Exception)
            {
                Invalidate();
            }

            return false;
        }

        /// <summary>
        /// Calls to Log are removed at compile time unless ADHOC is defined.
        /// </summary>
        [Conditional("ADHOC")]
        void Log(string message)
        {
            UnityEngine.Debug.Log($"[Nakama] {message}");
        }
    }
}
