using Newtonsoft.Json;

namespace BrataRen.Framework.Services.GameBackend
{
	/// <summary>
	/// JSON as the backend sends it.
	/// </summary>
	public static class GGJson
	{
		public static T Deserialize<T>(string json)
		{
			return JsonConvert.DeserializeObject<T>(json);
		}
	}
}
