/*
 * Keeps a device's cloud-save state and drives its exchanges with the game backend. Initialize
 * restores pending ids and older sync bookkeeping, authenticates, and rechecks a device that
 * already has sync enabled. Activate links the account through a Facebook token and either enables
 * sync or returns a GGCloudSaveMismatch, which ResolveMismatch then settles by loading remote
 * data, pushing local data, or disconnecting. Save uploads one batch at a time, guarded by
 * isSyncing, and updates lastSync and lastSuccessfullSync from the result. The enabled flag lives
 * in the GGServices database and the pending ids in GGPersistance, so both outlive the app
 * session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fabric.Crashlytics;
using GameSparks.Api.Responses;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.GameBackend;
using BrataRen.Framework.Services.GameBackend.Authentication;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    public class GGCloudSaveManager
    {
        /// <summary>
        /// True once the backend reports authentication; Activate and Save refuse to run before
        /// that.
        /// </summary>
        public bool isReady => backend.IsAuthenticated;

        /// <summary>
        /// Persisted under is_cloud_sync_enabled and read from the database on each access, so it
        /// is false on a fresh install and survives restarts.
        /// </summary>
        public bool isActive
        {
            get { return GGServices.GetDB().GetBool("is_cloud_sync_enabled", false); }
            private set { GGServices.GetDB().SetBool("is_cloud_sync_enabled", value, true); }
        }

        /// <summary>
        /// Set while an upload started by Save is in flight; a second Save during that time is
        /// rejected instead of queued, and OnApplicationPause reads it to mark an interrupted save.
        /// </summary>
        public bool isSyncing { get; private set; }

        /// <summary>
        /// lastSync describes the most recent attempt and lastSuccessfullSync the most recent
        /// upload that succeeded. Neither is persisted by this class, so both are null at startup,
        /// except that Initialize may fill lastSuccessfullSync from the old last_sync_time key.
        /// </summary>
        public SyncInfo? lastSync { get; private set; }
        public SyncInfo? lastSuccessfullSync { get; private set; }

        /// <summary>
        /// Reports failure when ids are still waiting for upload even if the last attempt
        /// succeeded, or when the last attempt is marked failed.
        /// </summary>
        public bool didLastSyncFail
        {
            get { return HasPending() || (lastSync.HasValue && lastSync.Value.didFail); }
        }

        /// <summary>
        /// Looked up through GGServices on every use rather than cached.
        /// </summary>
        private static IGameBackendService backend
        {
            get { return GGServices.GetGameBackendService(); }
        }

        /// <summary>
        /// Ids of data changed locally but not yet uploaded. Initialize replaces it with the
        /// persisted set, and each mutator below writes it back at once.
        /// </summary>
        private HashSet<string> pendingData = new HashSet<string>();

        /// <summary>
        /// Each branch of this method ends by invoking callback after the matching backend call
        /// reports back, including authentication failure, so the caller can continue startup
        /// whatever the outcome.
        /// </summary>
        public void Initialize(Action callback)
        {
            // Migrate from the previously time bookkeeping
            if (GGServices.GetDB().HasKey("last_sync_time"))
            {
                Debug.Log("[CloudSave] Migrating from previous sync time bookkeeping to the new one.");
                // The old key holds a Windows file time. It becomes lastSuccessfullSync with
                // didFail false and is then removed, so this migration runs at most once.
                var time = DateTime.FromFileTime(GGServices.GetDB().GetLong("last_sync_time", 0L));
                lastSuccessfullSync = new SyncInfo(time, false);
                GGServices.GetDB().Remove("last_sync_time");
            }

            // A null result leaves the empty set from the field initializer in place.
            HashSet<string> pending = GGPersistance.GetObject<HashSet<string>>("pending_data");
            if (pending != null)
            {
                Debug.Log("[CloudSave] There are " + pending.Count + " pending data: (" + string.Join(", ", pending.ToArray()) + ")");
                pendingData = pending;
            }

            // Without the authentication module nothing is contacted and the callback fires
            // immediately.
            AuthenticationGBSModule authModule = backend.GetModule<AuthenticationGBSModule>();
            if (authModule != null)
            {
                authModule.Authenticate(() =>
                {
                    Log("[CloudSave] Backend successfully authenticated");

                    // Only a device that already has sync enabled is rechecked; otherwise
                    // authentication alone completes startup.
                    if (this.isActive)
                    {
                        Log("[CloudSave] Cloud sync is active, will check if player is active");
                        GameBackend.AuthenticationModule.IsPlayerActive(
                            (bool isActive, string reason) =>
                            {
                                GGCloudSaveFix.OnSuccessfullRequest();
                                // A backend answer of not active turns sync off locally and sends
                                // the deactivate analytics event through Deactivate.
                                if (!isActive)
                                {
                                    Log("[CloudSave] Player is not active with reason: " + reason);
                                    Deactivate();
                                }
                                else
                                {
                                    Log("[CloudSave] Player is still active");
                                }
                                callback?.Invoke();
                            },
                            (ex) =>
                            {
                                // Errors are sorted in order: ones GGCloudHandler deems fatal
                                // deactivate the device, ones GGCloudSaveFix.ShouldApplyFix
                                // accepts trigger the device-mapping request, and the rest are
                                // only logged, leaving sync enabled.
                                bool shouldDeactivate = GGCloudHandler.ShouldDeactivatePlayer(ex);
                                if (shouldDeactivate)
                                {
                                    Log("[CloudSave] Fatal error while checking if player is active. Deactivating device: " + ex);
                                    Deactivate();
                                    callback?.Invoke();
                                }
                                else if (GGCloudSaveFix.ShouldApplyFix(ex))
                                {
                                    GGCloudSaveFix.ApplyFix(
                                        (bool isPlayerActive) =>
                                        {
                                            // ApplyFix passes false for error responses and parse
                                            // exceptions too, so any failed mapping request also
                                            // deactivates the device.
                                            if (!isPlayerActive)
                                            {
                                                Log("[CloudSave] Error after applying fix. Deactivating device: " + ex);
                                                Deactivate();
                                            }
                                            callback?.Invoke();
                                        }
                                    );
                                }
                                else
                                {
                                    Log("[CloudSave] Device mapping won't be tried");
                                    Log("[CloudSave] Error while checking if player is active: " + ex);
                                    callback?.Invoke();
                                }
                            }
                        );
                    }
                    else
                    {
                        callback?.Invoke();
                    }
                },
                (ex) =>
                {
                    Log("[CloudSave] Error while authenticating to backend: " + ex);
                    callback?.Invoke();
                });
            }
            else
            {
                Log("[CloudSave] Enabling cloud save failed! GameBackend Authentication module is not ready!");
                callback?.Invoke();
            }
        }

        /// <summary>
        /// Enables cloud sync for the account behind i_accessToken. isActive becomes true only when
        /// the backend holds no save data for that account; if data exists, isActive is left
        /// unchanged and the mismatch is handed back for ResolveMismatch.
        /// </summary>
        public void Activate(string i_accessToken, Action<Result, GGCloudSaveMismatch> callback)
        {
            if (!isReady)
            {
                Log("[CloudSave] Is not authenticated with backend");
                callback?.Invoke(Result.Fail_NotAuthenticated, null);
                return;
            }

            GameBackend.PersistencyModule.SyncDataWithFacebookAuth(
                i_accessToken,
                (remoteData) =>
                {
                    Log("[CloudSave] Activation successfull");
                    GGCloudSaveFix.OnSuccessfullRequest();

                    if (GGCloudHandler.HasRemoteSaveData(remoteData))
                    {
                        Log("[CloudSave] Mismatch!");
                        // With a null callback a found mismatch is dropped and nothing changes
                        // locally.
                        if (callback != null)
                        {
                            var mismatchData = GGCloudHandler.CreateMismatchData(remoteData);
                            // A null result from CreateMismatchData is reported as
                            // Fail_Mismatch_Not_Created instead of being handed on.
                            if (mismatchData == null)
                            {
                                Log("[CloudSave] Cloudn't create mismatch data");
                                callback?.Invoke(Result.Fail_Mismatch_Not_Created, null);
                            }
                            else
                            {
                                callback.Invoke(Result.Mismatch_Found, mismatchData);
                            }
                        }
                    }
                    else
                    {
                        Log("[CloudSave] No mismatch");
                        isActive = true;
                        callback?.Invoke(Result.Success, null);
                    }
                },
                (ex) =>
                {
                    // On failure isActive is written explicitly: false, unless the device-mapping
                    // request reports the player active, which counts as success.
                    if (GGCloudSaveFix.ShouldApplyFix(ex))
                    {
                        GGCloudSaveFix.ApplyFix((isPlayerActive) =>
                        {
                            if (isPlayerActive)
                            {
                                isActive = true;
                                callback?.Invoke(Result.Success, null);
                            }
                            else
                            {
                                Log("[CloudSave] Error while activating with backend: " + ex);
                                isActive = false;
                                callback?.Invoke(Result.Apply_Fix_Fail, null);
                            }
                        });
                    }
                    else
                    {
                        Log("[CloudSave] Device mapping won't be tried");
                        Log("[CloudSave] Error while activating with backend: " + ex);
                        isActive = false;
                        callback?.Invoke(Result.Fail_Backend, null);
                    }
                }
            );
        }

        /// <summary>
        /// Only clears the local flag and records analytics; pending ids and the sync timestamps
        /// are left untouched.
        /// </summary>
        public void Deactivate()
        {
            isActive = false;
            Log("[CloudSave] Deactivated cloud save");

            GGAnalyticsHelper.SendCloudSaveEvent(
                "deactivate",
                GGAnalyticsHelper.GetCurrentScreenId(),
                null
            );
        }

        /// <summary>
        /// Checks the same two conditions Save checks first. It ignores isSyncing, so a true result
        /// can still end in a skipped Save.
        /// </summary>
        public bool CanSave()
        {
            return isReady && isActive;
        }

        /// <summary>
        /// Settles a mismatch from Activate with the option the player picked; the callback reports
        /// whether the chosen path completed.
        /// </summary>
        public void ResolveMismatch(GGCloudSaveMismatch mismatchData, GGCloudSaveMismatch.Action chosenOption, Action<bool> callback)
        {
            switch (chosenOption)
            {
                // Disconnecting keeps local data and needs no backend call.
                case GGCloudSaveMismatch.Action.KeepLocalAndDisconnect:
                    isActive = false;
                    callback?.Invoke(true);
                    break;

                case GGCloudSaveMismatch.Action.LoadFromRemote:
                    {
                        // A null extract fails the resolve before any local data is touched.
                        string save_data = GGCloudHandler.ExtractSaveDataFromRemoteData(mismatchData.remoteData);
                        if (save_data == null)
                        {
                            callback?.Invoke(false);
                            return;
                        }

                        GGSyncManager.SetEnabled(true);

                        // The remote string is a JSON map of key to text. SplitMigratedData sorts
                        // its values into JSON sync objects and raw binary, and the binary part is
                        // converted separately by GGSaveLoad.
                        var deserializedData = DeserializeSaveString(save_data);
                        CloudSaveSplitData splitData = SplitMigratedData(deserializedData);
                        var syncObjFromBinary = GGSaveLoad.DeserializeSaveDataIntoSyncObjects(splitData.dataBinary);
                        // If sync object exist in both, then use the one from splitData.dataSyncObject.
                        // Giving this precedence to dataSyncObject.
                        var combinedSyncObjs = new Dictionary<string, GGSyncObject>(splitData.dataSyncObject);
                        // When the binary conversion yields a key already taken from
                        // dataSyncObject, the binary-derived object is skipped; for example key x
                        // from both sources keeps the dataSyncObject copy.
                        foreach (var keyValue in syncObjFromBinary)
                        {
                            if (combinedSyncObjs.ContainsKey(keyValue.Key))
                            {
                                continue;
                            }
                            combinedSyncObjs.Add(keyValue.Key, keyValue.Value);
                        }

                        // Local sync data is cleared first so the remote set replaces it rather
                        // than merging with it. If the write fails, cloud save is deactivated and
                        // false is reported.
                        GGSyncManager.Instance.ClearAllData();
                        GGSaveLoad.SaveAllSyncObjects(combinedSyncObjs, (success) =>
                        {
                            if (!success)
                            {
                                GuiManager.ErrorMessage("Failed to save remote cloud data! Deactivating cloud saves...");
                                Deactivate();
                                callback?.Invoke(false);
                                return;
                            }

                            isActive = true;

                            // Data from migration is split between Dictionary<string, byte[]> (raw binary data) and
                            // Dictionary<string, GGSyncObject> (Json object data), since they require different
                            // serialization methods. If and only if there is binary data, resave it all to cloud in Json format.
                            bool cloudSaveJson = splitData.dataBinary.Count > 0;
                            if (cloudSaveJson)
                            {
                                GGSaveLoad.CloudSaveAll(callback);
                            }
                            else
                            {
                                callback?.Invoke(true);
                            }
                        });

                        break;
                    }

                case GGCloudSaveMismatch.Action.OverrideRemoteWithLocal:
                    isActive = true;
                    // Local state is pushed as the new cloud copy. The callback reports isActive
                    // as it stands when the upload finishes, not the upload's own success flag.
                    GGSaveLoad.CloudSaveAll((_) =>
                    {
                        callback?.Invoke(isActive);
                    });
                    break;
            }
        }

        /// <summary>
        /// Output of SplitMigratedData. Each source key lands in at most one of the two maps, or in
        /// neither when its value is empty or unreadable.
        /// </summary>
        public struct CloudSaveSplitData {
            public Dictionary<string, byte[]> dataBinary;
            public Dictionary<string, GGSyncObject> dataSyncObject;
        }

        /// <summary>
        /// Sorts each migrated value by its decoded bytes: gzipped content is decompressed and
        /// parsed as a GGSyncObject, other valid base64 is kept as raw bytes, and text that is not
        /// base64 is reported to Crashlytics and dropped.
        /// </summary>
        public static CloudSaveSplitData SplitMigratedData(Dictionary<string, string> saveData) {
            var data = new CloudSaveSplitData{
                dataBinary = new Dictionary<string, byte[]>(),
                dataSyncObject = new Dictionary<string, GGSyncObject>(),
            };

            foreach (KeyValuePair<string, string> entry in saveData)
            {
                if (string.IsNullOrEmpty(entry.Value))
                {
                    continue;
                }

                byte[] base64Decoded = TryConvertFromBase64(entry.Value);
                if (base64Decoded != null)
                {
                    bool isGZipped = GGSaveLoad.IsGZipped(base64Decoded);
                    if (isGZipped)
                    {
                        string decompressed = GGSaveLoad.Decompress(base64Decoded);
                        GGSyncObject toDeserialize = TryConvertFromJson(decompressed);
                        // Gzipped entries that fail to parse, or parse to an empty object, are
                        // dropped without a report.
                        if (toDeserialize != null && !toDeserialize.IsEmpty())
                        {
                            data.dataSyncObject.Add(entry.Key, toDeserialize);
                        }
                    }
                    else
                    {
                        data.dataBinary.Add(entry.Key, base64Decoded);
                    }
                }
                else
                {
                    Crashlytics.RecordCustomException("InvalidCloudDataFormat", string.Format("Couldn't deserialize {0}", entry.Key), string.Empty);
                }
            }

            return data;
        }

        /// <summary>
        /// Any exception from the GGSyncObject constructor becomes null, which the caller skips.
        /// </summary>
        private static GGSyncObject TryConvertFromJson(string jsonStr) {
            try
            {
                return new GGSyncObject(jsonStr);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Convert.FromBase64String throws FormatException on a bad length or character; mapping
        /// that to null keeps one bad entry from stopping the loop over the rest.
        /// </summary>
        private static byte[] TryConvertFromBase64(string base64Str) {
            try
            {
                return Convert.FromBase64String(base64Str);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static Dictionary<string, string> DeserializeSaveString(string json)
        {
            return GGJson.Deserialize<Dictionary<string, string>>(json);
        }

        /// <summary>
        /// Uploads data as one batch, passing isPartial through to GGCloudHandler.UploadSaveData.
        /// The callback gets false without any backend contact when not ready, not active, or while
        /// another Save is still running.
        /// </summary>
        public void Save(Dictionary<string, string> data, bool isPartial, Action<bool> callback)
        {
            if (!isReady || !isActive)
            {
                callback?.Invoke(false);
                return;
            }

            if (isSyncing)
            {
                Debug.Log("[CloudSave] Is already saving. Will skip.");
                callback?.Invoke(false);
                return;
            }

            isSyncing = true;
            // The attempt is recorded before the upload: the time already stored is kept, or now
            // is used when there is none, and didFail is cleared until the result arrives.
            lastSync = new SyncInfo(
                lastSync.HasValue ? lastSync.Value.time : DateTime.Now
            ,false);
            
            Log("[CloudSave] Saving: " + string.Join(", ", data.Keys.ToArray()));
            GGCloudHandler.UploadSaveData(data, isPartial,
                result =>
                {
                    // isSyncing is cleared first so the caller's callback may start another Save.
                    isSyncing = false;
                    var didSucceed = result == GGCloudHandler.Result.Success;

                    if (didSucceed)
                    {
                        // Only the keys in this batch leave the pending set; other pending ids
                        // stay.
                        ClearPending(data.Keys);
                        lastSuccessfullSync = new SyncInfo(DateTime.Now, false);
                    }

                    lastSync = new SyncInfo(
                        lastSync.Value.time,
                        !didSucceed
                    );

                    // A device the backend reports as deactivated also turns sync off here; the
                    // callback still receives false.
                    if (result == GGCloudHandler.Result.Fail_DeactivedDevice)
                    {
                        Deactivate();
                    }

                    callback?.Invoke(didSucceed);
                }
            );
        }

        /// <summary>
        /// Pending ids are written out on every pause. A save still in flight is marked failed;
        /// lastSync always has a value here because Save assigns it before starting the upload.
        /// </summary>
        public void OnApplicationPause()
        {
            PersistPending();

            if (isActive && isSyncing)
            {
                lastSync = new SyncInfo(lastSync.Value.time, true);
            }
        }

        private static void Log(string message)
        {
            Debug.Log(message);
        }

        /// <summary>
        /// A value type, so every update in this class builds a new instance instead of changing a
        /// field in place.
        /// </summary>
        public struct SyncInfo
        {
            public DateTime time;
            public bool didFail;

            public SyncInfo(DateTime time, bool didFail)
            {
                this.time = time;
                this.didFail = didFail;
            }
        }

        /// <summary>
        /// Outcomes Activate reports; Mismatch_Found is the only one that comes with a
        /// GGCloudSaveMismatch.
        /// </summary>
        public enum Result
        {
            Success,
            Fail_NotAuthenticated,
            Mismatch_Found,
            Fail_Backend,
            Apply_Fix_Fail,
            Fail_Mismatch_Not_Created
        }

        /// <summary>
        /// Each of these three mutators persists the whole set right away.
        /// </summary>
        public void SetPending(IEnumerable<string> ids)
        {
            pendingData.UnionWith(ids);
            PersistPending();
        }

        public void ClearPending(IEnumerable<string> ids)
        {
            pendingData.ExceptWith(ids);
            PersistPending();
        }

        public void ClearPendingAll()
        {
            pendingData.Clear();
            PersistPending();
        }

        public void PersistPending()
        {
            GGPersistance.SetObject("pending_data", pendingData);
        }

        /// <summary>
        /// Returns the live set, not a copy; changes made through it are not persisted until
        /// PersistPending runs.
        /// </summary>
        public HashSet<string> GetPending()
        {
            return pendingData;
        }

        public bool HasPending()
        {
            return pendingData.Count > 0;
        }
    }
}
