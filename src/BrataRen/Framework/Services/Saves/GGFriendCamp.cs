using System;
using System.Collections.Generic;
using System.Linq;
using BrataRen.Framework.Services.GameBackend;
using BrataRen.MergeDragons;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.Saves
{
	/// <summary>
	/// A friend's camp as a visitor loads it: the camp's objects, and the dragons the camp file
	/// does not already hold.
	/// </summary>
	public class GGFriendCamp
	{
		public readonly List<SaveData_DrawnObject> Objects;

		public GGFriendCamp(SaveData_Level i_camp, SaveData_OwnedMonsters i_monsters)
		{
			Objects = i_camp.campObjects.Concat(i_monsters.monsters.Where(m => m.guid == 0 || i_camp.campObjects.All(o => o.guid != m.guid))).ToList();
		}
	}

	/// <summary>
	/// The camp file ("Level_Home"): the save of the camp's objects. Its binary form lists their
	/// prefabs, which are laid out on free cells.
	/// </summary>
	public class SaveData_Level
	{
		public List<SaveData_DrawnObject> campObjects;

		public SaveData_Level(GGSyncObject i_file)
		{
			campObjects = JsonConvert.DeserializeObject<SaveData_PlayerData>(i_file.WriteToJson()).campObjects;
		}

		public SaveData_Level(GGBinaryReader i_reader)
		{
			campObjects = i_reader.ReadList<string>().Select(p => new SaveData_DrawnObject { prefab = p }).ToList();
		}
	}

	/// <summary>
	/// The dragons file ("_ownedMonsters"): the dragons' saves under "monsters"; its binary form, as
	/// the camp's.
	/// </summary>
	public class SaveData_OwnedMonsters
	{
		public List<SaveData_DrawnObject> monsters = new List<SaveData_DrawnObject>();

		public SaveData_OwnedMonsters(GGSyncObject i_file)
		{
			JsonConvert.PopulateObject(i_file.WriteToJson(), this);
		}

		public SaveData_OwnedMonsters(GGBinaryReader i_reader)
		{
			monsters = new SaveData_Level(i_reader).campObjects;
		}
	}

	/// <summary>
	/// Asks the game backend for a player's camp and dragons files, as their cloud save holds them.
	/// </summary>
	public class GetPlayerCampDataRequest
	{
		public readonly string PlayerId;
		public readonly Action<GetPlayerCampDataResponse> OnSuccess;
		public readonly Action<GameBackendServiceException> OnError;

		public GetPlayerCampDataRequest(string i_playerId, Action<GetPlayerCampDataResponse> i_onSuccess, Action<GameBackendServiceException> i_onError)
		{
			PlayerId = i_playerId;
			OnSuccess = i_onSuccess;
			OnError = i_onError;
		}
	}

	/// <summary>
	/// The two files, each gzipped JSON in Base64.
	/// </summary>
	public class GetPlayerCampDataResponse
	{
		public string PlayerHomeSaveData;
		public string PlayerMonstersSaveData;
	}
}
