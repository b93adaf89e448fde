/*
 * Fetches the user's CRM segments and keeps a local copy of them. Awake creates the live API
 * adapter. FetchUserSegments then sends a request built from app info and the user ID. On a
 * validated response it replaces the cache, sends an analytics event and calls the success
 * callback. GetUserSegments hands out copies of that cache.
 */
using BrataRen.Framework.Core;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.Services.Analytics;
using BrataRen.Framework.Services.User;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace BrataRen.Framework.Services.CRMService.UserSegmentation
{
    public class CRMUserSegmentationService : AbstractService, ICRMUserSegmentationService
    {
        /// <summary>
        /// Stays null until the first validated fetch, and each later validated fetch replaces it
        /// whole.
        /// </summary>
        private List<string> localUserSegmentsCache;
        
        private ICRMServiceAPIAdapter adapter;

        [ServiceDependency(typeof(IUserService))]
        private IUserService userService;

        [ServiceDependency(typeof(IAnalyticsService))]
        private IAnalyticsService analyticsService;


        #region ** Service Lifecycle
        public CRMUserSegmentationService() : base(null) { }

        public override void Awake()
        {
            // Adapter is only created here, so FetchUserSegments must not run before Awake.
            adapter = new BrataRenCRMServiceAPIAdapter();
        }

        public override void Start(){ }

        public override void Destroy() { }
        #endregion

        /// <summary>
        /// Needs both callbacks to send a request. With only the error callback it reports failure
        /// at once, and with no error callback it throws.
        /// </summary>
        public void FetchUserSegments(Action i_successCallback, Action i_errorCallback)
        {
            if (i_successCallback != null && i_errorCallback != null)
            {
                FetchUserSegmentsRESTRequest request = new FetchUserSegmentsRESTRequest();
                request.AppID                        = GGApp.AppID;
                request.AppVersion                   = GGApp.AppVersion;
                request.Header                       = null;
                request.Platform                     = GGApp.PlatformStr;
                request.SDKVersion                   = CRMServiceConsts.SDK_VERSION;
                request.UserID                       = userService.GetUserID();

                adapter.FetchUserSegments(request, (FetchUserSegmentsRESTResponse i_successResponse, string i_rawResponse) =>
                {
                    // A response that fails Validate counts as an error, and the existing cache is
                    // kept.
                    if (i_successResponse.Validate())
                    {
                        // Copies the list, so later changes to the response object do not reach
                        // the cache. A null list caches as empty.
                        localUserSegmentsCache = i_successResponse.UserSegments != null ? new List<string>(i_successResponse.UserSegments) : new List<string>(); 
                        // Receives the response's own list, so a null or empty result sends no
                        // event.
                        sendSegmentsFetchedAnalyticsEvent(i_successResponse.UserSegments);
                        i_successCallback();
                    }
                    else
                    {
                        i_errorCallback();
                    }
                }, 
                (GGRESTErrorResponse i_errorResponse, string i_rawResponse) =>
                {
                    i_errorCallback();
                });
            }
            else if (i_errorCallback != null)
            {
                i_errorCallback();
            }
            else
            {
                throw GGExceptionHelper.CreateException(GGCoreErrors.GENERIC_EXCEPTION, "CRMService.FetchUserSegments method cannot be executed! errorCallback cannot be found! [source:"+GetType().Name+"]");
            }
        }

        public List<string> GetUserSegments()
        {
            // Returns a fresh copy on every call, so callers cannot change the cache. Before any
            // fetch it returns an empty list.
            return localUserSegmentsCache != null ? new List<string>(localUserSegmentsCache) : new List<string>();
        }
        
        //PRIVATE
        private void sendSegmentsFetchedAnalyticsEvent(List<string> i_segments)
        {
            // Analytics is optional: with no service, or no segments, nothing is tracked.
            if (analyticsService != null && i_segments != null && i_segments.Count > 0)
            {
                // The segment list is sent as one JSON array string, for example ["a","b"].
                var customFields = new Dictionary<string, string>() { { "segments", JsonConvert.SerializeObject(i_segments) } };
                analyticsService.TrackEvent("segment", customFields);
            }
        }
    }
}
