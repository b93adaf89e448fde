using System.Collections.Generic;

namespace BrataRen.Framework.Services.GameBackend.LiveEvent
{
    /// <summary>
    /// One live event as the server describes it. Timestamps are Unix seconds; CustomData is a JSON
    /// string read into GGEventCustomData.
    /// </summary>
    public class LiveEventRO
    {
        public string Name;
        public long StartDateTimestamp;
        public long EndDateTimestamp;
        public string CustomData;
        public LiveEventRewardRO RewardData;
        /// <summary>
        /// The event gacha's definition, kept as sent.
        /// </summary>
        public LiveEventGachaRO GachaData;
        /// <summary>
        /// Image URLs by name ("icon", "teaser").
        /// </summary>
        public Dictionary<string, string> ExternalResources;
        public Dictionary<int, string> CurrencyToPrefabNameDict;
        /// <summary>
        /// Texts by language code, then by key.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> Localization;

        /// <summary>
        /// The text for the key in that language, else in English, else empty.
        /// </summary>
        public string GetLocalization(string i_key, string i_languageCode)
        {
            Dictionary<string, string> texts;
            string text;
            if (Localization != null &&
                (Localization.TryGetValue(i_languageCode ?? "en", out texts) || Localization.TryGetValue("en", out texts)) &&
                texts.TryGetValue(i_key, out text))
            {
                return text;
            }
            return string.Empty;
        }
    }
}
