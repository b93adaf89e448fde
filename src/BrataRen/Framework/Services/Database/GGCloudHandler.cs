using System;
using System.Collections.Generic;
using BrataRen.Framework.Services.GameBackend;
using BrataRen.MergeDragons;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.Database
{
	/// <summary>
	/// The cloud save's side of the game backend: uploads the save files, and reads the save that the
	/// backend sends back ("save_data": file id to data, as JSON; "save_metadata").
	/// </summary>
	public static class GGCloudHandler
	{
		private const string TYPE_DEVICE_DEACTIVATED = "ERROR_DEVICE_DEACTIVATED";

		public enum Result
		{
			Success,
			Fail,
			Fail_DeactivedDevice
		}

		/// <summary>
		/// A backend script's answer; a refused request carries it as the exception's raw JSON.
		/// </summary>
		public class BackendResponse
		{
			public ResultData result;

			public class ResultData
			{
				public string status;
				public string type;
			}
		}

		/// <summary>
		/// Sends the files (file id to data) with this game's metadata: all of the save, or with
		/// isPartial only the files given.
		/// </summary>
		public static void UploadSaveData(Dictionary<string, string> data, bool isPartial, Action<Result> callback)
		{
			GameBackend.GameBackend.PersistencyModule.UploadSaveData(data, isPartial, JsonConvert.SerializeObject(GGSaveMetaData.Local()),
				() => callback(Result.Success),
				ex => callback(ShouldDeactivatePlayer(ex) ? Result.Fail_DeactivedDevice : Result.Fail));
		}

		public static bool HasRemoteSaveData(Dictionary<string, string> remoteData)
		{
			return !string.IsNullOrEmpty(ExtractSaveDataFromRemoteData(remoteData));
		}

		public static string ExtractSaveDataFromRemoteData(Dictionary<string, string> remoteData)
		{
			return remoteData != null ? toGameData(remoteData).save : null;
		}

		/// <summary>
		/// Null when the remote save has no readable metadata.
		/// </summary>
		public static GGCloudSaveMismatch CreateMismatchData(Dictionary<string, string> remoteData)
		{
			MergeDragons.DebugTools.GameMetadata remoteMetadata = toGameData(remoteData).GetMetadata();
			return remoteMetadata == null ? null : new GGCloudSaveMismatch { localMetadata = GGSaveMetaData.Local(), remoteMetadata = remoteMetadata, remoteData = remoteData };
		}

		/// <summary>
		/// True when the backend refused the request because another device now holds the save.
		/// </summary>
		public static bool ShouldDeactivatePlayer(GameBackendServiceException ex)
		{
			BackendResponse response = string.IsNullOrEmpty(ex.rawAsJSON) ? null : GGJson.Deserialize<BackendResponse>(ex.rawAsJSON);
			return response != null && response.result != null && response.result.type == TYPE_DEVICE_DEACTIVATED;
		}

		private static MergeDragons.DebugTools.GameData toGameData(Dictionary<string, string> remoteData)
		{
			return GGJson.Deserialize<MergeDragons.DebugTools.GameData>(JsonConvert.SerializeObject(remoteData));
		}
	}
}
