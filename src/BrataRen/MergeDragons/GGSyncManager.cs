/*
 * Keeps the game's save data as a local snapshot, applies actions to it, and sends non-offline
 * actions to a server through a connection supplied by a subclass. ApplyActionToGameState applies
 * an action to the local snapshot first and then queues it. A synchronous action starts a send at
 * once on the host MonoBehaviour. Asynchronous ones wait for UpdateTask, a coroutine started by
 * CreateInstance that runs until an error status is set. Each send in DoNextUpdate drains queued
 * snapshots, merges runs of same-type patches into server commands, wraps several into one
 * sequence command, and waits for the reply from ExecuteSyncCommand, with warning, timeout and
 * reconnect steps. CreateInstance must run first, since Instance and the coroutine host are only
 * set there; an error status then lasts for the rest of the instance's life.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Fabric.Crashlytics;

namespace BrataRen.MergeDragons
{
    public abstract class GGSyncManager
    {
        // Waiting (in seconds) after generating an update before performing another update.
        // This allows multiple snapshots to queue up before updating, since sometimes they overlap.
        private const float BATCH_UPDATE_INTERVAL = 1f;

        // Waiting (in seconds) for a response to an update before showing UI warning with loading spinner.
        private const float CONNECTION_TIMEOUT_WARNING = 8f;

        // Waiting (in seconds) after a connection error before sending out a Disconnect event notice.
        private const float CONNECTION_TIMEOUT_ERROR = 11f;

        // Waiting (in seconds) after a timeout for the client to establish a new socket connection before giving up.
        private const float CONNECTION_TIMEOUT_AUTO_RECONNECT = 3f;

        // Waiting (in seconds) before repeating connection error event broadcast.
        private const float CONNECTION_TIMEOUT_RETHROW = 5f;

        /// <summary>
        /// The two file ids that IsFileProtected reports while protection is on; SyncObjectHasData
        /// also gives these same ids their own emptiness checks.
        /// </summary>
        protected static readonly List<string> ProtectedFiles = new List<string>
        {
            "Level_Home",
            "_ownedMonsters"
        };

        public delegate void ConnectionErrorEvent(string reason);
        public delegate void ConnectionFailedEvent();
        public delegate void ConnectionWarningEvent(bool show);
        public delegate void ReconnectEvent();
        public delegate void SyncErrorEvent(string errorCode, string errorMessage);

        /// <summary>
        /// These are public delegate fields, not events, so outside code can invoke them or replace
        /// earlier subscribers with a plain assignment; every call to them in this class checks for
        /// null first.
        /// </summary>
        public ConnectionWarningEvent OnConnectionWarningEvent;
        public ConnectionErrorEvent OnConnectionErrorEvent;
        public ConnectionFailedEvent OnConnectionFailedEvent;
        public SyncErrorEvent OnSyncErrorEvent;
        public ReconnectEvent OnReconnectEvent;
        
        /// <summary>
        /// Time.time when the link was last marked lost or when CNX_WAITING was last repeated;
        /// RethrowConnectionError measures its interval from this mark.
        /// </summary>
        float _disconnectionTime;

        static bool _enableFileProtection = true;
        public static bool IsEnabled { get; private set; }

        /// <summary>
        /// While the app config's progress-loss detection is off, this reads false and any set
        /// stores false, so setting true then has no effect and also overwrites an earlier stored
        /// true.
        /// </summary>
        public static bool EnableFileProtection
        {
            get
            {
                if (!MergeDragonsAppConfig.PROGRESS_LOSS_DETECTION_ENABLED)
                {
                    return false;
                }
                return _enableFileProtection;
            }
            set
            {
                if (!MergeDragonsAppConfig.PROGRESS_LOSS_DETECTION_ENABLED)
                {
                    _enableFileProtection = false;
                }
                else
                {
                    _enableFileProtection = value;
                }
            }
        }

        /// <summary>
        /// True only when protection is on and the id is in ProtectedFiles: "Level_Home" gives
        /// true, any other id false, and both give false with protection off.
        /// </summary>
        public static bool IsFileProtected(string fileId)
        {
            return EnableFileProtection && ProtectedFiles.Contains(fileId);
        }

        protected GGSyncManager()
        {
        }

        static GGSyncManager _instance = null;

        /// <summary>
        /// Null until CreateInstance runs.
        /// </summary>
        public static GGSyncManager Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Replaces any earlier instance, stopping its update task, and starts the new one right
        /// away. The coroutine host must be an active MonoBehaviour, since UpdateTask and
        /// synchronous flushes run on it.
        /// </summary>
        public static void CreateInstance (GGSyncManager instance, MonoBehaviour coroutineBehaviour)
        {
            // Stops the replaced instance's loop on its own host; otherwise it would keep running
            // and sending its own queue alongside the new one.
            if (_instance != null && _instance._coroutineBehaviour != null && _instance._updateTask != null)
            {
                _instance._coroutineBehaviour.StopCoroutine(_instance._updateTask);
            }
            _instance = instance;
            _instance.Start (coroutineBehaviour);
        }

        /// <summary>
        /// In this base version only the local snapshot is cleared; queued snapshots and flush
        /// requests stay and are still sent.
        /// </summary>
        public virtual void ClearAllData()
        {
            _gameState.Clear();
        }

        /// <summary>
        /// Setting Error ends UpdateTask at its next loop check and makes IsConnected false.
        /// _updateStatus is private and nothing here sets it back to Ok, so the instance stays in
        /// error from then on.
        /// </summary>
        protected void ThrowInternalError(string errorCode, string errorMessage)
        {
            _updateStatus = UpdateStatus.Error;
            _errorStatus.code = errorCode;
            _errorStatus.message = errorMessage;
            string log = string.Format("[GGSyncManager] Internal error, code={0}, reason={1}", errorCode, errorMessage);
            Crashlytics.SetKeyValue("sync_error", errorCode);
            Crashlytics.RecordCustomException(errorCode, log, Environment.StackTrace);
            GGAnalyticsHelper.SendSaveEvent(errorCode);
            Debug.LogError(log);
        }

        /// <summary>
        /// Both parts count: _isConnected drops during a timeout and reconnect, while _updateStatus
        /// changes once any error occurs.
        /// </summary>
        public bool IsConnected()
        {
            return _isConnected && _updateStatus == UpdateStatus.Ok;
        }

        /// <summary>
        /// Ok is the first member and so the default value of _updateStatus, which is how a new
        /// instance starts healthy.
        /// </summary>
        private enum UpdateStatus
        {
            Ok,
            Error
        }

        /// <summary>
        /// WaitingForResponse is 0. DoNextUpdate resets to it before each send and polls until the
        /// reply callback changes it.
        /// </summary>
        protected enum ReturnCode
        {
            WaitingForResponse = 0,
            Success = 1,
            ERROR = 1000,
            TIMEOUT = 1001
        }

        protected struct ResponseStatus
        {
            public ReturnCode returnCode;
            public string response;
        }

        protected struct ErrorStatus
        {
            public string code;
            public string message;
        }

        // Connection
        protected abstract void DoStart();

        // Reconnect procedures
        protected abstract void DoReconnect();

        // Generate update request from snapshot and execute with connection
        protected abstract void ExecuteSyncCommand(ISyncCommand serverAction, Action<ResponseStatus, ErrorStatus> callback);

        // Load game state
        public abstract void LoadGameState(Action<bool> callback);

        // Query latest data for all synchronized files
        public abstract void QueryAllData();
        
        /// <summary>
        /// Besides storing the flag, it mirrors it to a Crashlytics key so the value appears
        /// alongside crash reports.
        /// </summary>
        public static void SetEnabled(bool val)
        {
            IsEnabled = val;
            
            Crashlytics.SetKeyValue(
                "new_save_system_enabled",
                IsEnabled.ToString()
            );
        }

        // Game state
        private GGMutableSnapshot _gameState = new GGMutableSnapshot();
        /// <summary>
        /// Actions waiting to go to the server, in the order applied. DoNextUpdate removes them
        /// from the front, and both a synchronous send and UpdateTask draw from this one queue.
        /// </summary>
        private readonly Queue<GGSyncAction> _pendingSnapshots = new Queue<GGSyncAction>();
        /// <summary>
        /// Starts true. DoNextUpdate clears it on a timeout and nothing in this class sets it back,
        /// so the subclass must do so to end the reconnect waits.
        /// </summary>
        protected bool _isConnected = true;

        // Return values
        private Queue<Action<bool>> _flushRequests = new Queue<Action<bool>>();
        private string _returnResponse = string.Empty;

        // Coroutine support
        private MonoBehaviour _coroutineBehaviour;
        /// <summary>
        /// Handle of the running UpdateTask, kept so CreateInstance can stop it and Start can
        /// refuse to start a second one.
        /// </summary>
        private Coroutine _updateTask;
        private UpdateStatus _updateStatus;
        /// <summary>
        /// Code of the last finished DoNextUpdate. It is read only when UpdateTask shuts down, to
        /// pick which event to raise.
        /// </summary>
        private ReturnCode _returnCode;
        /// <summary>
        /// Written by ThrowInternalError, by failed replies and by the timeout branch, and read
        /// through ErrorCode, ErrorMessage and the shutdown report; every send shares this one
        /// value.
        /// </summary>
        private ErrorStatus _errorStatus;
        
        public string ErrorCode
        {
            get
            {
                return _errorStatus.code;
            }
        }
        
        public string ErrorMessage
        {
            get
            {
                return _errorStatus.message;
            }
        }

        private GGSyncObject _lastPayload = new GGSyncObject();

        private void Start(MonoBehaviour coroutineBehaviour)
        {
            // Start task
            _coroutineBehaviour = coroutineBehaviour;
            // The subclass's connection setup runs before the update coroutine is started, so it
            // happens ahead of the first loop pass.
            DoStart();
            // A new instance has no task yet. A non-null handle here means this instance was
            // started before, which is logged and reported instead of starting a second loop.
            if (_updateTask == null)
            {
                _updateTask = _coroutineBehaviour.StartCoroutine(UpdateTask());
            }
            else
            {
                var log = "[GGSyncManager] Failed to start update task!";
                Crashlytics.RecordCustomException("GGSyncException", log, Environment.StackTrace);
                GGAnalyticsHelper.SendSaveEvent("ggsync_startup_failed");
                Debug.LogError(log);
            }
        }

        public string[] GetFilenames()
        {
            return _gameState.fileNames.ToArray();
        }
        
        public GGSyncObject GetGameState(string filename)
        {
            return _gameState.GetFile(filename);
        }

        /// <summary>
        /// Returns the stored object itself when it already is a T; otherwise it returns a new T
        /// filled by Copy from it, so only the first case hands back the stored instance.
        /// </summary>
        public T GetGameState<T>(string filename) where T : GGSyncObject, new()
        {
            GGSyncObject gameState = GetGameState(filename);
            T returnObject = gameState as T;
            if (returnObject == null)
            {
                returnObject = new T();
                returnObject.Copy(gameState);
            }
            return returnObject;
        }

        public bool ApplyActionToGameState(SyncType syncType, SyncAction syncAction)
        {
            return ApplyActionToGameState(new GGSyncAction(syncType, syncAction), null);
        }

        /// <summary>
        /// The action is applied to the local snapshot and checked first, so one that fails or
        /// leaves the state empty raises an internal error and is not queued. Offline actions stay
        /// local, synchronous ones are queued and sent at once, and asynchronous ones wait for
        /// UpdateTask. A true result means the local apply worked; the server result of a
        /// synchronous send arrives later through flushRequest.
        /// </summary>
        public bool ApplyActionToGameState(GGSyncAction action, Action<bool> flushRequest = null)
        {
            bool bSuccess = _gameState.ConsumeAction(action);
            if (!bSuccess)
            {
                ThrowInternalError("ACTION_FAILED", "Failed to consume a sync action: " + action.syncType);
                return false;
            }
            if (_gameState.IsEmpty())
            {
                ThrowInternalError("EMPTY_GAMESTATE", "Game state is empty after applying action: " + action.syncType);
                return false;
            }
            switch (action.syncType)
            {
                case SyncType.Offline:
                    break;
                case SyncType.Synchronous:
                    _pendingSnapshots.Enqueue(action);
                    // The wrapper is non-null even when flushRequest is null, so DoNextUpdate
                    // drains the whole queue up to the first wallet transaction, including earlier
                    // asynchronous snapshots.
                    Flush (SyncType.Synchronous, result =>
                        {
                            flushRequest?.Invoke(result);
                        }
                    );
                    break;
                case SyncType.Asynchronous:
                    _pendingSnapshots.Enqueue(action);
                    break;
            }
            return true;
        }

        /// <summary>
        /// Asynchronous requests are queued for UpdateTask and answered on one of its passes; a
        /// null callback is logged and dropped. Synchronous and Offline requests start DoNextUpdate
        /// at once on the host, which Start must have set; Offline just reports true. With a null
        /// callback, a synchronous send takes only one snapshot.
        /// </summary>
        public void Flush(SyncType syncType, Action<bool> callback)
        {
            if (syncType == SyncType.Asynchronous)
            {
                if (callback != null)
                {
                    _flushRequests.Enqueue (callback);
                }
                else
                {
                    Debug.LogError ("[GGSyncManager] You must provide a non-null callback when requesting a server flush!");
                }
            }
            else
            {
                _coroutineBehaviour.StartCoroutine(DoNextUpdate(syncType, callback));
            }
        }

        public void Flush(Action<bool> callback)
        {
            Flush (SyncType.Synchronous, callback);
        }

        public void Reconnect()
        {
            DoReconnect ();
        }

        /// <summary>
        /// Repeats CNX_WAITING at most once per CONNECTION_TIMEOUT_RETHROW seconds, though it is
        /// called every frame. If the link was lost at t=100, calls up to t=105 do nothing, and the
        /// first call after 105 fires and moves the mark to that time.
        /// </summary>
        protected void RethrowConnectionError()
        {
            if (Time.time - _disconnectionTime > CONNECTION_TIMEOUT_RETHROW)
            {
                Debug.LogError("!!! Re-throw connection error event!");
                _disconnectionTime = Time.time;
                if (OnConnectionErrorEvent != null)
                {
                    OnConnectionErrorEvent("CNX_WAITING");
                }
            }
        }

        /// <summary>
        /// Each pass answers a queued flush request with true at once if nothing is pending.
        /// Without a request, it idles while Time.time is before _nextUpdateTime or while the queue
        /// is empty. Otherwise it sends a batch and reports the outcome to the request. A
        /// synchronous send may take snapshots from the same queue in between, since both
        /// coroutines draw from it.
        /// </summary>
        private IEnumerator UpdateTask()
        {
            Debug.LogWarning("[GGSyncManager] Starting update task...");
            do
            {
                // Catches an error set elsewhere while this loop was idle, such as one from a
                // synchronous send or from ThrowInternalError.
                if (_updateStatus != UpdateStatus.Ok)
                {
                    Crashlytics.RecordCustomException("SYNC_BREAK", "broke out of the update task: " + _updateStatus, Environment.StackTrace);
                    Debug.LogError("[GGSyncManager] Broke out of the update task: " + _updateStatus);
                    break;
                }
                Action<bool> flushRequest = null;
                if (_flushRequests.Count > 0)
                {
                    // Flush event has been requested
                    flushRequest = _flushRequests.Dequeue();
                    if (_pendingSnapshots.Count == 0)
                    {
                        // Flush success immediately, cancelling timer
                        flushRequest(true);
                        yield return null;
                        ResetUpdateTimer();
                        continue;
                    }
                }
                else
                {
                    if (Time.time < _nextUpdateTime)
                    {
                        yield return null;
                        continue;
                    }
                    if (_pendingSnapshots.Count == 0)
                    {
                        yield return null;
                        ResetUpdateTimer();
                        continue;
                    }
                }
                // Yielding the nested enumerator makes this pass wait until the whole send is
                // done, including any reconnect wait. The empty callback is non-null, so the batch
                // drains the queue up to the first wallet transaction.
                yield return DoNextUpdate(SyncType.Asynchronous, result => {});
                if (_updateStatus == UpdateStatus.Ok)
                {
                    if (flushRequest != null)
                    {
                        flushRequest(true);
                    }
                    yield return null;
                    ResetUpdateTimer();
                }
                else if (flushRequest != null)
                {
                    flushRequest(false);
                }
            } while (_updateStatus == UpdateStatus.Ok);
            // On shutdown the error is reported to Crashlytics and analytics. A last code of
            // TIMEOUT is then raised as a connection give-up, and any other code as a sync error
            // with the stored code and message.
            Crashlytics.SetKeyValue("sync_shutdown", string.IsNullOrEmpty(_errorStatus.code) ? "unknown" : _errorStatus.code);
            Crashlytics.RecordCustomException("SYNC_SHUTDOWN", string.Format("GGSyncManager shutdown: status={0}, code={1}, message={2}", _updateStatus, _errorStatus.code, _errorStatus.message), Environment.StackTrace);
            GGAnalyticsHelper.SendSaveEvent(_errorStatus.code);
            Debug.LogError(string.Format("[GGSyncManager] exited with an error! This is a catastrophic failure: status={0}, code={1}, message={2}", _returnCode, _errorStatus.code, _errorStatus.message));
            if (_returnCode == ReturnCode.TIMEOUT)
            {
                if (OnConnectionErrorEvent != null)
                {
                    OnConnectionErrorEvent("CNX_GIVEUP");
                }
            }
            else if (OnSyncErrorEvent != null)
            {
                OnSyncErrorEvent(_errorStatus.code, _errorStatus.message);
            }
            _isConnected = false;
        }

        private float _nextUpdateTime;

        /// <summary>
        /// Sends one batch and reports success to flushRequest; Offline or an empty queue reports
        /// true without sending. With a callback it drains the queue up to and including the first
        /// wallet transaction: [A, W, B], with W a wallet transaction, sends A and W and leaves B.
        /// Without a callback it sends one snapshot.
        /// </summary>
        private IEnumerator DoNextUpdate(SyncType syncType, Action<bool> flushRequest)
        {
            if (syncType == SyncType.Offline)
            {
                Debug.LogWarning("GGSyncManager updated with syncType=Offline -- was this intentional?");
                flushRequest?.Invoke(true);
                yield break;
            }

            if (_pendingSnapshots.Count == 0)
            {
                flushRequest?.Invoke(true);
                yield break;
            }

            var listSnapshots = new List<GGSyncAction>();

            if (flushRequest != null)
            {
                while (_pendingSnapshots.Count > 0)
                {
                    var tempSnapshot = _pendingSnapshots.Dequeue();
                    listSnapshots.Add(tempSnapshot);
                    if (EnableSingleWalletTransaction() && tempSnapshot.IsWalletTransaction())
                    {
                        break;
                    }
                }
            }
            else
            {
                var tempSnapshot = _pendingSnapshots.Dequeue();
                listSnapshots.Add(tempSnapshot);
            }

            List<ISyncCommand> listServerActions = null;

            // Generate all server actions, packing consecutive actions of the same Command Type.
            listServerActions = GeneratePackedServerActionListFromSnapshotList(listSnapshots);

            if (listServerActions == null || listServerActions.Count == 0)
            {
                Debug.LogError("[GGSyncManager] Snapshots in the queue generated an empty server action list. Something went horribly wrong.");
                ThrowInternalError("INVALID_SNAPSHOT", "Failed to generate server actions from the snapshot queue.");
                flushRequest?.Invoke(false);
                yield break;
            }

            // Several commands become one sequence command, so the loop below sends a single
            // request and retries it as a whole.
            if (listServerActions.Count > 1)
            {
                SequenceServerAction sequenceServerAction = CreateSequenceServerAction(listServerActions);
                listServerActions.Clear();
                listServerActions.Add(sequenceServerAction);
            }

            // Each update reads the reply to its own request, so a synchronous flush and the update
            // task's send in flight at the same time do not take each other's results.
            ReturnCode returnCode = ReturnCode.WaitingForResponse;
            for (int index = 0; index < listServerActions.Count; index++)
            {
                ISyncCommand serverAction = listServerActions[index];

                float pushTime = Time.time;
                bool isTimeoutWarning = false;

                returnCode = ReturnCode.WaitingForResponse;
                _returnResponse = string.Empty;

                ExecuteSyncCommand(
                    serverAction,
                    (ResponseStatus response, ErrorStatus error) =>
                    {
                        returnCode = response.returnCode;
                        _returnResponse = response.response;
                        if (returnCode != ReturnCode.Success)
                        {
                            _errorStatus = error;
                        }
                    });

                // The reply is waited for, up to the error limit, so one that comes after
                // ExecuteSyncCommand returns is still read. A reply still missing then, or any
                // code other than Success, stops the update task.
                if (syncType == SyncType.Synchronous)
                {
                    // For synchronous saves, there is no timeout and reconnect option
                    // since this is the fall-back method for most calls.
                    while (returnCode == ReturnCode.WaitingForResponse && Time.time <= pushTime + CONNECTION_TIMEOUT_ERROR)
                    {
                        yield return null;
                    }
                    // If a send goes out at t=20 with no reply by t=31, returnCode is still
                    // WaitingForResponse, and that is what _returnCode keeps. A TIMEOUT reply on
                    // this path is not retried as it is on the asynchronous path.
                    if (returnCode != ReturnCode.Success)
                    {
                        _updateStatus = UpdateStatus.Error;
                        break;
                    }
                }
                else
                {
                    // For asynchronous saves, we may not want to wait too long,
                    // especially if the connection is lost.
                    // Wait until warning time until show blocking message to lock user until reconnect.

                    while (returnCode == ReturnCode.WaitingForResponse)
                    {
                        // The warning is raised once, after CONNECTION_TIMEOUT_WARNING seconds,
                        // and the error limit is checked only after that. For a send at t=20, the
                        // warning shows after t=28 and the wait gives up as TIMEOUT after t=31.
                        if (!isTimeoutWarning)
                        {
                            if (Time.time > pushTime + CONNECTION_TIMEOUT_WARNING)
                            {
                                Debug.LogWarning(string.Format(" !!! Server connection timeout warning !!! -- {0}", Time.time - pushTime));
                                isTimeoutWarning = true;
                                if (OnConnectionWarningEvent != null)
                                {
                                    OnConnectionWarningEvent(true);
                                }
                            }
                        }
                        else
                        {
                            if (Time.time > pushTime + CONNECTION_TIMEOUT_ERROR)
                            {
                                returnCode = ReturnCode.TIMEOUT;
                                _errorStatus.code = "TIMEOUT";
                                _errorStatus.message = string.Format("Timed out waiting for response to action: {0}", serverAction.ActionID);
                                break;
                            }
                        }
                        yield return null;
                    }

                    // Hides the warning once the wait ends, whether it ended by a reply or by the
                    // timeout.
                    if (isTimeoutWarning && OnConnectionWarningEvent != null)
                    {
                        OnConnectionWarningEvent(false);
                    }
                }

                // A timeout, or a TIMEOUT reply, marks the link down and asks the subclass to
                // reconnect, waiting up to CONNECTION_TIMEOUT_AUTO_RECONNECT seconds. If the link
                // is still down, it raises CNX_TIMEOUT and then waits with no limit, repeating
                // CNX_WAITING, until the subclass sets _isConnected. The same command is then sent
                // again.
                if (returnCode == ReturnCode.TIMEOUT)
                {
                    _isConnected = false;
                    _disconnectionTime = Time.time;
                    Reconnect ();
                    while (!_isConnected)
                    {
                        // Wait while we reconnect
                        yield return null;
                        // Don't wait too long... assume a timeout and keep going.
                        if (Time.time - _disconnectionTime > CONNECTION_TIMEOUT_AUTO_RECONNECT)
                        {
                            break;
                        }
                    }
                    if (!_isConnected)
                    {
                        Crashlytics.Log("CNX_TIMEOUT");
                        if (OnConnectionErrorEvent != null)
                        {
                            OnConnectionErrorEvent("CNX_TIMEOUT");
                        }
                        _isConnected = false;
                        _disconnectionTime = Time.time;
                        while (!_isConnected)
                        {
                            RethrowConnectionError();
                            yield return null;
                        }
                    }
                    // Redo last attempt
                    --index;
                    // Stepping index back makes the for loop's increment land on the same command,
                    // so it is resent, with no cap on the number of tries.
                    Debug.LogWarning("[GGSyncManager] Trying to sync last action again...");
                }
                else if (returnCode != ReturnCode.Success)
                {
                    // Any other non-success code, such as ERROR, ends syncing with the error the
                    // callback stored.
                    _updateStatus = UpdateStatus.Error;
                    break;
                }
            }

            // The last finished update's code is what UpdateTask reports when it shuts down.
            _returnCode = returnCode;
            if (flushRequest != null)
            {
                flushRequest(returnCode == ReturnCode.Success);
            }
        }

        private void ResetUpdateTimer()
        {
        }

        /// <summary>
        /// Builds one command per sync action of a single snapshot, in order, without merging; if
        /// any one action cannot be built, the whole result is null.
        /// </summary>
        private List<ISyncCommand> GenerateServerActionListFromSnapshot(GGSyncAction snapshot)
        {
            var serverActionsList = new List<ISyncCommand>();

            List<SyncAction> syncActionsList = snapshot.Payload;
            for (int syncActionIndex = 0; syncActionIndex < syncActionsList.Count; ++syncActionIndex)
            {
                SyncAction syncAction = syncActionsList[syncActionIndex];
                ISyncCommand serverAction = CreateServerAction(syncAction.ServerActionType, syncAction.Patch);
                if (serverAction != null)
                {
                    serverActionsList.Add(serverAction);
                }
                else
                {
                    Debug.LogError(string.Format("[GGSyncManager] Failed to generate server action from sync action: Action={0} Command={1}", syncAction.Name, syncAction.ServerActionType));
                    return null;
                }
            }

            return serverActionsList;
        }

        // New method that can process multiple snapshots at once
        private List<ISyncCommand> GeneratePackedServerActionListFromSnapshotList(List<GGSyncAction> listSnapshots)
        {
            // Walks every action of every snapshot in order, merging consecutive actions of one
            // command type into one patch and emitting a command each time the type changes. For
            // example, patch P1, patch P2, save S, patch P3 gives patch(P1+P2), save(S),
            // patch(P3). The first action always starts a group, because only Undefined equals the
            // starting type and Undefined is rejected. Any failure returns null.
            var serverActionsList = new List<ISyncCommand>();

            SyncCommandType syncActionID = SyncCommandType.Undefined;
            Dictionary<string, GGSyncObject> patch = new Dictionary<string, GGSyncObject>();

            for (int snapshotIndex = 0; snapshotIndex < listSnapshots.Count; ++snapshotIndex)
            {
                var snapshot = listSnapshots[snapshotIndex];
                List<SyncAction> syncActionsList = snapshot.Payload;

                for (int syncActionIndex = 0; syncActionIndex < syncActionsList.Count; ++syncActionIndex)
                {
                    SyncAction syncAction = syncActionsList[syncActionIndex];

                    if (syncAction.ServerActionType == SyncCommandType.Undefined)
                    {
                        Debug.LogError("[GGSyncManager] Tried to apply an undefined action type!");
                        return null;
                    }

                    // A sequence action never joins a group, so each one starts its own.
                    if (!CanPackServerActions(syncAction.ServerActionType, syncActionID))
                    {
                        if (patch.Count > 0)
                        {
                            ISyncCommand serverAction = CreateServerAction(syncActionID, patch);
                            if (serverAction != null)
                            {
                                serverActionsList.Add(serverAction);
                            }
                            else
                            {
                                Debug.LogError(string.Format("[GGSyncManager] Failed to generate server action from sync action: ActionID={0}", syncActionID));
                                return null;
                            }
                        }
                        // Replace Action ID and Patch dictionary before consuming all to reset the patch.
                        patch.Clear();
                        syncActionID = syncAction.ServerActionType;
                    }

                    // Use patch method of applying recursively to existing patch -- we normally don't want to repeat requests.
                    bool syncSuccess = GGSyncAction.ApplyAction(SyncCommandType.patch, syncAction.Patch, patch);
                    // Merging uses patch rules whatever the group's type, so save and clear_file
                    // groups are accumulated the same way a patch group is.
                    if (!syncSuccess)
                    {
                        Debug.LogError("[GGSyncManager] Failed to generate packed server action list!");
                        return null;
                    }
                }
            }

            {
                // Emits the last group. With no actions at all, the type is still Undefined,
                // CreateServerAction returns null, and the whole result is null.
                ISyncCommand serverAction = CreateServerAction(syncActionID, patch);
                if (serverAction != null)
                {
                    serverActionsList.Add(serverAction);
                }
                else
                {
                    string log = string.Format("[GGSyncManager] Failed to generate server action from sync action: ActionID={0}", syncActionID);
                    Crashlytics.RecordCustomException("CREATE_FAILED", log, Environment.StackTrace);
                    Debug.LogError(log);
                    return null;
                }
            }

            return serverActionsList;
        }

        // Note: Some types cannot be packed, we need to check it before packing them.
        //  (e.g. sequence)
        private bool CanPackServerActions(SyncCommandType actionType1, SyncCommandType actionType2)
        {
            // True only for two equal types other than sequence: (patch, patch) packs, while
            // (patch, save) and (sequence, sequence) do not.
            if (actionType1 != actionType2)
            {
                return false;
            }
            if (actionType1 == SyncCommandType.sequence)
            {
                return false;
            }
            return true;
        }

        private SequenceServerAction CreateSequenceServerAction(List<ISyncCommand> listServerActions)
        {
            // Keys are the string indices "0", "1" and so on, so each command's position in the
            // list is kept in its key.
            Dictionary<string, ISyncCommand> sequenceDictionary = new Dictionary<string, ISyncCommand>();
            for (int index = 0; index < listServerActions.Count; ++index)
            {
                sequenceDictionary[index.ToString()] = listServerActions[index];
            }

            return new SequenceServerAction
            {
                Items = sequenceDictionary
            };
        }

        private static ISyncCommand CreateServerAction(SyncCommandType serverActionType, Dictionary<string, GGSyncObject> patch)
        {
            // Each of the four known types gets its own command, with the patch turned into key
            // and JSON pairs. Any other type, Undefined and sequence included, is logged and gives
            // null, which callers treat as failure.
            switch (serverActionType)
            {
                case SyncCommandType.save:
                {
                    return new SaveServerAction
                    {
                        Data = SerializePatchToKeyValuePairs(patch)
                    };
                }
                case SyncCommandType.patch:
                {
                    return new PatchServerAction
                    {
                        Data = SerializePatchToKeyValuePairs(patch)
                    };
                }
                case SyncCommandType.unsafe_patch:
                {
                    return new UnsafePatchServerAction
                    {
                        Data = SerializePatchToKeyValuePairs(patch)
                    };
                }
                case SyncCommandType.clear_file:
                {
                    return new ClearFileServerAction
                    {
                        Data = SerializePatchToKeyValuePairs(patch)
                    };
                }
                default:
                    Debug.LogError(string.Format("[GGSyncManager] Unhandled server action type: {0}", serverActionType));
                    break;
            }
            return null;
        }

        private static GGKeyValuePair[] SerializePatchToKeyValuePairs(Dictionary<string, GGSyncObject> patch)
        {
            // Keys are copied into an array first so that index i pairs the same key with its
            // value, in the dictionary's enumeration order. A new array is built on each call,
            // separate from the patch dictionary that the packing loop clears afterwards.
            var data = new GGKeyValuePair[patch.Count];
            var keys = patch.Keys.ToArray();
            for (int i=0; i<patch.Count; ++i)
            {
                data[i] = new GGKeyValuePair
                {
                    key = keys[i],
                    value = patch[keys[i]].WriteToJson()
                };
            }
            return data;
        }

        /// <summary>
        /// Returning true makes DoNextUpdate end a batch just after the first wallet transaction.
        /// </summary>
        public static bool EnableSingleWalletTransaction()
        {
            // This must be TRUE in production!!!
            return true;
        }

        public bool GameStateHasData(string fileId)
        {
            var data = GetGameState(fileId);
            return SyncObjectHasData(fileId, data);
        }

        /// <summary>
        /// The two protected files use their own HasData checks on their contents; any other file
        /// counts as having data when its object is not empty.
        /// </summary>
        public bool SyncObjectHasData(string fileId, GGSyncObject data)
        {
            if (fileId == "_ownedMonsters")
            {
                return SyncData_OwnedMonsters.HasData(data);
            }
            if (fileId == "Level_Home")
            {
                return SyncData_Level.HasData(data);
            }

            if (data.IsEmpty())
            {
                return false;
            }

            return true;
        }
    }
}
