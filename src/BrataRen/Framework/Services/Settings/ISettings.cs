/*
 * Declares a settings store keyed by a generic setting type, with typed getters, an untyped setter
 * and listeners per setting. Its dependency on IPersistencyService is declared through
 * IHasOPDependency.
 */
using BrataRen.Framework.Core;
using BrataRen.Framework.Services.Database;
using System;

namespace BrataRen.Framework.Services.Settings
{
    public interface ISettings<TSettingsType> : IProvider, IHasOPDependency<IPersistencyService>, IService
    {
        void AddSettingsListener(TSettingsType type, Action listener);
        void RemoveSettingsListener(TSettingsType type, Action listener);
        void SetSetting(TSettingsType type, object value);
        T GetSettingEnum<T>(TSettingsType type);
        int GetSettingInt(TSettingsType type);
        bool GetSettingBool(TSettingsType type);

    }
}
