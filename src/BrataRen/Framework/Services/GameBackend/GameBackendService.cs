/*
 * Owns the game backend's module objects and carries them through the service life cycle. Awake
 * points the GameSparks client at the configured URL and then wakes the modules, Start and Destroy
 * pass on in the same way, and GetModule hands modules out by type. Only modules deriving from
 * AbstractGameBackendServiceModule take part in the life cycle; the others are created with the
 * list and only looked up.
 */
using System.Collections.Generic;
using System.Linq;
using BrataRen.Framework.Services.GameBackend.Authentication;
using BrataRen.Framework.Services.GameBackend.Common;
using BrataRen.Framework.Services.GameBackend.Leaderboard;
using BrataRen.Framework.Services.GameBackend.Persistency;
using BrataRen.Framework.Services.GameBackend.PlayerProfile;
using BrataRen.Framework.Services.GameBackend.Social;
using GameSparks.Core;
using UnityEngine;

namespace BrataRen.Framework.Services.GameBackend
{
    /// <summary>
    /// The game's backend (GameSparks): holds the modules that talk to it. The server's address
    /// comes from the settings (context "ctx/gamebackend", key "url"); the authentication module
    /// signs the device in.
    /// </summary>
    public class GameBackendService : AbstractService, IGameBackendService
    {
        public const string CONTEXT = "ctx/gamebackend";
        public const string KEY__URL = "url";

        /// <summary>
        /// GetModule returns the first entry of type T, so this order decides which module answers
        /// when several match.
        /// </summary>
        private readonly List<object> modules = new List<object>
        {
            new AuthenticationGBSModule(),
            new PersistencyGBSModule(),
            new CommonGBSModule(),
            new LeaderboardGBSModule(),
            new PlayerProfileGBSModule(),
            new SocialGBSModule(),
            new Social.MDSocialGBSModule(),
        };

        public GameBackendService() : base("GameBackendService")
        {
        }

        /// <summary>
        /// Both properties read GS.Authenticated, so the backend counts as available only once this
        /// device is signed in.
        /// </summary>
        public bool IsAvailable { get { return GS.Authenticated; } }

        public bool IsAuthenticated { get { return GS.Authenticated; } }

        public T GetModule<T>()
        {
            // A type that no module has gives null for reference types.
            return modules.OfType<T>().FirstOrDefault();
        }

        public override void Awake()
        {
            // The URL is set before any module wakes; a missing or non-string value leaves GS.Url
            // null.
            GS.Url = Context.Context.GetInstance().GetData(CONTEXT, KEY__URL) as string;
            foreach (AbstractGameBackendServiceModule module in modules.OfType<AbstractGameBackendServiceModule>()) module.Awake();
        }

        public override void Start()
        {
            foreach (AbstractGameBackendServiceModule module in modules.OfType<AbstractGameBackendServiceModule>()) module.Start();
        }

        public override void Destroy()
        {
            foreach (AbstractGameBackendServiceModule module in modules.OfType<AbstractGameBackendServiceModule>()) module.Destroy();
        }

        public static void Log(string i_message)
        {
            Debug.Log("[GameBackendService] " + i_message);
        }

        public static void LogMock(string i_message)
        {
            Debug.Log("[GameBackendService] (mock) " + i_message);
        }
    }
}
