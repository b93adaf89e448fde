// Stand-in for the engine's social-platform types that the game names. Not the engine's.
namespace UnityEngine.SocialPlatforms
{
    public interface IAchievement { }
    public interface IAchievementDescription { }
}
