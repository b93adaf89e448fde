/*
 * Declares a store request that callers run with Execute and release with Destroy.
 */
using BrataRen.Framework.Core;
using BrataRen.Framework.Http;
using BrataRen.Framework.Services.Database;
using Newtonsoft.Json;
using UnityEngine;

namespace BrataRen.Framework.Services.Store
{
    public interface IStoreRequest
    {
        void Destroy();
        void Execute();
    }
}
