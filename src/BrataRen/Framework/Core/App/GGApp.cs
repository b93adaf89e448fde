using UnityEngine;

namespace BrataRen.Framework.Core.App
{
    /// <summary>
    /// What the game's servers are told about this app: its id, version and platform.
    /// </summary>
    public static class GGApp
    {
        public const string AppID = "md";

        public static string AppVersion
        {
            get { return Application.version; }
        }

        public static string PlatformStr
        {
            get
            {
                switch (Application.platform)
                {
                    case RuntimePlatform.Android: return "android";
                    case RuntimePlatform.IPhonePlayer: return "ios";
                    default: return Application.platform.ToString().ToLowerInvariant();
                }
            }
        }
    }
}
