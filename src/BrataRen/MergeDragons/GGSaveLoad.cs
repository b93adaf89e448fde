using System.IO;
using BrataRen.MergeDragons.Saving;
using Newtonsoft.Json;
using UnityEngine;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// Writes and reads the player's saves as JSON files under the persistent data path.
	/// </summary>
	public static class GGSaveLoad
	{
		private const string PLAYER_DATA_FILE = "playerdata.json";
		private const string DRAGON_BOOK_FILE = "dragonbook.json";
		private const string METRICS_FILE = "metrics.json";
		private const string TUTORIAL_FILE = "tutorial.json";

		public static void SavePlayerData(SaveData_PlayerData data)
		{
			write(PLAYER_DATA_FILE, data);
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
