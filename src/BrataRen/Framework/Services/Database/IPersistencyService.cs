namespace BrataRen.Framework.Services.Database
{
    /// <summary>
    /// The game's key-value store. A set with i_flush true writes the store at once; otherwise
    /// it is written at the next flush or PersistData.
    /// </summary>
    public interface IPersistencyService : IService
    {
        bool HasKey(string i_key);
        bool GetBool(string i_key, bool i_default = false);
        int GetInt(string i_key, int i_default = 0);
        long GetLong(string i_key, long i_default = 0L);
        string GetString(string i_key, string i_default = null);
        void SetBool(string i_key, bool i_value, bool i_flush = false);
        void SetInt(string i_key, int i_value, bool i_flush = false);
        void SetLong(string i_key, long i_value, bool i_flush = false);
        void SetString(string i_key, string i_value, bool i_flush = false);
        void Remove(string i_key);
        void PersistData();
    }

    /// <summary>
    /// A service that needs an operation dependency of type T.
    /// </summary>
    public interface IHasOPDependency<T>
    {
    }
}
