/*
 * Holds two constants: a string key and a force-update flag set to false.
 */
namespace BrataRen.MergeDragons.BrataRen.Game.Version
{
    public class GGAppVersionConsts
    {
        public const string LOCAL_DB_LIVE_APP_VERSION           ="liveAppVersion";
        public const bool FORCE_UPDATE                          = false;
    }
}
