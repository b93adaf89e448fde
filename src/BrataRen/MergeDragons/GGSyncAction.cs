/*
 * Groups SyncActions into one unit that is applied once to a dictionary mapping file names to
 * GGSyncObjects. Execute walks the actions in order and hands each one's patch and command type to
 * ApplyAction, which clears, replaces or patches the target entries. After a full run the unit is
 * marked consumed and cannot run again. Failures are reported to Crashlytics and the Unity log
 * through ThrowSyncException and surface as a false return.
 */
using System.Collections.Generic;
using Fabric.Crashlytics;
using UnityEngine;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// Class that bundles a collection of SyncActions (i.e. patch, clear_file, etc.) together as a single unit of
	/// work to be performed against the current state of the game.
	/// </summary>
	public sealed class GGSyncAction
	{
		private class FakeSyncAction_Push : SyncAction
		{
			private bool _isFlush = false;

			public FakeSyncAction_Push(GGSyncObject lastPayload, bool isFlush)
			{
				_isFlush = isFlush;
				// This is a hacky way to add the "Push" type to the flush
				this.Patch = new Dictionary<string, GGSyncObject> { { "Payload", lastPayload } };
			}

			public override string Name
			{
				get { return _isFlush ? "__flush__" : "__push__"; }
			}
		}

		static uint _action_counter = 0;
		static uint _patch_counter = 0;

		public static Queue<GGSyncObject> JsonFileQueue = new Queue<GGSyncObject>();
		
		private bool _isConsumed = false;
		
		readonly List<SyncAction> _payload = new List<SyncAction>();
		
		public SyncType syncType { get; private set; }
		/// <summary>
		/// The list is returned even before Execute succeeds; the check only logs.
		/// </summary>
		public List<SyncAction> Payload
		{
			get
			{
				if (_isConsumed == false)
				{
					Debug.LogError("Tried to read the payload for a sync action that was not applied to the game state!");
				}

				return _payload;
			}
		}
		
		public bool IsWalletTransaction()
		{
			return false;
		}

		/// <summary>
		/// Construction for a `GGSyncAction`
		/// </summary>
		/// <param name="type">Should this ever reach the server?</param>
		public GGSyncAction(SyncType type)
		{
			syncType = type;
		}

		public GGSyncAction(SyncType type, SyncAction action)
		{
			syncType = type;
			Add(action);
		}
		
		public void Add(SyncAction action)
		{
			// Adding after consumption logs an error but still appends the action.
			if (_isConsumed)
			{
				Debug.LogError("Tried to modify a sync action that was already consumed!");
			}

			_payload.Add(action);
		}

		/// <summary>
		/// Actions applied before a failing one stay in gameState, and the unit is not marked
		/// consumed, so it can be executed again.
		/// </summary>
		public bool Execute(Dictionary<string, GGSyncObject> gameState)
		{
			if (_isConsumed)
			{
				ThrowSyncException("ALREADY_CONSUMED", "Tried to execute a sync action that was already consumed!");
				return false;
			}

			if (_payload.Count == 0)
			{
				ThrowSyncException("EMPTY_ACTION", "Tried to execute an empty sync action!");
				return false;
			}
			
			_action_counter++;
			for (int i = 0; i < _payload.Count; ++i)
			{
				var action = _payload[i];

				Dictionary<string, GGSyncObject> payload = action.Patch;
				if (payload == null)
				{
					ThrowSyncException("NULL_PATCH", "Failed to apply action: patch is null!");
					return false;
				}

				bool result = ApplyAction(action.ServerActionType, payload, gameState);
				// A rejected action stops the run unless the unit is Offline, where the failure is
				// skipped and later actions still apply.
				if (!result && syncType != SyncType.Offline)
				{
					ThrowSyncException("ACTION_FAILED", string.Format("Failed to apply action, action was rejected: {0}", action.ServerActionType));
					return false;
				}

			}

			// Only set after every action has gone through, which makes later Execute calls fail
			// with ALREADY_CONSUMED.
			_isConsumed = true;
			
			return true;
		}
		
		public static bool ApplyAction(SyncCommandType actionType, Dictionary<string, GGSyncObject> src, Dictionary<string, GGSyncObject> dst)
		{
			switch (actionType)
			{
				// Each listed file is reset to a new empty object; the values in src are ignored.
				case SyncCommandType.clear_file:
					foreach (var kvp in src)
					{
						dst[kvp.Key] = new GGSyncObject();
					}
					break;
				case SyncCommandType.save:
					foreach (var kvp in src)
					{
						var fileId = kvp.Key;
						// A protected file that holds data in the game state may not be replaced
						// by an object without data. In that case the whole command fails, and
						// Crashlytics and analytics are told of the loss. Files earlier in src
						// have already been written to dst by then.
						if (GGSyncManager.IsFileProtected(fileId))
						{
							var incomingPayloadHasData = GGSyncManager.Instance.SyncObjectHasData(fileId, kvp.Value);
							var gameStateHasData = GGSyncManager.Instance.GameStateHasData(fileId);

							if (gameStateHasData && !incomingPayloadHasData)
							{
								string message = "Detected a save action that would clear a protected file: " + fileId;
								
								Crashlytics.SetKeyValue("ploss_key", fileId);
								Crashlytics.RecordCustomException("ProgressLossException", message, System.Environment.StackTrace);
								
								Debug.LogError(message);
								
								GGAnalyticsHelper.SendSaveEvent("ploss_apply");
								
								return false;
							}
						}
						
						dst[kvp.Key] = kvp.Value;
					}
					break;
				// patch and unsafe_patch are applied the same way here.
				case SyncCommandType.patch:
					ApplyPatch(src, dst);
					break;
				case SyncCommandType.unsafe_patch:
					ApplyPatch(src, dst);
					break;
				default:
					Debug.LogError("Unhandled action type: " + actionType);
					return false;
			}
			
			return true;
		}

		/// <summary>
		/// Merges each src object into the file of the same name, starting from a new empty object
		/// when dst has none; the write back to dst is what stores that new object.
		/// </summary>
		private static void ApplyPatch(Dictionary<string, GGSyncObject> src, Dictionary<string, GGSyncObject> dst)
		{
			foreach (var kvp in src)
			{
				GGSyncObject existingValue;
				if (!dst.TryGetValue(kvp.Key, out existingValue))
				{
					existingValue = new GGSyncObject();
				}
				existingValue.ApplyPatch(kvp.Value);
				dst[kvp.Key] = existingValue;
			}
		}

		public static void LogPushToJsonFileQueue(GGSyncObject lastPayload, bool isFlush)
		{
		}

		private static void WriteToLog(int counter, List<SyncAction> actions, Dictionary<string, GGSyncObject> gameState, SyncType syncType)
		{
			GGSyncObject json = new GGSyncObject();

			json.SetValue("Count", counter);

			if (null != gameState)
			{
				GGSyncObject jsonGameState = new GGSyncObject();
				foreach (var item in gameState)
				{
					jsonGameState.SetValue(item.Key, new GGSyncObject(item.Value));
				}
				json.SetValue("GameState", jsonGameState);
			}

			for (int i = 0; i < actions.Count; ++i)
			{
				GGSyncObject jsonSync = new GGSyncObject();
				var action = actions[i];
				foreach (var item in action.Patch)
				{
					jsonSync.SetValue(item.Key, new GGSyncObject(item.Value));
				}

				json.SetValue(string.Format("{0}_{1}", i, action.Name) + (syncType == SyncType.Offline ? "_offline" : string.Empty), jsonSync);
			}
			
			JsonFileQueue.Enqueue(json);
			if (JsonFileQueue.Count > 30)
			{
				JsonFileQueue.Dequeue();
			}
		}
		
		/// <summary>
		/// Records the code under the sync_exception key, sends a custom exception and logs. It
		/// returns normally, so each caller returns false itself.
		/// </summary>
		private static void ThrowSyncException(string errorCode, string errorMessage)
		{
			Crashlytics.SetKeyValue("sync_exception", errorCode);
			Crashlytics.RecordCustomException(errorCode, errorMessage, System.Environment.StackTrace);
			Debug.LogError(string.Format("sync_exception={0}, message={1}", errorCode, errorMessage));
		}
	}
}
