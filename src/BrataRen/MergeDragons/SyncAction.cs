/*
 * Defines the single-file actions that GGSyncAction bundles. Each one builds a Patch mapping one
 * file id to a new GGSyncObject and names the command ApplyAction uses for it, which is patch
 * unless overridden. Replace maps to save, clear maps to clear_file with an empty object, and
 * unsafe patch keeps its own command type.
 */
using System.Collections.Generic;
using Fabric.Crashlytics;
using UnityEngine;

namespace BrataRen.MergeDragons
{
	public abstract class SyncAction
	{
		public abstract string Name { get; }

		public virtual SyncCommandType ServerActionType
		{
			get { return SyncCommandType.patch; }
		}

		/// <summary>
		/// Set by each subclass constructor; GGSyncAction.Execute fails with NULL_PATCH if it is
		/// left null.
		/// </summary>
		public Dictionary<string, GGSyncObject> Patch { get; protected set; }
	}
	
	public class SyncAction_ReplaceFile : SyncAction
	{
		public SyncAction_ReplaceFile(string fileId, GGSyncObject fileData)
		{
			// ApplyAction repeats this check when the action runs and rejects the save there; here
			// it is only reported, tagged ploss_create.
			if (GGSyncManager.IsFileProtected(fileId))
			{
				var incomingPayloadHasData = GGSyncManager.Instance.SyncObjectHasData(fileId, fileData);
				var gameStateHasData = GGSyncManager.Instance.GameStateHasData(fileId);
				
				if (gameStateHasData && !incomingPayloadHasData)
				{
					string message = "Created a save action that would clear a protected file: " + fileId;
					Debug.LogError(message);
					
					Crashlytics.SetKeyValue("ploss_key", fileId);
					Crashlytics.RecordCustomException("ProgressLossException", message, System.Environment.StackTrace);
					
					GGAnalyticsHelper.SendSaveEvent("ploss_create");
					
					// Don't block, at the application level this could be an intentional hard reset. If
					// it were an actual bug, we wouldn't want to block the action, we'd want the progress
					// loss to occur.
				}
			}
			
			Patch = new Dictionary<string, GGSyncObject>
			{
				{fileId, new GGSyncObject(fileData) }
			};
		}

		public override string Name
		{
			get { return "replace"; }
		}
		
		public override SyncCommandType ServerActionType
		{
			get { return SyncCommandType.save; }
		}
	}

	public class SyncAction_PatchFile : SyncAction
	{
		/// <summary>
		/// The default ServerActionType applies, so this merges into the file rather than replacing
		/// it.
		/// </summary>
		public SyncAction_PatchFile(string fileId, GGSyncObject patchData)
		{
			Patch = new Dictionary<string, GGSyncObject>
			{
				{fileId, new GGSyncObject(patchData) }
			};
		}

		public override string Name
		{
			get { return "patch"; }
		}
	}

	public class SyncAction_UnsafePatchFile : SyncAction
	{
		public SyncAction_UnsafePatchFile(string fileId, GGSyncObject patchData)
		{
			Patch = new Dictionary<string, GGSyncObject>
			{
				{fileId, new GGSyncObject(patchData) }
			};
		}
		
		public override string Name
		{
			get { return "unsafe_patch"; }
		}
		
		public override SyncCommandType ServerActionType
		{
			get { return SyncCommandType.unsafe_patch; }
		}
	}

	public class SyncAction_ClearFile : SyncAction
	{
		public SyncAction_ClearFile(string fileId)
		{
			// The empty object's contents are not used; clear_file only reads the key.
			Patch = new Dictionary<string, GGSyncObject>
			{
				{fileId, new GGSyncObject() }
			};
		}
		
		public override string Name
		{
			get { return "clear_file"; }
		}
		
		public override SyncCommandType ServerActionType
		{
			get { return SyncCommandType.clear_file; }
		}
	}
}
