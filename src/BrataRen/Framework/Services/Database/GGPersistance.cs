using Newtonsoft.Json;

namespace BrataRen.Framework.Services.Database
{
	/// <summary>
	/// Objects kept in the game's key-value store as JSON.
	/// </summary>
	public static class GGPersistance
	{
		/// <summary>
		/// The default of T when nothing is stored under the key.
		/// </summary>
		public static T GetObject<T>(string key)
		{
			string json = ServiceLocator.Instance.GetService<IPersistencyService>().GetString(key);
			return json == null ? default(T) : JsonConvert.DeserializeObject<T>(json);
		}

		public static void SetObject(string key, object value)
		{
			ServiceLocator.Instance.GetService<IPersistencyService>().SetString(key, JsonConvert.SerializeObject(value), true);
		}
	}
}
