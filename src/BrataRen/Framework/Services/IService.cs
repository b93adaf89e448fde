namespace BrataRen.Framework.Services
{
    /// <summary>
    /// A service that the ServiceLocator hands out: Awake when registered, Start once every
    /// service is registered, Destroy at shutdown.
    /// </summary>
    public interface IService
    {
        void Awake() { }

        void Start() { }

        void Destroy() { }
    }

    /// <summary>
    /// A service that stands for one provider of a platform feature.
    /// </summary>
    public interface IProvider
    {
    }

    /// <summary>
    /// Shows start-up diagnostics (user id, app version, progress) on the loader's screen.
    /// </summary>
    public interface IStartupLogging
    {
        void DisplayUserId(string userid);
        void DisplayAppVersion(string version);
        void Log(string message);
    }
}
