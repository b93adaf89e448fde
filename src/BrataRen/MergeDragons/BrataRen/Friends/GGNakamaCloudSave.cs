using System.Collections.Generic;
using UnityEngine;
using BrataRen.MergeDragons;

namespace BrataRen.MergeDragons.BrataRen.Friends
{
	/// <summary>
	/// Uploads the compressed home camp and the owned monsters to cloud storage, with a dirty flag
	/// in PlayerPrefs that survives restarts.
	/// </summary>
	public class GGNakamaCloudSave
	{
		private static bool _isUploading;
		private static bool _savedWhileUploading;
    
		public static bool IsDirty()
		{
			return MergeDragonsAppConfig.UPLOAD_CAMP_TO_NAKAMA_ENABLED && PlayerPrefs.GetInt("nakama_cloud_dirty", 0) == 1;
		}
    
		public static async void UploadCampAndDragons()
		{
			if (!MergeDragonsAppConfig.UPLOAD_CAMP_TO_NAKAMA_ENABLED) return; 
			if (!GGServices.GetFriendService().HasCampProfileBeenSet()) return;
        
			try
			{
				// A save while an upload is on its way is remembered, so that upload's success
				// leaves the flag set for the newer changes.
				if (_isUploading)
				{
					_savedWhileUploading = true;
					return;
				}
            
				// Set dirty before anything else, so an early return or a crash leaves the upload
				// pending for a later retry.
				SetDirty(true);
            
				const string campKey = "Level_Home";
				var campSyncObject = GGSyncManager.Instance.GetGameState(campKey);
				// The upload is skipped if either state is empty or fails to compress, and the
				// dirty flag then stays set.
				if (campSyncObject.IsEmpty()) return;
            
				var campJson = GGSaveLoad.Compress(campSyncObject.WriteToJson());
				if (campJson == null) return;
            
				var ownedMonstersSyncObject = GGSyncManager.Instance.GetGameState("_ownedMonsters");
				if (ownedMonstersSyncObject.IsEmpty()) return;
            
				var ownedMonstersJson = GGSaveLoad.Compress(ownedMonstersSyncObject.WriteToJson());
				if (ownedMonstersJson == null) return;

				var campData = new Dictionary<string, string>
				{
					{ campKey, campJson},
					{ "_ownedMonsters", ownedMonstersJson}
				};

				// Guards against overlapping uploads. The flag is raised only just before the
				// await, so the earlier checks don't block each other.
				_isUploading = true;
				_savedWhileUploading = false;
				var result = await GGServices.GetCloudService().Upload(campData);
				// A successful upload clears the dirty flag, unless a save came while it was on its
				// way. A failed one keeps it for a retry.
				SetDirty(!result || _savedWhileUploading);
				_isUploading = false;
			}
			catch (System.Exception e)
			{
				Debug.LogException(e);
            
				SetDirty(true);
				_isUploading = false;
			}
		}
    
		private static void SetDirty(bool value)
		{
			PlayerPrefs.SetInt("nakama_cloud_dirty", value ? 1 : 0);
		}
	}
}
