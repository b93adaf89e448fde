using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrataRen.Framework.Services
{
    /// <summary>
    /// The player's files kept on the game server, by key.
    /// </summary>
    public interface ICloudService : IService
    {
        Task<bool> Upload(Dictionary<string, string> data);

        Task<Dictionary<string, string>> Download(params string[] keys);
    }
}
