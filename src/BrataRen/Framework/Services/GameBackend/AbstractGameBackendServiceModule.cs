using System;
using BrataRen.Framework.Logger;
using GameSparks.Api.Requests;
using GameSparks.Core;

namespace BrataRen.Framework.Services.GameBackend
{
    public enum EnumModuleStatus
    {
        CREATED,
        AWAKE,
        STARTED,
        DESTROYED
    }

    /// <summary>
    /// A part of the game backend service; the service wakes, starts and destroys it with itself.
    /// </summary>
    public abstract class AbstractGameBackendServiceModule
    {
        protected LogWriter logger;
        protected EnumModuleStatus status = EnumModuleStatus.CREATED;

        protected AbstractGameBackendServiceModule()
        {
            logger = GGLogger.GetLogWriter(GetType().Name);
        }

        public virtual void Awake()
        {
            status = EnumModuleStatus.AWAKE;
        }

        public virtual void Start()
        {
            status = EnumModuleStatus.STARTED;
        }

        public virtual void Destroy()
        {
            status = EnumModuleStatus.DESTROYED;
        }

        /// <summary>
        /// Runs the backend's script for the request's event key and answers with its result's
        /// data. A request the backend refuses (an SDK error, or a result whose status is not "ok")
        /// reaches onError with the answer as the exception's raw JSON.
        /// </summary>
        protected static void Send(LogEventRequest i_request, Action<GSData> i_onSuccess, Action<GameBackendServiceException> i_onError)
        {
            if (!GS.Authenticated)
            {
                i_onError?.Invoke(new GameBackendServiceException("Not authenticated to the game backend."));
                return;
            }
            i_request.Send(response =>
            {
                if (response.HasErrors)
                {
                    i_onError?.Invoke(new GameBackendServiceException("The game backend answered with errors: " + response.Errors.JSON, response.Errors.JSON));
                    return;
                }
                GSData result = response.ScriptData.GetGSData("result");
                if (result.GetString("status") != "ok")
                {
                    i_onError?.Invoke(new GameBackendServiceException("The game backend refused the request: " + response.ScriptData.JSON, response.ScriptData.JSON));
                    return;
                }
                i_onSuccess?.Invoke(result.GetGSData("data"));
            });
        }
    }
}
