/*
 * Turns one live event record from the game backend into a queryable event definition. The
 * constructor converts the start and end Unix timestamps to UTC times, parses the custom JSON into
 * GGEventCustomData, and builds cumulative reward tiers. Along the way it pushes the gacha unlock
 * period and gacha data to GGGachaManager. Most getters then read from the parsed custom data, the
 * stored record or the tier list. GetEventProgress maps a currency total onto those tiers, and the
 * timing methods measure against a server-corrected clock. The static formatters turn a TimeSpan
 * into localized text.
 */
using System;
using System.Collections.Generic;
using BrataRen.Framework.Services.GameBackend.LiveEvent;
using I2.Loc;
using UnityEngine;

// ReSharper disable CompareOfFloatsByEqualityOperator

namespace BrataRen.MergeDragons
{
    public class GGEventDefinition
    {
        // Start state
        private DateTime eventStart;
        private DateTime eventEnd;
        private GGEventCustomData ggEventCustomData;
        private List<GGEventRewardTier> rewardTiers;
        private LiveEventRO liveEventRO;
        /// <summary>
        /// Textures are not loaded here; a caller fetches the image from the matching path getter
        /// and stores it back through the setter, and until then these stay null.
        /// </summary>
        private Texture2D teaserTexture;
        private Texture2D iconTexture;

        /// <summary>
        /// Three hours, handed to GGGachaManager on each construction before the gacha definition
        /// is set.
        /// </summary>
        private TimeSpan gachaUnlockPeriod = new TimeSpan(3, 0, 0);

        public GGEventDefinition(LiveEventRO liveEventRo)
        {
            // Adding the timestamp seconds to the epoch gives a UTC DateTime, so a
            // StartDateTimestamp of 86400 becomes 2 January 1970 00:00 UTC.
            eventStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(liveEventRo.StartDateTimestamp);
            eventEnd = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(liveEventRo.EndDateTimestamp);

            ggEventCustomData = JsonUtility.FromJson<GGEventCustomData>(liveEventRo.CustomData);

            // The unlock period goes to the gacha manager before SetGachaDefinition below, so the
            // definition arrives after the period is already in place.
            GGGachaManager.SetGachaUnlockPeriod(gachaUnlockPeriod);

            InitRewards(liveEventRo.RewardData);
            GGGachaManager.SetGachaDefinition(liveEventRo.GachaData);

            this.liveEventRO = liveEventRo;
        }

        /// <summary>
        /// Returns the title localized for the current language code, or an empty string when no
        /// event record is held.
        /// </summary>
        public string EventName => liveEventRO == null ? string.Empty :
                liveEventRO.GetLocalization("title", LocalizationManager.CurrentLanguageCode);

        public string GetLevelId()
        {
            return ggEventCustomData.level_name;
        }

        public string GetEventName()
        {
            return liveEventRO?.Name ?? "UNDEFINED";
        }

        public int GetOfferNotificationThreshold()
        {
            return ggEventCustomData.offer_notification_threshold;
        }

        public int GetShopUnlockThreshold()
        {
            return ggEventCustomData.shop_unlock_threshold;
        }

        public int GetGachaUnlockThreshold()
        {
            return ggEventCustomData.gacha_unlock_threshold;
        }

        /// <summary>
        /// Gives the icon entry of the external resources, or an empty string when there is no
        /// record, no resource map or no icon key.
        /// </summary>
        public string GetEventButtonIconPath()
        {
            if (liveEventRO != null && liveEventRO.ExternalResources != null && liveEventRO.ExternalResources.ContainsKey("icon"))
            {
                return liveEventRO.ExternalResources["icon"];
            }
            return string.Empty;
        }

        public Texture2D GetEventButtonIconTexture()
        {
            return iconTexture;
        }

        public void SetEventButtonIconTexture(Texture2D iconTexture)
        {
            this.iconTexture = iconTexture;
        }

        public string GetEventTimedOfferIconSpriteName()
        {
            return ggEventCustomData.event_timed_offer_icon_sprite_name;
        }

        public string GetEventResourceId()
        {
            return ggEventCustomData.event_resource_id;
        }

        public string GetEventResourceIconSpriteName()
        {
            return ggEventCustomData.event_resource_icon_sprite_name;
        }

