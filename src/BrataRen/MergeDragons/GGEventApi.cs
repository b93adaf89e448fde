/*
 * Fetches a live event's JSON from the EOS assignments service in two steps and caches the results
 * per id in PlayerPrefs. RequestEvent gets the player's ZID, then asks for the event key unless
 * one is already stored; the key is then sent as a custom attribute in a second request whose
 * reply carries the event data passed to the callback. The request id fields guard against
 * overlapping requests and stale replies, and any error or no-event reply clears the cache, so the
 * next call starts again from the key step. The two serializable classes at the end pair a game
 * action with reward multiplier settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fabric.Crashlytics;
using BrataRen.Framework.Services.CRMService.WellezoEOS;
using BrataRen.Framework.Services.CRMService.WellezoEOS.Request;
using BrataRen.Framework.Services.CRMService.WellezoEOS.Response;
using BrataRen.Framework.Services.ID;
using BrataRen.MergeDragons.Goals;

using UnityEngine;

namespace BrataRen.MergeDragons
{
    public class GGEventApi
    {
        public readonly string id;

        private IZIDService _zid;
        private WellezoEOSAdapter _eos;

        /// <summary>
        /// Non-empty while a key or data request is awaiting its reply.
        /// </summary>
        private string eventRequestId;
        private string dataRequestId;

        private const string ERROR_CODE_NO_EVENT = "NO_EVENT";

        public GGEventApi(WellezoEOSAdapter eos, IZIDService zid, string id)
        {
            this.id = id;
            _eos = eos;
            _zid = zid;
        }

        /// <summary>
        /// Stored under a key built from id, so each instance keeps its own cached event across
        /// sessions; the setter saves PlayerPrefs immediately.
        /// </summary>
        public string eventId
        {
            get => PlayerPrefs.GetString($"eos_{id}_event_id", null);
            private set
            {
                PlayerPrefs.SetString($"eos_{id}_event_id", value);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Unlike the other values this one is held only in memory, so after a restart it is null
        /// until RequestEventData succeeds again.
        /// </summary>
        public string eventData { get; private set; }

        public string eventVariantKey
        {
            get => PlayerPrefs.GetString($"eos_{id}_event_variant", null);
            private set
            {
                PlayerPrefs.SetString($"eos_{id}_event_variant", value);
                PlayerPrefs.Save();
            }
        }

        public string dataVariantKey
        {
            get => PlayerPrefs.GetString($"eos_{id}_data_variant", null);
            private set
            {
                PlayerPrefs.SetString($"eos_{id}_data_variant", value);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Resets both variants, the data and the stored event id, so the next RequestEvent asks
        /// for a new event key.
        /// </summary>
        public void ClearCache()
        {
            eventVariantKey = null;
            dataVariantKey = null;
            eventData = null;
            eventId = null;
        }

        public void RequestEvent(Dictionary<string, object> attributes, Action<string> callback)
        {
            // While either request is in flight the call returns at once, and this callback is
            // never invoked.
            if (!string.IsNullOrEmpty(eventRequestId) || !string.IsNullOrEmpty(dataRequestId))
            {
                return;
            }

            _zid.GetZID(
                zid =>
                {
                    // A stored event id skips the key request and goes straight to the data
                    // request.
                    if (string.IsNullOrEmpty(eventId))
                    {
                        RequestEventKey(zid, attributes, callback);
                    }
                    else
                    {
                        RequestEventData(zid, eventId, attributes, callback);
                    }
                },
                () =>
                {
                    LogException("zid retrieval failed");
                    callback?.Invoke(null);
                }
            );
        }

        private void RequestEventKey(string zid, Dictionary<string, object> attributes, Action<string> callback)
        {
            eventRequestId = GenerateRequestId(id);

            // Null attributes become an empty dictionary, and that same object is handed on to
            // RequestEventData.
            var attrs = attributes ?? new Dictionary<string, object>();

            var requestEosAssignments = new EOSGetAssignmetsRequest
            {
                Attributes = attrs,
                Assignments = new List<Dictionary<string, object>>
                {
                    new Dictionary<string, object> { { "experiment", id } }
                }
            };

            _eos.GetAssignments(eventRequestId, zid, requestEosAssignments,
                (id, response, rawResponse) =>
                {
                    // The lambda's id parameter is the returned request id and hides the id field;
                    // a reply for another request is logged and dropped, leaving the pending id
                    // set.
                    if (eventRequestId != id)
                    {
                        LogException("got incorrect request id back");
                        return;
                    }

                    // Cleared so the guard in RequestEvent lets a later call through once this
                    // chain ends.
                    eventRequestId = null;

                    var eventKeyResponse = ParseEventKey(response);

                    if (string.IsNullOrEmpty(eventKeyResponse.errorCode))
                    {
                        Log($"Resolved event key: {eventKeyResponse.key}");
                        eventId = eventKeyResponse.key;
                        eventVariantKey = eventKeyResponse.variant;
                        RequestEventData(zid, eventId, attrs, callback);
                    }
                    else
                    {
                        // On any error the cached key is dropped as well; NO_EVENT is an expected
                        // outcome and is not reported to Crashlytics.
                        ClearCache();

                        if (eventKeyResponse.errorCode != ERROR_CODE_NO_EVENT)
                        {
                            LogException($"{eventKeyResponse.errorCode}");
                        }

                        callback?.Invoke(null);
                    }
                },
                (id, response, rawResponse) =>
                {
                    // Failure replies for a different request are ignored without logging, unlike
                    // the success path.
                    if (eventRequestId != id)
                    {
                        return;
                    }

                    LogException($"{response.ErrorCode} - {response.ErrorMessage}");
                    eventRequestId = null;
                    callback?.Invoke(null);
                }
            );
        }

        private EventKeyResponse ParseEventKey(EOSGetAssignmentsResponse response)
        {
            // The entry is picked by the fixed name md_main_event; SingleOrDefault throws
            // InvalidOperationException if two entries share it.
            var result = response?.Data?.SingleOrDefault(r => r.Experiment == "md_main_event");
            if (result == null)
            {
                return new EventKeyResponse { errorCode = "INVALID_RESPONSE" };
            }

            if (result.Error != null)
            {
                // PLATFORM_NOT_FOUND maps to NO_EVENT, as do the holdout and control variants
                // below, so they end quietly with a null result.
                if (result.Error.Code == "PLATFORM_NOT_FOUND")
                {
                    return new EventKeyResponse {errorCode = ERROR_CODE_NO_EVENT};
                }

                return new EventKeyResponse {errorCode = result.Error.Code};
            }
            
            if (result.Variant == "holdout" || result.Variant == "control")
            {
                return new EventKeyResponse { errorCode = ERROR_CODE_NO_EVENT };
            }

            var key = result.Variables?.Data;

            if (string.IsNullOrEmpty(key))
            {
                return new EventKeyResponse { errorCode = "MISSING_DATA" };
            }

            return new EventKeyResponse {variant = result.Variant, key = key};
        }

        private struct EventKeyResponse
        {
            public string errorCode;
            public string variant;
            public string key;
        }

        private void RequestEventData(string zid, string key, Dictionary<string, object> attributes,
            Action<string> callback)
        {
            dataRequestId = GenerateRequestId(key);


            // The event key goes into a copy, so the caller's attributes stay as they were.
            var attrs = attributes != null ? new Dictionary<string, object>(attributes) : new Dictionary<string, object>();
            // Apart from this attribute and the experiment name, the data request is built like
            // the key request.
            attrs["request.custom.eventkey"] = key;

            var requestEosAssignments = new EOSGetAssignmetsRequest
            {
                Attributes = attrs,
                Assignments = new List<Dictionary<string, object>>
                {
                    new Dictionary<string, object>
                    {
                        {
                            "experiment",
                            "md_event_data"
                        }
                    }
                }
            };


            _eos.GetAssignments(dataRequestId, zid, requestEosAssignments,
                (id, response, rawResponse) =>
                {
                    if (dataRequestId != id)
                    {
                        LogException("got incorrect request id back");
                        return;
                    }

                    dataRequestId = null;

                    var eventDataResponse = ParseEventDataResponse(response);
                    if (string.IsNullOrEmpty(eventDataResponse.errorCode))
                    {
                        Log($"Resolved data: {eventDataResponse.json}");
                        // On success the JSON stays only in memory, while the variant is written
                        // to PlayerPrefs.
                        eventData = eventDataResponse.json;
                        dataVariantKey = eventDataResponse.variant;
                    }
                    else
                    {
                        ClearCache();
                        if (eventDataResponse.errorCode != ERROR_CODE_NO_EVENT)
                        {
                            LogException($"{eventDataResponse.errorCode}");
                        }
                    }

                    // After an error ClearCache has set eventData to null, so the callback gets
                    // null in that case too.
                    callback?.Invoke(eventData);
                },
                (id, response, rawResponse) =>
                {
                    if (dataRequestId != id)
                    {
                        return;
                    }

                    LogException($"{response.ErrorCode} - {response.ErrorMessage}");
                    dataRequestId = null;
                    callback?.Invoke(null);
                });
        }

        private EventDataResponse ParseEventDataResponse(EOSGetAssignmentsResponse response)
        {
            var result = response?.Data?.SingleOrDefault(r => r.Experiment == "md_event_data");

            if (result == null)
            {
                return new EventDataResponse {errorCode = "INVALID_RESPONSE"};
            }

            if (result.Error != null)
            {
                if (result.Error.Code == "PLATFORM_NOT_FOUND")
                {
                    return new EventDataResponse {errorCode = ERROR_CODE_NO_EVENT};
                }

                return new EventDataResponse {errorCode = result.Error.Code};
            }
            
            if (result.Variant == "holdout" || result.Variant == "control")
            {
                return new EventDataResponse { errorCode = ERROR_CODE_NO_EVENT };
            }

            var data = result.Variables?.Data;

            if (string.IsNullOrEmpty(data))
            {
                return new EventDataResponse {errorCode = "MISSING_DATA"};
            }

            return new EventDataResponse {variant = result.Variant, json = data};
        }

        private struct EventDataResponse
        {
            public string errorCode;
            public string variant;
            public string json;
        }

        /// <summary>
        /// Returns the key unchanged, so the request ids are the experiment id and the event key.
        /// </summary>
        private string GenerateRequestId(string key)
        {
            return $"{key}";
        }

        /// <summary>
        /// Calls are kept only when the ADHOC symbol is defined; without it their string arguments
        /// are not evaluated either.
        /// </summary>
        [System.Diagnostics.Conditional("ADHOC")]
        private void Log(string msg)
        {
            Debug.Log($"[Event] {msg}");
        }

        /// <summary>
        /// Reports the message to Crashlytics as a custom EosEventException with the current stack
        /// trace; nothing is written to the Unity console.
        /// </summary>
        private void LogException(string code)
        {
            Crashlytics.RecordCustomException("EosEventException", code, Environment.StackTrace);
        }
    }


    [Serializable]
    public class GGeventActionRewardMultiplier
    {
        public string PrefabName;
        public RarityID BreedRarity;
        /// <summary>
        /// Starts as CategoryID.ANY unless the deserialized data sets it.
        /// </summary>
        public CategoryID Category = CategoryID.ANY;
        public int Level;
        public int CurrencyMultiplier;
    }

    [Serializable]
    public class GGEventActionReward
    {
        public GameActionTypeID Action;
        public GGeventActionRewardMultiplier[] Multipliers;
    }
}
