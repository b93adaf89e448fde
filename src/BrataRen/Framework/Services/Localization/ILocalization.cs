/*
 * Declares a localization service that is generic over its language type. It looks up strings by
 * enum key, with an optional fallback, and exposes OnLanguageChange alongside ChangeLanguage.
 */
using BrataRen.Framework.Core;
using System;
using BrataRen.Framework.Services.Database;

namespace BrataRen.Framework.Services.Localization
{
    public interface ILocalization<TLanguageType> : IProvider, IService
    {
        event EventHandler OnLanguageChange;
        TLanguageType activeLanguage { get; }
        TLanguageType[] availableLanguages { get; }

        string GetString(Enum key);
        string GetString(Enum key, string defaultString);
        void ChangeLanguage(TLanguageType language);
    }
}