        public string GetEventTeaserPath()
        {
            if (liveEventRO != null && liveEventRO.ExternalResources != null && liveEventRO.ExternalResources.ContainsKey("teaser"))
            {
                return liveEventRO.ExternalResources["teaser"];
            }
            return string.Empty;
        }

        public Texture2D GetEventTeaserTexture()
        {
            return teaserTexture;
        }

        public void SetEventTeaserTexture(Texture2D tex)
        {
            teaserTexture = tex;
        }

        public string GetEventBackdropSpriteName()
        {
            return ggEventCustomData.event_backdrop_sprite_name;
        }

        public string GetDragonId()
        {
            return ggEventCustomData.event_dragon_id;
        }

        public int GetEventCurrency()
        {
            return ggEventCustomData.event_currency;
        }

        public int GetSoftCurrency()
        {
            return ggEventCustomData.soft_currency;
        }

        public string[] GetSoftCurrencyRewards()
        {
            return ggEventCustomData.soft_currency_rewards;
        }

        public string GetEventAtlasName()
        {
            return ggEventCustomData.event_atlas_name;
        }

        /// <summary>
        /// Counts reward tiers, so with three tiers this is 3; GetEventProgress reports exactly
        /// this value once all tiers are complete.
        /// </summary>
        public int GetMaxLevel()
        {
            return rewardTiers.Count;
        }

        public DateTime GetEventEndTime()
        {
            return eventEnd;
        }

        /// <summary>
        /// Returns the raw end timestamp in seconds, unlike GetEventEndTime, which returns the
        /// converted DateTime.
        /// </summary>
        public long GetEventEndTimeEpoch()
        {
            return liveEventRO.EndDateTimestamp;
        }

        public string[] GetAssetBundleNames()
        {
            return ggEventCustomData?.asset_bundles ?? new string[0];
        }

        /// <summary>
        /// The tier values are read as cumulative score thresholds in list order, and each tier's
        /// width is its threshold minus the previous one. Thresholds 10, 25 and 45 give levels 0, 1
        /// and 2 with 10, 15 and 20 points. An empty tier list gives an empty rewardTiers.
        /// </summary>
        private void InitRewards(LiveEventRewardRO rewardData)
        {
            List<LiveEventRewardTierRO> tierRos = rewardData.Tiers;
            rewardTiers = new List<GGEventRewardTier>();

            int level = 0;
            int prevBannerTier = 0;

            foreach (LiveEventRewardTierRO tierRo in tierRos)
            {
                int pointsInTier = tierRo.Tier - prevBannerTier;

                GGEventRewardTier newTier = new GGEventRewardTier(level, tierRo.Tier, tierRo.RewardObjectID, pointsInTier);

                rewardTiers.Add(newTier);

                level++;
                prevBannerTier = tierRo.Tier;
            }
        }

        public Dictionary<int, string> GetCurrencyToPrefabNameDict()
        {
            return liveEventRO?.CurrencyToPrefabNameDict ?? new Dictionary<int, string>();
        }

        public List<GGEventRewardTier> GetRewardTiers()
        {
            return rewardTiers;
        }

        /// <summary>
        /// Any index outside 0 to Count-1 gives null instead of throwing.
        /// </summary>
        public GGEventRewardTier GetRewardTierAtIndex(int index)
        {
            if (index < 0 || index >= rewardTiers.Count)
            {
                return null;
            }
            return rewardTiers[index];
        }

        public string[] GetRewardsIds()
        {
            var rewardIds = new string[rewardTiers.Count];
            for (int i = 0; i < rewardTiers.Count; i++)
            {
                rewardIds[i] = rewardTiers[i].rewardId;
            }
            return rewardIds;
        }

        /// <summary>
        /// Yields the per-tier widths, not the cumulative thresholds: 10, 25, 45 become [10, 15,
        /// 20].
        /// </summary>
        public int[] GetRewardTierSegments()
        {
            var segments = new int[rewardTiers.Count];
            for (var i = 0; i < rewardTiers.Count; i++)
            {
                segments[i] = rewardTiers[i].pointsInTier;
            }
            return segments;
        }

        public GGEventActionReward GetActionReward()
        {
            return ggEventCustomData?.action_reward;
        }

