// Stand-in for the Fabric Crashlytics crash-reporting SDK. There is no crash-reporting service
// here: every call is written to the log.
namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        public static void Log(string message) { UnityEngine.Debug.Log("[crashlytics] " + message); }
        public static void SetKeyValue(string key, string value) { UnityEngine.Debug.Log("[crashlytics] " + key + "=" + value); }
        public static void RecordCustomException(string name, string reason, string stackTrace)
        {
            UnityEngine.Debug.LogError("[crashlytics] " + name + ": " + reason + (string.IsNullOrEmpty(stackTrace) ? "" : "\n" + stackTrace));
        }
    }
}
