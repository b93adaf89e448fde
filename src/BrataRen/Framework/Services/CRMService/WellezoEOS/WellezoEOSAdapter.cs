using System;
using BrataRen.Framework.Services.CRMService.WellezoEOS.Request;
using BrataRen.Framework.Services.CRMService.WellezoEOS.Response;
using BrataRen.MergeDragons.BrataRen.Framework.Wellezo.Eos;
using BrataRen.MergeDragons.BrataRen.Framework.Wellezo.Eos.Request;

namespace BrataRen.Framework.Services.CRMService.WellezoEOS
{
    /// <summary>
    /// Client of the EOS server for the live events: hands each assignments request on to the EOS
    /// service, which posts it to the context's server (CONTEXT_NAME / KEY__URL), and its answer,
    /// with the caller's request id, to exactly one of the two handlers.
    /// </summary>
    public class WellezoEOSAdapter
    {
        public const string CONTEXT_NAME = WellezoEosServiceConsts.CONTEXT_NAME;
        public const string KEY__URL = WellezoEosServiceConsts.KEY__URL;

        private readonly WellezoEosService eosService;

        public WellezoEOSAdapter(string i_appId, string i_clientId, float i_timeoutSeconds)
        {
            eosService = new WellezoEosService(i_appId, i_clientId, i_timeoutSeconds);
        }

        /// <summary>
        /// The zid is the player id of the request.
        /// </summary>
        public void GetAssignments(string i_requestId, string i_zid, EOSGetAssignmetsRequest i_request,
            Action<string, EOSGetAssignmentsResponse, string> i_onSuccess,
            Action<string, EOSErrorResponse, string> i_onError)
        {
            eosService.ZID = i_zid;
            eosService.GetAssignments(new EosGetAssignmetsRequest { Attributes = i_request.Attributes, Assignments = i_request.Assignments },
                (i_response, i_raw) => i_onSuccess?.Invoke(i_requestId, new EOSGetAssignmentsResponse { Data = i_response.Data }, i_raw),
                (i_error, i_raw) => i_onError?.Invoke(i_requestId, new EOSErrorResponse { ErrorCode = i_error.ErrorCode, ErrorMessage = i_error.ErrorMessage }, i_raw));
        }
    }
}
