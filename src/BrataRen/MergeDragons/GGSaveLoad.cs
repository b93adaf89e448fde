using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using BrataRen.MergeDragons.Saving;
using Newtonsoft.Json;
using UnityEngine;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// Writes and reads the player's saves as JSON files under the persistent data path. The camp
	/// save also makes the sync files (the camp, the dragons, the wallet), which go to the sync
	/// manager while sync is on and to the cloud save.
	/// </summary>
	public static class GGSaveLoad
	{
		private const string PLAYER_DATA_FILE = "playerdata.json";
		private const string DRAGON_BOOK_FILE = "dragonbook.json";
		private const string METRICS_FILE = "metrics.json";
		private const string TUTORIAL_FILE = "tutorial.json";

		public const string CAMP_FILE = "Level_Home";
		public const string MONSTERS_FILE = "_ownedMonsters";
		public const string WALLET_FILE = "_wallet";

		public static void SavePlayerData(SaveData_PlayerData data)
		{
			write(PLAYER_DATA_FILE, data);
			// Once the game has quit its services are gone, and only the file is written. The camp
			// also goes up for visiting friends.
			if (GGServices.GetDB() != null)
			{
				syncFiles(GetSyncFiles(data));
				if (MergeDragonsAppConfig.UPLOAD_CAMP_TO_NAKAMA_ENABLED)
				{
					BrataRen.Friends.GGNakamaCloudSave.UploadCampAndDragons();
				}
			}
		}

		/// <summary>
		/// The sync files of a camp save, with the wallet as it stands.
		/// </summary>
		public static Dictionary<string, GGSyncObject> GetSyncFiles(SaveData_PlayerData i_data)
		{
			var monsters = i_data.campObjects.Where(o => MatchObjectDefinition.Definitions.TryGetValue(o.prefab, out var def) && def.IsAMonsterDef);
			return new Dictionary<string, GGSyncObject>
			{
				{ CAMP_FILE, new GGSyncObject(JsonConvert.SerializeObject(i_data)) },
				{ MONSTERS_FILE, new GGSyncObject(JsonConvert.SerializeObject(new { monsters })) },
				{ WALLET_FILE, Currencies.GetWallet().Export() }
			};
		}

		/// <summary>
		/// Uploads every sync file of this device's save, replacing the whole cloud save.
		/// </summary>
		public static void CloudSaveAll(Action<bool> i_callback)
		{
			cloudSave(GetSyncFiles(LoadPlayerData() ?? new SaveData_PlayerData()), new[] { CAMP_FILE, MONSTERS_FILE, WALLET_FILE }, false, i_callback);
		}

		/// <summary>
		/// Uploads the sync files still pending, as this device's save holds them.
		/// </summary>
		public static void CloudSavePending()
		{
			if (Game.Instance.CloudSaveManager.HasPending())
			{
				cloudSave(GetSyncFiles(LoadPlayerData() ?? new SaveData_PlayerData()), Game.Instance.CloudSaveManager.GetPending().ToList(), true, null);
			}
		}

		/// <summary>
		/// Makes the sync files this device's save: the wallet and the camp (shown again if it is
		/// loaded) are written here, and all of them replace the sync manager's files, flushed to the
		/// server at once.
		/// </summary>
		public static void SaveAllSyncObjects(Dictionary<string, GGSyncObject> i_files, Action<bool> i_callback)
		{
			GGSyncObject file;
			if (i_files.TryGetValue(WALLET_FILE, out file))
			{
				var wallet = new SaveData_Wallet();
				wallet.Import(file);
				Currencies.SetWallet(wallet);
			}
			if (i_files.TryGetValue(CAMP_FILE, out file))
			{
				write(PLAYER_DATA_FILE, JsonConvert.DeserializeObject<SaveData_PlayerData>(file.WriteToJson()));
				if (Game.InAHomeArea)
				{
					DrawnObject.ClearAll();
					Game.Instance.LoadHomeCamp();
				}
			}
			if (i_files.Count == 0 || !GGSyncManager.Instance.ApplyActionToGameState(replaceFiles(SyncType.Synchronous, i_files), i_callback))
			{
				i_callback?.Invoke(false);
			}
		}

		/// <summary>
		/// Reads sync files kept in the binary save format. The wallet is the one file that has
		/// such a format; any other is left out.
		/// </summary>
		public static Dictionary<string, GGSyncObject> DeserializeSaveDataIntoSyncObjects(Dictionary<string, byte[]> i_binaryFiles)
		{
			var files = new Dictionary<string, GGSyncObject>();
			foreach (KeyValuePair<string, byte[]> file in i_binaryFiles)
			{
				if (file.Key != WALLET_FILE)
				{
					Debug.LogWarning("[GGSaveLoad] No binary save format is known for " + file.Key);
					continue;
				}
				var wallet = new SaveData_Wallet();
				using (var reader = new GGBinaryReader(file.Value))
				{
					wallet.Read(reader);
				}
				files[file.Key] = wallet.Export();
			}
			return files;
		}

		/// <summary>
		/// The text gzipped, in Base64.
		/// </summary>
		public static string Compress(string i_text)
		{
			var bytes = new MemoryStream();
			using (var gzip = new GZipStream(bytes, CompressionMode.Compress))
			{
				byte[] data = Encoding.UTF8.GetBytes(i_text);
				gzip.Write(data, 0, data.Length);
			}
			return Convert.ToBase64String(bytes.ToArray());
		}

		public static string Decompress(byte[] i_gzipped)
		{
			using (var reader = new StreamReader(new GZipStream(new MemoryStream(i_gzipped), CompressionMode.Decompress), Encoding.UTF8))
			{
				return reader.ReadToEnd();
			}
		}

		/// <summary>
		/// Whether the bytes start as gzip data does.
		/// </summary>
		public static bool IsGZipped(byte[] i_data)
		{
			return i_data.Length > 2 && i_data[0] == 0x1f && i_data[1] == 0x8b;
		}

		/// <summary>
		/// Hands changed sync files on: to the sync manager as one action while sync is on, and to
		/// the cloud save, which keeps them pending until an upload takes them.
		/// </summary>
		private static void syncFiles(Dictionary<string, GGSyncObject> i_files)
		{
			if (GGSyncManager.IsEnabled && GGSyncManager.Instance != null)
			{
				GGSyncManager.Instance.ApplyActionToGameState(replaceFiles(SyncType.Asynchronous, i_files));
			}
			if (Game.Instance != null)
			{
				Game.Instance.CloudSaveManager.SetPending(i_files.Keys);
				cloudSave(i_files, Game.Instance.CloudSaveManager.GetPending().ToList(), true, null);
			}
		}

		/// <summary>
		/// One sync action that replaces each of the files.
		/// </summary>
		private static GGSyncAction replaceFiles(SyncType i_syncType, Dictionary<string, GGSyncObject> i_files)
		{
			var action = new GGSyncAction(i_syncType);
			foreach (KeyValuePair<string, GGSyncObject> file in i_files)
			{
				action.Add(new SyncAction_ReplaceFile(file.Key, file.Value));
			}
			return action;
		}

		/// <summary>
		/// Uploads the named files, each as gzipped JSON in Base64.
		/// </summary>
		private static void cloudSave(Dictionary<string, GGSyncObject> i_files, IEnumerable<string> i_ids, bool i_isPartial, Action<bool> i_callback)
		{
			Game.Instance.CloudSaveManager.Save(i_ids.Where(i_files.ContainsKey).ToDictionary(id => id, id => Compress(i_files[id].WriteToJson())), i_isPartial, i_callback);
		}

		/// <summary>
		/// Null when nothing was saved yet.
		/// </summary>
		public static SaveData_PlayerData LoadPlayerData()
		{
			return read<SaveData_PlayerData>(PLAYER_DATA_FILE);
		}

		public static void SaveDragonBook(SaveData_DragonBook data)
		{
			write(DRAGON_BOOK_FILE, data);
		}

		public static SaveData_DragonBook LoadDragonBook()
		{
			return read<SaveData_DragonBook>(DRAGON_BOOK_FILE);
		}

		public static void SaveMetrics(SaveData_InnerMetrics data)
		{
			write(METRICS_FILE, data);
		}

		/// <summary>
		/// Null when nothing was saved yet.
		/// </summary>
		public static SaveData_InnerMetrics LoadMetrics()
		{
			return read<SaveData_InnerMetrics>(METRICS_FILE);
		}

		/// <summary>
		/// The stats of one level, in a file of its own.
		/// </summary>
		public static void SaveLevelStats(SaveData_LevelStats data, string levelID)
		{
			write("level_" + levelID + ".json", data);
		}

		public static SaveData_LevelStats LoadLevelStats(string levelID)
		{
			return read<SaveData_LevelStats>("level_" + levelID + ".json");
		}

		/// <summary>
		/// What must not be lost after a purchase or a change of settings: the metrics, the
		/// PlayerPrefs, and the camp while it is loaded.
		/// </summary>
		public static void SaveEssentials()
		{
			SaveMetrics(InnerMetrics.GetSaveDataObject());
			PlayerPrefs.Save();
			if (Game.InAHomeArea)
			{
				SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
			}
		}

		/// <summary>
		/// Forgets the tutorial's saved progress, so that it runs again.
		/// </summary>
		public static void ClearTutorialData()
		{
			File.Delete(Path.Combine(Application.persistentDataPath, TUTORIAL_FILE));
		}

		private static void write(string i_file, object i_data)
		{
			File.WriteAllText(Path.Combine(Application.persistentDataPath, i_file), JsonConvert.SerializeObject(i_data, Formatting.Indented));
		}

		private static T read<T>(string i_file) where T : class
		{
			string path = Path.Combine(Application.persistentDataPath, i_file);
			return File.Exists(path) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(path)) : null;
		}
	}
}
