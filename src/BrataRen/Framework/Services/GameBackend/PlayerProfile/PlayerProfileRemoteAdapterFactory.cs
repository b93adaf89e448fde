/*
 * Turns a configured adapter name into a player profile adapter.
 */
namespace BrataRen.Framework.Services.GameBackend.PlayerProfile
{
    public static class PlayerProfileRemoteAdapterFactory
    {
        public static IPlayerProfileRemoteAdapter GetPlayerProfileAdapter(string type = null)
        {            
            switch(type)
            {
                // Matching is exact and case-sensitive: "Gamesparks" selects GameSparks, while
                // null, "GameSparks" or any other text falls through to the mock adapter and logs
                // that choice.
                case "Gamesparks":
                    return new GameSparksPlayerProfileRemoteAdapter();
                default:
                    GameBackendService.LogMock("[PlayerProfileRemoteAdapterFactory] Using the mock adapter for the player profile.");
                    return new MockPlayerProfileRemoteAdapter();
            }
        }
    }
}