        /// <summary>
        /// Walks the tiers to the first threshold the currency has not reached, or stops at the
        /// last tier. With thresholds 10, 25 and 45, currency 30 passes 10 and 25 and stops at the
        /// third tier, giving level 2, 20 points, progress 5. Currency 10 stops at the second tier
        /// with level 1 and progress 0, since reaching a threshold exactly counts as passing it. An
        /// empty tier list returns null.
        /// </summary>
        public GGEventProgress GetEventProgress(int eventCurrency)
        {
            GGEventProgress progress = null;
            // A sentinel at threshold 0, so the first tier's width and progress are measured from
            // zero.
            GGEventRewardTier prevTier = new GGEventRewardTier(-1, 0, string.Empty, 0);
            foreach (GGEventRewardTier tier in rewardTiers)
            {
                // The last-tier test stops the loop even when the currency is past every
                // threshold, so a progress object is returned whenever any tier exists.
                if (eventCurrency < tier.scoreThreshold || tier.level == rewardTiers.Count - 1)
                {
                    var level = tier.level;
                    var pointsInCurrentTier = tier.scoreThreshold - prevTier.scoreThreshold;
                    int progressInCurrentTier = eventCurrency - prevTier.scoreThreshold;
                    // This is only reachable on the last tier. Currency 45 or more with the
                    // thresholds above gives level 3, equal to GetMaxLevel(), with progress clamped
                    // to 20, meaning every tier is done.
                    if (progressInCurrentTier >= pointsInCurrentTier)
                    {
                        level++;
                        progressInCurrentTier = pointsInCurrentTier;
                    }

                    var rewardId = tier.rewardId;
                    progress = new GGEventProgress(level, pointsInCurrentTier, progressInCurrentTier, rewardId);
                    break;
                }
                
                // Only passed tiers become the previous tier, so the width and progress above are
                // measured from the last threshold reached.
                prevTier = tier;
            }

            return progress;
        }

        public TimeSpan GetTimeUntilEventStarts()
        {
            var nowUTC = DateTime.UtcNow;
            // Shifts local UTC by the timer service's remote-local delta in seconds, so the
            // countdown follows the server clock and not the device clock.
            nowUTC = nowUTC.AddSeconds(GGServices.GetTimerService().RemoteLocalTimeDelta);
            // Positive while the start is still ahead, negative once it has passed.
            return eventStart - nowUTC;
        }

        public TimeSpan GetTimeUntilEventEnds()
        {
            var nowUTC = DateTime.UtcNow;
            nowUTC = nowUTC.AddSeconds(GGServices.GetTimerService().RemoteLocalTimeDelta);
            return eventEnd - nowUTC;
        }

        public enum EventState
        {
            Countdown,
            Live,
            Finished
        }

        /// <summary>
        /// The start is checked first, so an event is Live from the moment the time until its start
        /// reaches zero until the time until its end reaches zero. At exactly zero for both, it is
        /// Finished.
        /// </summary>
        public EventState GetEventState()
        {
            if (GetTimeUntilEventStarts() > TimeSpan.Zero)
            {
                return EventState.Countdown;
            }
            else if (GetTimeUntilEventEnds() > TimeSpan.Zero)
            {
                return EventState.Live;
            }
            return EventState.Finished;
        }

        /// <summary>
        /// Shows only the two largest units, and lower units are dropped. For example, 1 day 5
        /// hours 30 minutes shows the day and hour parts, and 45 seconds shows only seconds. A
        /// negative span shows zero seconds.
        /// </summary>
        public static string FormatTimeSpan(TimeSpan timeSpan)
        {
            if (timeSpan.Ticks < 0)
            {
                return string.Format(ScriptLocalization.Script.Time_Second_Plural, 0);
            }

            if (timeSpan.Days > 0)
            {
                // The hour part is shown even when it is 0, for instance for exactly two days.
                return $"{string.Format(ScriptLocalization.Script.Time_Day_Plural, timeSpan.Days)}, {string.Format(ScriptLocalization.Script.Time_Hour_Plural, timeSpan.Hours)}";
            }
            else if (timeSpan.Hours > 0)
            {
                return $"{string.Format(ScriptLocalization.Script.Time_Hour_Plural, timeSpan.Hours)}, {string.Format(ScriptLocalization.Script.Time_Minute_Plural, timeSpan.Minutes)}";
            }
            else if (timeSpan.Minutes > 0)
            {
                return $"{string.Format(ScriptLocalization.Script.Time_Minute_Plural, timeSpan.Minutes)}, {string.Format(ScriptLocalization.Script.Time_Second_Plural, timeSpan.Seconds)}";
            }

            return string.Format(ScriptLocalization.Script.Time_Second_Plural, timeSpan.Seconds);
        }

