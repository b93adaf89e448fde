using System.Collections.Generic;

namespace BrataRen.Framework.Factory
{
    public interface IFactory
    {
        bool Destroy();
    }

    /// <summary>
    /// Hands a factory the values it starts with.
    /// </summary>
    public interface IFactoryInitalizer<T>
    {
        List<T> GetAllData();
    }

    public interface ISingletonInstance
    {
        string GetSingletonKey();
    }
}
