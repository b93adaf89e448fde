namespace BrataRen.Framework.Services
{
    /// <summary>
    /// A service that the ServiceLocator hands out.
    /// </summary>
    public interface IService
    {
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
