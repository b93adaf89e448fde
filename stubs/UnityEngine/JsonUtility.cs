// Stand-in for the engine's JsonUtility: reads JSON into an object through Newtonsoft.Json. Keys the
// JSON leaves out keep the object's field initializers, as with the engine's helper.
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }
}
