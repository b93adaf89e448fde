using System;
using BrataRen.Framework.Core.App;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// What the cloud save dialogs show of a save: when it was made, by which app version, and the
	/// player's stars and dragon power.
	/// </summary>
	public class GGSaveMetaData
	{
		public string appVersion;
		public DateTime date;
		public int stars;
		public int dragonPower;

		/// <summary>
		/// The game on this device as it stands now.
		/// </summary>
		public static GGSaveMetaData Local()
		{
			return new GGSaveMetaData { appVersion = GGApp.AppVersion, date = DateTime.Now, stars = LevelDataManager.TotalLevelStarsEarned, dragonPower = DrawnObject.TotalDragonPower };
		}

		/// <summary>
		/// Whether the save was made by a later version of the app than this one, which can't load it.
		/// </summary>
		public bool IsFromNewerAppVersion()
		{
			Version saved, running;
			return Version.TryParse(appVersion, out saved) && Version.TryParse(GGApp.AppVersion, out running) && saved > running;
		}
	}
}

namespace BrataRen.MergeDragons.DebugTools
{
	/// <summary>
	/// A save's metadata as the backend keeps it beside the save.
	/// </summary>
	public class GameMetadata : GGSaveMetaData
	{
	}
}
