using System;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.GameBackend;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    public static class GGCloudSaveFix
    {
        private const string KEY_CLOUD_SAVE_FIX_APPLIED = "cloud_save_fix_applied";
        private const string KEY_SERVOGRAM_ID_MAPPED_ON_LAUNCH = "servogram_id_was_already_mapped_on_launch";
        private const string REQUEST_FIX_DEVICE_MAPPING = "fixDeviceMappings";
        private const string RESPONSE_TYPE_WARNING_MAPPING_NOT_REQUIRED = "WARNING_MAPPING_NOT_REQUIRED";
        private const string RESPONSE_TYPE_USER_DATA_NOT_FOUND = "ERROR_USER_DATA_NOT_FOUND";
        private const string RESPONSE_TYPE_OK = "ok";

        private static bool canApplyFix
        {
            get { return PlayerPrefs.GetInt(KEY_SERVOGRAM_ID_MAPPED_ON_LAUNCH, 0) == 1; }
        }

        private static bool didApplyFix
        {
            get { return PlayerPrefs.GetInt(KEY_CLOUD_SAVE_FIX_APPLIED, 0) == 1; }
        }

        public static void OnLaunch(IPersistencyService db)
         {
         }
         
         public static void OnSuccessfullRequest()
         {
             /*
             * This method should be called when a request to the backend succeeds
             * The request should be one that involes a check for any user data
             */
         }

        public static bool ShouldApplyFix(GameBackendServiceException ex)
        {
            return false;
        }

        public static void ApplyFix(Action<bool> callback)
        {
            LogEventRequest request = new LogEventRequest();
            if (request != null)
            {
                Debug.Log("[CloudSave_DeviceMapping] Sending device mapping request");
                string servogramId = GGServices.GetUserService().GetUserID();
                request.SetEventKey(REQUEST_FIX_DEVICE_MAPPING)
                       .SetEventAttribute("servogramUserID", servogramId)
                       .Send((response) =>
                       {
                           Debug.Log("[CloudSave_DeviceMapping] Response: " + response.JSONString);
                           if (!response.HasErrors)
                           {
                               try
                               {
                                   //Response format: 
                                   // {
                                   //      “@class”:”.LogEventResponse”,
                                   //      “scriptData”: 
                                   //      {
                                   //          “result”:
                                   //          {
                                   //              “data”: 
                                   //              {
                                   //                  “dataSynced”: true/false,
                                   //                  “isActive”: true/false,
                                   //              },
                                   //              “status”: “ok”, //ok / error
                                   //              “type”: “ok / WARNING_MAPPING_NOT_REQUIRED / ERROR_MAPPING”, // ok, if database deleted and mapping requested
                                                                  // WARNING_MAPPING_NOT_REQUIRED, if no action was taken
                                   //          }
                                   //      },
                                   //      “requestId”: “5d8c28ed-e11a-4642-8250-958af52253c9”
                                   //      }
                                   GSData resultData = response.ScriptData.GetGSData("result");
                                   string status = resultData.GetString("status");
                                   string responseType = resultData.GetString("type");
                                   if (status.Equals(RESPONSE_TYPE_OK))
                                   {
                                       if (responseType.Equals(RESPONSE_TYPE_OK))
                                       {
                                           // Valid mapping data has 2 extra fields
                                           // dataSynced -> means is data copied from servogramId to new uid
                                           // isActive -> is appropriate user, session, device set to active
                                           // If dataSynced isActive should be false
                                           GSData data = resultData.GetGSData("data");
                                           bool? dataSynced = data.GetBoolean("dataSynced");
                                           bool? isActive = data.GetBoolean("isActive");

                                           if (dataSynced.HasValue && isActive.HasValue)
                                           {
                                               Debug.Log("[CloudSave_DeviceMapping] Successfully mapped devices");
                                               SetDidApplyFix(true);

                                               // Treat only when data is synced
                                               // otherwise can be this is not the first migrate
                                               if (dataSynced.Value)
                                               {
                                                   #if UNITY_ANDROID
                                                   AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                                                   AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
                                                   AndroidJavaClass Utilities = new AndroidJavaClass("com.brataren.utilitylibrary.Utilities");

                                                   string androidId = Utilities.CallStatic<string>("GetAndroidID", currentActivity);
                                                   string accessToken = GGServices.GetFacebookAdapter().GetCurrentAccessToken();
                                                   if (accessToken == null) {
                                                       accessToken = string.Empty;
                                                   }
                                                    GGAnalyticsHelper.SendCloudMigrateEvent(androidId, accessToken);
                                                   #endif
                                               }

                                               callback?.Invoke(isActive.Value);
                                               return;
                                           }
                                       }
                                       else if (responseType.Equals(RESPONSE_TYPE_WARNING_MAPPING_NOT_REQUIRED))
                                       {
                                           Debug.Log("[CloudSave_DeviceMapping] Mapping is not required");
                                           SetDidApplyFix(true);
                                           callback?.Invoke(true);
                                           return;
                                       }
                                   }

                                   Debug.Log("[CloudSave_DeviceMapping] Error with response");
                                   callback?.Invoke(false);
                               }
                               catch (Exception ex)
                               {
                                   Debug.LogError("[CloudSave_DeviceMapping] Exception while parsing response: " + ex);
                                   callback?.Invoke(false);
                               }
                           }
                           else
                           {
                               Debug.Log("[CloudSave_DeviceMapping] Response has errors: " + response.JSONString);
                               callback?.Invoke(false);
                           }
                       }
                );
            }
            else
            {
                Debug.Log("[CloudSave_DeviceMapping] GS request is null");
                callback?.Invoke(false);
            }
         }

        private static void SetCanApplyFix(bool val)
        {
            PlayerPrefs.SetInt(KEY_SERVOGRAM_ID_MAPPED_ON_LAUNCH, val ? 1 : 0);
            PlayerPrefs.Save();
        }

         private static void SetDidApplyFix(bool val)
         {
             PlayerPrefs.SetInt(KEY_CLOUD_SAVE_FIX_APPLIED, val ? 1 : 0);
             PlayerPrefs.Save();
         }

         private static bool IsUserDataNotFoundException(GameBackendServiceException ex)
         {
             if (!string.IsNullOrEmpty(ex.rawAsJSON))
             {
                 GGCloudHandler.BackendResponse backendResponse = GGJson.Deserialize<GGCloudHandler.BackendResponse>(ex.rawAsJSON);        
                 if (backendResponse != null)
                 {
                     bool isValidResult = (backendResponse.result != null && !string.IsNullOrEmpty(backendResponse.result.type));
                     if (isValidResult)
                     {
                         return backendResponse.result.type.Equals(RESPONSE_TYPE_USER_DATA_NOT_FOUND);
                     }
                 }
             }

             return false;
         }
    }
}