        /// <summary>
        /// Days fold into hours, so 1 day 2 hours 15 minutes yields 26 hours and 15 minutes.
        /// Checking Days as well catches whole-day spans like 2 days 0 hours, which shows 48 hours.
        /// </summary>
        public static string FormatTimeSpanWithUnits(TimeSpan timeSpan)
        {
            if (timeSpan.Ticks < 0)
            {
                return string.Format(I2.Loc.ScriptLocalization.Script.Time_Second_Unit, 0);
            }

            if (timeSpan.Hours > 0 || timeSpan.Days > 0)
            {
                int totalHours = timeSpan.Hours + (timeSpan.Days * 24);
                return $"{string.Format(I2.Loc.ScriptLocalization.Script.Time_Hour_Unit, totalHours)} {string.Format(I2.Loc.ScriptLocalization.Script.Time_Minute_Unit, timeSpan.Minutes)}";
            }
            else if (timeSpan.Minutes > 0)
            {
                return $"{string.Format(I2.Loc.ScriptLocalization.Script.Time_Minute_Unit, timeSpan.Minutes)} {string.Format(I2.Loc.ScriptLocalization.Script.Time_Second_Unit, timeSpan.Seconds)}";
            }

            return string.Format(I2.Loc.ScriptLocalization.Script.Time_Second_Unit, timeSpan.Seconds);
        }

        public int GetDragonPowerThreshold()
        {
            return ggEventCustomData.dragon_power_threshold;
        }
    }

    /// <summary>
    /// JsonUtility fills this class by matching public field names to the JSON keys, which is why
    /// the fields use snake_case names and the class is marked Serializable.
    /// </summary>
    [Serializable]
    public class GGEventCustomData
    {
        public string level_name;

        public string event_icon_sprite_name = string.Empty;
        public string event_resource_id = string.Empty;
        public string event_resource_icon_sprite_name = string.Empty;
        public string event_timed_offer_icon_sprite_name = string.Empty;
        public string event_teaser_sprite_name = string.Empty;
        public string event_backdrop_sprite_name = string.Empty;
        public string event_localized_name_key = string.Empty;
        public string event_dragon_id = string.Empty;

        public int event_currency = 1100;
        public int soft_currency = 3000;
        public string[] soft_currency_rewards;

        public int shop_unlock_threshold = 70;
        public int gacha_unlock_threshold = 40;
        public int offer_notification_threshold = 2;
        public int dragon_power_threshold = 25;

        public string event_type;
        public GGEventActionReward action_reward;

        public string[] asset_bundles;
        public string event_atlas_name;
    }

    /// <summary>
    /// scoreThreshold is the cumulative total needed to complete the tier, and pointsInTier is the
    /// distance from the previous threshold.
    /// </summary>
    public class GGEventRewardTier
    {
        public int level;
        public int scoreThreshold;
        public string rewardId;
        public int pointsInTier;

        public GGEventRewardTier(int level, int scoreThreshold, string rewardId, int pointsInTier)
        {
            this.level = level;
            this.scoreThreshold = scoreThreshold;
            this.rewardId = rewardId;
            this.pointsInTier = pointsInTier;
        }
    }

    /// <summary>
    /// level is the tier being worked on, or the tier count once every tier is complete, and
    /// progressInCurrentTier never exceeds pointsInCurrentTier at the last tier.
    /// </summary>
    public class GGEventProgress
    {
        public GGEventProgress(int level, int pointsInCurrentTier, int progressInCurrentTier, string rewardId)
        {
            this.level = level;
            this.pointsInCurrentTier = pointsInCurrentTier;
            this.progressInCurrentTier = progressInCurrentTier;
            this.rewardId = rewardId;
        }

        /// <summary>
        /// The int is cast to float before dividing, so 5 of 20 gives 0.25 instead of integer 0. A
        /// zero-width tier gives Infinity or NaN rather than an exception.
        /// </summary>
        public float relativeProgressInCurrentTier => (float) progressInCurrentTier / pointsInCurrentTier;

        public int level;
        public int pointsInCurrentTier;
        public int progressInCurrentTier;
        public string rewardId;
    }
}
