/*
 * Declares a service that fetches a ZID asynchronously, passing the string to success or calling
 * fail with no detail.
 */
using System;
using BrataRen.Framework.Core;
using BrataRen.Framework.Http;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.Localization;
using Newtonsoft.Json;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    public interface IZIDService : IService
    {
        void GetZID(System.Action<string> success, System.Action fail);
    }
}
