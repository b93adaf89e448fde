/*
 * Tracks one live event at a time. It fetches the event either through the EOS adapter or the
 * GameBackend live event module, builds the event and competition definitions from the result, and
 * loads the event level's asset bundles. The outcome is recorded in a fetch status that the Is and
 * ShouldTry queries read. Per-event progress and popup flags live in userEventData, which is
 * shared with the player save by reference through OnLoad and OnSave; most changes to it are
 * followed by an immediate save. Game actions are turned into event currency, which crosses reward
 * tiers and spawns or banks reward items. Init must run before LoadEvent or GetVariantInfo, since
 * both use eventApi.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Fabric.Crashlytics;
using BrataRen.Framework.Services.ABTest;
using BrataRen.Framework.Services.AssetBundles;
using BrataRen.Framework.Services.CRMService;
using BrataRen.Framework.Services.CRMService.WellezoEOS;
using BrataRen.Framework.Services.GameBackend;
using BrataRen.Framework.Services.GameBackend.LiveEvent;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.BrataRen.Game.EventsKind2;
using BrataRen.MergeDragons.DragonBook;
using BrataRen.MergeDragons.Goals;
using Newtonsoft.Json;
using UnityEngine;
using GGTimerService = BrataRen.Framework.Services.GameTimer.TimerServiceManager;

namespace BrataRen.MergeDragons
{
    public static class GGEventManager
    {
        /// <summary>
        /// Fetch lifecycle: NotInitialized until the first LoadEvent, and InProgress while a
        /// request runs. It then becomes Success once the bundles load, Error when the request
        /// fails or an ended event is re-requested, and BundleFailed when the bundles fail to load.
        /// </summary>
        public enum EventFetchStatus
        {
            NotInitialized,
            InProgress,
            Success,
            Error,
            BundleFailed
        };

        /// <summary>
        /// Only SetEventFetchStatus writes this, so the Crashlytics key stays in step with it.
        /// </summary>
        private static EventFetchStatus eventFetchStatus = EventFetchStatus.NotInitialized;
        /// <summary>
        /// Replaced by the save's list in OnLoad. Every lookup by event id is a linear scan of it,
        /// and the first record with a matching id wins.
        /// </summary>
        private static List<SaveData_Event> userEventData = new List<SaveData_Event>();
        private static GGEventDefinition eventDefinition;
        private static GGCompetitionDefinition competitionDefinition;
        /// <summary>
        /// Reward objects spawned in camp by RecieveEventCurrency, waiting for
        /// HighlightReceivedRewards to attach particles and empty the list.
        /// </summary>
        private static readonly List<DrawnObject> _requiresHighlight = new List<DrawnObject>();
        private static CRMImageDownloader imageDownloader;
        private static GGEventApi eventApi;
        /// <summary>
        /// Time.time of the last accepted WaitAndFetchEventData call. Because it starts at 0, calls
        /// made before 1800 seconds of play time are also turned away.
        /// </summary>
        private static float _lastWaitAndFetchTime = 0;

        public static void Init()
        {
            var eos = new WellezoEOSAdapter("EOS_APP_ID", "3", 15f);
            eventApi = new GGEventApi(eos, GGServices.GetZIDService(), "md_main_event");

            // Each call adds another handler, so calling Init twice would make every matching
            // action credit currency twice.
            GameActionHandler.OnAction += OnGameAction;
        }

        public static void OnLoad(SaveData_PlayerData data)
        {
            // Holds the save's own list object rather than a copy, so records edited here are also
            // seen through data.eventsData.
            GGEventManager.userEventData = data.eventsData;
        }

        public static void OnSave(SaveData_PlayerData data)
        {
            data.eventsData = GGEventManager.userEventData;
        }

        /// <summary>
        /// Counts re-fetches made because the backend returned an event that had already ended.
        /// OnEventSuccess allows one such re-fetch and resets the count to 0 otherwise.
        /// </summary>
        private static int retry;

        static void OnEventSuccess(LiveEventRO i_liveEventRO)
        {
            // An already-ended event gets one retry with the cache cleared. The status is set to
            // Error first because LoadEvent returns early while the status is InProgress. On a
            // second ended result retry is already 1, so the ended event is processed anyway.
            if (IsEventOver(i_liveEventRO) && retry < 1)
            {
                retry++;
                SetEventFetchStatus(EventFetchStatus.Error);
                eventApi.ClearCache();
                LoadEvent();
                return;
            }

            retry = 0;
            
            // The custom data JSON supplies the atlas and icon sprite names that SaveEventData
            // copies into the record.
            var customEventData = JsonUtility.FromJson<GGEventCustomData>(i_liveEventRO.CustomData);
            
            eventDefinition = new GGEventDefinition(i_liveEventRO);
            competitionDefinition = new GGCompetitionDefinition(i_liveEventRO);

            GGTimedEventOfferManager.LoadTimedOffer(eventDefinition);
            
            SaveEventData(i_liveEventRO, customEventData, eventDefinition);

            // A new downloader is made on each success. Each image is requested only when its path
            // is non-empty, and its callback hands the texture to the definition.
            imageDownloader = new CRMImageDownloader(GGServices.GetDB());
            
            if (!string.IsNullOrEmpty(eventDefinition.GetEventTeaserPath()))
            {
                imageDownloader.GetImage(eventDefinition.GetEventTeaserPath(), eventDefinition.SetEventTeaserTexture);
            }
            
            if (!string.IsNullOrEmpty(eventDefinition.GetEventButtonIconPath()))
            {
                imageDownloader.GetImage(eventDefinition.GetEventButtonIconPath(), eventDefinition.SetEventButtonIconTexture);
            }
            
            // The fetch reaches Success only after the event level's bundles load, so
            // IsEventLoaded stays false until then. The progress callback is ignored.
            Level.LoadAllRequiredAssetBundlesForLevel(eventDefinition.GetLevelId(), 
                (progress, bytes, bundleName) =>
                {
                },
                (loadedBundles, error) =>
                {
                    if (string.IsNullOrEmpty(error))
                    {
                        SetEventFetchStatus(EventFetchStatus.Success);
                        Crashlytics.Log("Loaded all event asset bundles: " + eventDefinition.GetLevelId());
                    }
                    else
                    {
                        SetEventFetchStatus(EventFetchStatus.BundleFailed);
                        Crashlytics.RecordCustomException("EventBundlesFail", "Failed to load event data: " + error, System.Environment.StackTrace);
                        UnityEngine.Debug.LogError("Failed to load event data: " + error);
                    }
                });

            
        }

        /// <summary>
        /// On first sight of an event, creates the player's record with zero progress and every
        /// flag false, then saves at once. If a record exists but its end timestamp differs from
        /// the backend's, only the name, end time, reward tiers and sprite names are refreshed,
        /// keeping progress and flags. An unchanged end time changes nothing and saves nothing.
        /// </summary>
        private static void SaveEventData(LiveEventRO i_liveEventRO, GGEventCustomData i_customEventData, GGEventDefinition i_eventDefinition)
        {
            SaveData_Event evData = GetEventSaveDataById(i_eventDefinition.GetLevelId());
            if (evData == null)
            {
                evData = new SaveData_Event();
                evData.m_eventId = i_eventDefinition.GetLevelId();
                evData.m_eventProgress = 0;
                evData.m_hasUserStartedEvent = false;
                evData.m_timeOfEventEnd = i_liveEventRO.EndDateTimestamp;
                evData.m_timeOfLastFreeGacha = 0;
                evData.m_hasTeaserBeenShown = false;
                evData.m_hasEventStartedBeenShown = false;
                evData.m_eventName = i_eventDefinition.GetEventName();
                
                // Tiers are copied in order: for tiers with Tier values 10, 25 and 50, the
                // thresholds array is [10, 25, 50], and rewardIds holds each tier's RewardObjectID
                // at the same index.
                string[] rewardIds = new string[i_liveEventRO.RewardData.Tiers.Count];
                int[] rewardThresholds = new int[i_liveEventRO.RewardData.Tiers.Count];
                for (int i = 0; i < i_liveEventRO.RewardData.Tiers.Count; i++)
                {
                    rewardIds[i] = i_liveEventRO.RewardData.Tiers[i].RewardObjectID;
                    rewardThresholds[i] = i_liveEventRO.RewardData.Tiers[i].Tier;
                }

                evData.m_rewardIds = rewardIds;
                evData.m_rewardProgressThresholds = rewardThresholds;
                evData.m_hasUserSeenEventUpSellPopup = false;
                evData.m_hasUserSeenDoubleOffer = false;
                evData.m_eventAtlasName = i_customEventData.event_atlas_name;
                evData.m_eventIconName = i_customEventData.event_icon_sprite_name;
                
                userEventData.Add(evData);
                GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
            }
            else if (evData.m_timeOfEventEnd != i_liveEventRO.EndDateTimestamp)
            {
                // the event end time has changed
                string[] rewardIds = new string[i_liveEventRO.RewardData.Tiers.Count];
                int[] rewardThresholds = new int[i_liveEventRO.RewardData.Tiers.Count];
                for (int i = 0; i < i_liveEventRO.RewardData.Tiers.Count; i++)
                {
                    rewardIds[i] = i_liveEventRO.RewardData.Tiers[i].RewardObjectID;
                    rewardThresholds[i] = i_liveEventRO.RewardData.Tiers[i].Tier;
                }
                
                evData.m_eventName = i_eventDefinition.GetEventName();
                evData.m_timeOfEventEnd = i_liveEventRO.EndDateTimestamp;
                evData.m_rewardIds = rewardIds;
                evData.m_rewardProgressThresholds = rewardThresholds;
                evData.m_eventAtlasName = i_customEventData.event_atlas_name;
                evData.m_eventIconName = i_customEventData.event_icon_sprite_name;
                
                GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
            }
        }

        /// <summary>
        /// Returns true at most once per event, and only in the Countdown state. A true result also
        /// marks the teaser shown, saves, and sends the pre_event funnel event, so a true result
        /// must lead to the teaser being shown.
        /// </summary>
        public static bool ShouldShowEventTeaser()
        {
            if (!DoesCurrentAndActiveEventExist() || Component_NGUI_IsModal.AreAnyPopupsShowing())
            {
                return false;
            }

            if (eventDefinition.GetEventState() == GGEventDefinition.EventState.Countdown && !HasEventBeenTeased(eventDefinition.GetLevelId()))
            {
                SetLevelToTeaserShown(eventDefinition.GetLevelId());
                GGAnalyticsHelper.SendEventFunnelEvent(GetCurrentEvent().GetEventName(), "pre_event");
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Works like the teaser check but for the Live state, and a true result marks the promo
        /// shown. HasEventStartPromoBeenShown also counts a started event as shown, so players who
        /// already entered the event never get the promo.
        /// </summary>
        public static bool ShouldShowEventPromo()
        {
            if (!DoesCurrentAndActiveEventExist() || Component_NGUI_IsModal.AreAnyPopupsShowing())
            {
                return false;
            }
            
            if (eventDefinition.GetEventState() == GGEventDefinition.EventState.Live && !HasEventStartPromoBeenShown(eventDefinition.GetLevelId()))
            {
                SetEventStartPromoShown(eventDefinition.GetLevelId());
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the first ended record whose up-sell is unseen and whose first unreached
        /// threshold index is above 3. Ended records that do not qualify are marked seen and saved.
        /// A returned record is not marked, so it comes back on later calls until its flag is set.
        /// </summary>
        public static SaveData_Event ShouldShowUpSellPopup()
        {
            if (GGServices.GetTimerService().isDirty)
            {
                //timers are dirty; don't show the up-sell
                return null;
            }

            foreach (var eventData in userEventData)
            {
                if (eventData.m_rewardIds == null)
                {
                    //some users will have their data corrupted by an older version of the app
                    continue;
                }
                        
                if (eventData.m_hasUserSeenEventUpSellPopup == false && eventData.IsEventOver())
                {
                    var levelIndex = 0;
                    // levelIndex is the index of the first threshold above the progress. With
                    // thresholds [10, 20, 30, 40, 50, 60], progress 45 gives 4 and the record is
                    // returned, while progress 25 gives 2 and the record is marked seen. Progress
                    // at or past every threshold leaves levelIndex at 0, so a fully finished event
                    // gets no up-sell.
                    for (int i = 0; i < eventData.m_rewardProgressThresholds.Length; i++)
                    {
                        if (eventData.m_eventProgress < eventData.m_rewardProgressThresholds[i])
                        {
                            levelIndex = i;
                            break;
                        }
                    }
                    
                    if (levelIndex > 3)
                    {
                        //this user has finished the event with lots of tiers left to go; show the offer
                        return eventData;
                    } else
                    {
                        //this user has finished the event having completed almost all tiers; don't show the offer
                        eventData.m_hasUserSeenEventUpSellPopup = true;
                        GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
                    }
                }
            }
            
            //no offer to be shown
            return null;
        }

        /// <summary>
        /// Same selection as ShouldShowUpSellPopup, but tracked by m_hasUserSeenDoubleOffer.
        /// </summary>
        public static SaveData_Event ShouldShowEventDoublePopup()
        {
            if (GGServices.GetTimerService().isDirty)
            {
                //timers are dirty; don't show the up-sell
                return null;
            }

            foreach (SaveData_Event eventData in userEventData)
            {
                if (eventData.m_rewardIds == null)
                {
                    //some users will have their data corrupted by an older version of the app
                    continue;
                }
                        
                if (eventData.m_hasUserSeenDoubleOffer == false && eventData.IsEventOver())
                {
                    // Starting at Length rather than 0 makes progress past every threshold count
                    // as the top index. With six thresholds all reached, levelIndex is 6 and the
                    // record is returned, unlike in the up-sell check.
                    var levelIndex = eventData.m_rewardProgressThresholds.Length;
                    for (int i = 0; i < eventData.m_rewardProgressThresholds.Length; i++)
                    {
                        if (eventData.m_eventProgress < eventData.m_rewardProgressThresholds[i])
                        {
                            levelIndex = i;
                            break;
                        }
                    }
                    
                    if (levelIndex > 3)
                    {
                        //this user has finished the event with lots of tiers left to go; show the offer
                        return eventData;
                    } else
                    {
                        //this user has finished the event having completed almost all tiers; don't show the offer
                        eventData.m_hasUserSeenDoubleOffer = true;
                        GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
                    }
                }
            }
            
            //no offer to be shown
            return null;
        }

        /// <summary>
        /// Every backend failure, including an empty EOS response, ends the fetch in Error, which
        /// ShouldTryFetchNewEvent treats as a reason to fetch again.
        /// </summary>
        private static void OnEventError(GameBackendServiceException i_ex)
        {
            SetEventFetchStatus(EventFetchStatus.Error);
        }

        /// <summary>
        /// Calls are dropped while a fetch is InProgress. The EOS path keeps eventApi's cache,
        /// while the other path clears it before asking the GameBackend live event module.
        /// </summary>
        public static void LoadEvent()
        {
            if (eventFetchStatus == EventFetchStatus.InProgress)
            {
                return;
            }

            SetEventFetchStatus(EventFetchStatus.InProgress);

            if (MergeDragonsAppConfig.USE_EOS_FOR_EVENTS)
            {
                LoadEventFromEos();
            }
            else
            {
                eventApi.ClearCache();
                LoadEventFromGameSparks();
            }
        }
        
        static void LoadEventFromEos()
        {
            // The request always carries the app version and platform. The A/B test key and
            // variant are added only when the player is in a test that has registered data.
            var variantInfo = new Dictionary<string, object>
            {
                {"request.client.appversion", Application.version},
                {"request.custom.platform", GetPlatform()},
            };

            var abService = GGServices.GetABTestService();
            var testData = GGServices.GetABTestService().GetRegisteredTest();
            if (abService.IsInABTest() && testData != null)
            {
                variantInfo.Add("request.custom.abtest.key", testData.TestKey);
                variantInfo.Add("request.custom.abtest.variant", testData.VariantKey);
            }
            
            // An empty or null response is treated as a failed request. Otherwise it is
            // deserialized into LiveEventRO and handled exactly like a GameBackend result.
            eventApi.RequestEvent(variantInfo, response =>
            {
                if (!string.IsNullOrEmpty(response))
                {
                    var liveEvent = JsonConvert.DeserializeObject<LiveEventRO>(response);
                    OnEventSuccess(liveEvent);
                }
                else
                {
                    OnEventError(new GameBackendServiceException("request failed"));
                }
            });
        }

        static void LoadEventFromGameSparks()
        {
            GameBackend.LiveEventModule.GetActiveLiveEvent(OnEventSuccess, OnEventError);
        }

        /// <summary>
        /// Mirrors the status into a Crashlytics key so crash reports show where the event fetch
        /// stood.
        /// </summary>
        private static void SetEventFetchStatus(EventFetchStatus status)
        {
            eventFetchStatus = status;
            Crashlytics.SetKeyValue("event_fetch_status", status.ToString());
        }

        public static GGEventDefinition GetCurrentEvent()
        {
            return eventDefinition;
        }

        /// <summary>
        /// The current live event as a competition: its leaderboard, its rewards by rank and its
        /// state; null until an event is loaded.
        /// </summary>
        public static GGCompetitionDefinition GetCompetitionDefinition()
        {
            return competitionDefinition;
        }

        public static bool IsEventLoaded()
        {
            return eventFetchStatus == EventFetchStatus.Success;
        }
        
        /// <summary>
        /// Both failure kinds count: a failed request, and a fetched event whose bundles did not
        /// load.
        /// </summary>
        public static bool IsEventLoadedWithError()
        {
            return eventFetchStatus == EventFetchStatus.Error || eventFetchStatus == EventFetchStatus.BundleFailed;
        }
        
        public static bool IsEventLoadInProgress()
        {
            return eventFetchStatus == EventFetchStatus.InProgress;
        }
        
        /// <summary>
        /// True only before the first LoadEvent. Once a fetch has started, even a failed one, this
        /// stays false and ShouldTryFetchNewEvent decides whether to refetch.
        /// </summary>
        public static bool ShouldTryLoadEvent()
        {
            return eventFetchStatus ==  EventFetchStatus.NotInitialized;
        }

        /// <summary>
        /// True when the status is NotInitialized, Error or BundleFailed, or when no definition has
        /// been built yet (even during a fetch), or when the current definition is Finished.
        /// </summary>
        public static bool ShouldTryFetchNewEvent()
        {
            if (eventFetchStatus != EventFetchStatus.Success && eventFetchStatus != EventFetchStatus.InProgress)
            {
                return true;
            }
            
            if (eventDefinition == null)
            {
                return true;
            }
            
            if (eventDefinition.GetEventState() == GGEventDefinition.EventState.Finished)
            {
                return true;
            }
            
            return false;
        }

        public static SaveData_Event GetEventSaveDataForCurrentEvent()
        {
            GGEventDefinition eventDef = GetCurrentEvent();
            if (eventDef != null)
            {
                return GetEventSaveDataById(eventDef.GetLevelId());
            }

            return null;
        }

        /// <summary>
        /// A missing record reads as false here and in the other Has checks.
        /// </summary>
        public static bool HasEventBeenStarted(string levelId)
        {
            if (GetEventSaveDataById(levelId) != null)
                return GetEventSaveDataById(levelId).m_hasUserStartedEvent;

            return false;
        }

        /// <summary>
        /// Marks the record started when one exists; the save runs either way.
        /// </summary>
        public static void AddLevelToStartedList(string levelId)
        {
            if (GetEventSaveDataById(levelId) != null)
            {
                GetEventSaveDataById(levelId).m_hasUserStartedEvent = true;
            }

            GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
        }

        public static bool HasEventBeenTeased(string levelId)
        {
            if (GetEventSaveDataById(levelId) != null)
                return GetEventSaveDataById(levelId).m_hasTeaserBeenShown;

            return false;
        }

        /// <summary>
        /// Unlike the other setters this has no existence check, so a record for levelId must
        /// already exist.
        /// </summary>
        public static void SetLevelToTeaserShown(string levelId)
        {
            GetEventSaveDataById(levelId).m_hasTeaserBeenShown = true;
            GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
        }

        public static bool HasEventStartPromoBeenShown(string levelId)
        {
            if (GetEventSaveDataById(levelId) != null)
                return GetEventSaveDataById(levelId).m_hasUserStartedEvent ||
                    GetEventSaveDataById(levelId).m_hasEventStartedBeenShown;

            return false;
        }

        public static void SetEventStartPromoShown(string levelId)
        {
            if (GetEventSaveDataById(levelId) != null)
            {
                GetEventSaveDataById(levelId).m_hasEventStartedBeenShown = true;
                GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
            }
        }

        /// <summary>
        /// The popup gate is a fixed camp dragon power of 7, separate from the per-event threshold
        /// used by AreEventsUnlockedForPlayer.
        /// </summary>
        public static bool CanSeeEventPopup()
        {
            return DrawnObject.GetCampDragonPower() >= 7;
        }

        /// <summary>
        /// Returns false until an event definition exists. After that, it compares camp dragon
        /// power with that event's own threshold.
        /// </summary>
        public static bool AreEventsUnlockedForPlayer()
        {
            if (eventDefinition == null)
            {
                return false;
            }
            return DrawnObject.GetCampDragonPower() >= eventDefinition.GetDragonPowerThreshold();
        }

        /// <summary>
        /// An event is underway when the player started it and its end has not passed. Now is the
        /// device UTC clock shifted by the timer service's remote-local delta in seconds, and
        /// m_timeOfEventEnd is read as seconds from the Unix epoch.
        /// </summary>
        public static bool AreAnyEventsUnderway()
        {
            foreach (var eventData in userEventData)
            {
                if (eventData.m_hasUserStartedEvent)
                {
                    if (System.DateTime.UtcNow.AddSeconds(GGServices.GetTimerService().RemoteLocalTimeDelta) <
                        new System.DateTime(1970, 1, 1).AddSeconds(eventData.m_timeOfEventEnd)
                       )
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Same test as AreAnyEventsUnderway, returning the first matching record or null.
        /// </summary>
        public static SaveData_Event GetEventUnderWay()
        {
            foreach (var eventData in userEventData)
            {
                if (eventData.m_hasUserStartedEvent)
                {
                    if (System.DateTime.UtcNow.AddSeconds(GGServices.GetTimerService().RemoteLocalTimeDelta) <
                        new System.DateTime(1970, 1, 1).AddSeconds(eventData.m_timeOfEventEnd)
                       )
                    {
                        return eventData;
                    }
                }
            }
            
            return null;
        }

        public static bool DoesCurrentAndActiveEventExist()
        {
            // Both Countdown and Live count as active; only Finished is excluded. A dirty timer
            // service hides every event.
            return CanSeeEventPopup() &&
                   !GGServices.GetTimerService().isDirty &&
                   eventDefinition != null && 
                   eventDefinition.GetEventState() !=
                   GGEventDefinition.EventState.Finished;
        }

        /// <summary>
        /// Requires a current event. The funnel event is sent before
        /// TryEnterLevelAndChargeProperEnergyCost runs, so it is logged whatever that call then
        /// does.
        /// </summary>
        public static void EnterEvent()
        {
            GGAnalyticsHelper.SendEventFunnelEvent(GetCurrentEvent().GetEventName(), "confirm_okay");
            
            var currentEvent = GetCurrentEvent();
            var levelId = currentEvent.GetLevelId();

            WorldMapManager.TryEnterLevelAndChargeProperEnergyCost(levelId, true, null, null);
        }

        /// <summary>
        /// Linear scan using string equality on ids; returns the first match, or null when none
        /// matches.
        /// </summary>
        private static SaveData_Event GetEventSaveDataById(string eventId)
        {
            SaveData_Event evData = null;
            foreach (var eventData in userEventData)
            {
                if (eventData.m_eventId == eventId)
                {
                    evData = eventData;
                    break;
                }
            }

            return evData;
        }

        /// <summary>
        /// Credits event currency for an action only while the player is inside the loaded,
        /// unlocked, Live event's level, the timer service is not dirty, and the action matches the
        /// event's reward action.
        /// </summary>
        private static void OnGameAction(GameActionTypeID actionId, DrawnObject target)
        {
            if (!IsInRunningEvent(Game.Instance.CurrentLevel?.ID))
            {
                return;
            }
            
            if (GGServices.GetTimerService().isDirty)
            {
                return;
            }

            var reward = eventDefinition?.GetActionReward();
            if (reward == null)
            {
                return;
            }
            
            if (reward.Action != actionId)
            {
                return;
            }
            
            if (Game.Instance.CurrentLevel?.ID != GetCurrentEvent().GetLevelId())
            {
                return;
            }

            // Every multiplier entry whose filters all match is multiplied in; a null PrefabName,
            // Level 0, Category ANY or BreedRarity NONE matches anything. With matching entries of
            // 2 and 3 the action earns 6. With no match it stays 0 and nothing is credited.
            var multiplier = 0;
            foreach (var rewardMultiplier in reward.Multipliers)
            {
                if (rewardMultiplier.PrefabName != null && rewardMultiplier.PrefabName != target.Definition.PrefabName)
                {
                    continue;
                }
                if (rewardMultiplier.Level != 0 && rewardMultiplier.Level != target.Definition.ItemLevel)
                {
                    continue;
                }
                if (rewardMultiplier.Category != CategoryID.ANY && !target.Definition.HasCategory(rewardMultiplier.Category))
                {
                    continue;
                }
                // The breed filter matches when any breed in GameData.breeds has the target's
                // chain id and the wanted rarity.
                if (rewardMultiplier.BreedRarity != BreedRarity.NONE &&
                    !GameData.breeds.Any(b => b.id == target.Definition.ChainLocID && b.rarity == rewardMultiplier.BreedRarity))
                {
                    continue;
                }

                if (multiplier == 0)
                {
                    multiplier = rewardMultiplier.CurrencyMultiplier;
                }
                else
                {
                    multiplier *= rewardMultiplier.CurrencyMultiplier;
                }
            }

            if (multiplier == 0)
            {
                return;
            }

            // The position is copied now, so the credit, which happens only when the floating text
            // finishes, uses where the target was at the time of the action.
            Vector2 targetPosition2D = target.Position2D;
            FloatingText.CreateEventCurrencyAtLocation(target.transform.position, multiplier)
                .AddCompleteCallback(() =>
                {
                    RecieveEventCurrency(multiplier, targetPosition2D);
                });
            
            FloatingText.MuteFor(1);
            // Analytics is sent immediately with the expected total, current progress plus
            // multiplier, before the credit in the callback is applied.
            GGAnalyticsHelper.SendEventScoreEvent(
                eventDefinition.GetEventName(), 
                actionId.ToString(), 
                target.Definition.PrefabName, 
                multiplier, 
                GetCurrentEventCurrency() + multiplier
            );
        }
        
        /// <summary>
        /// Returns 0 when there is no current event or no record for it.
        /// </summary>
        public static int GetCurrentEventCurrency()
        {
            return GetEventSaveDataForCurrentEvent()?.m_eventProgress ?? 0;
        }
        
        /// <summary>
        /// Requires a current event with a save record. Adds value to the record's progress and
        /// saves, unless progress is already at the definition's max level, in which case nothing
        /// changes and an empty list is returned. Otherwise it returns the reward definitions for
        /// every tier crossed by this gain.
        /// </summary>
        public static List<MatchObjectDefinition> RecieveEventCurrency(int value, Vector2 pos = default)
        {
            var eventSaveData = GetEventSaveDataForCurrentEvent();
            
            var prevEventProgress = eventDefinition.GetEventProgress(eventSaveData.m_eventProgress);
            if (prevEventProgress.level == eventDefinition.GetMaxLevel())
                return new List<MatchObjectDefinition>(); // already at max
            
            eventSaveData.m_eventProgress += value;
            
            //save event progress
            GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
            // A competition's points are the player's score on its leaderboard while it runs.
            if (Components.GGCompetition.GGCompetitionLeaderboardModal.IsCompetitionLoaded() && competitionDefinition.GetCompetitionState() == GGCompetitionDefinition.CompetitionState.Live)
            {
                GGLeaderboardController.SetPlayerScore(competitionDefinition.GetEventData().leaderboard_key, eventSaveData.m_eventProgress);
            }

            var nextEventProgress = eventDefinition.GetEventProgress(eventSaveData.m_eventProgress);
            // The bar animates only when the player is in the event's own level and the bar
            // exists.
            if (Game.Instance.CurrentLevel?.ID == eventDefinition.GetLevelId() && Component_NGUI_EventBar.Exists)
            {
                Component_NGUI_EventBar.Instance.AnimateIncrease(prevEventProgress, nextEventProgress, eventDefinition.GetRewardTiers());
            }

            var matchObjectDefinitions = new List<MatchObjectDefinition>();
            if (nextEventProgress.level > prevEventProgress.level)
            {
                // Each tier index from the old level up to one below the new level is paid: going
                // from level 2 to level 4 pays tiers 2 and 3. Analytics reports each with the
                // tier's level plus 1.
                for (int i = prevEventProgress.level; i < nextEventProgress.level; i++)
                {
                    var eventRewardTier = eventDefinition.GetRewardTierAtIndex(i);
                    if (eventRewardTier == null)
                    {
                        Crashlytics.RecordCustomException("NullEventRewardTier", $"Event reward tier at index {i} is null!",
                            System.Environment.StackTrace);
                        continue;
                    }

                    string assetToCreate = eventRewardTier.rewardId;
                    // Reward ids with no MatchObjectDefinition are skipped without any report.
                    if (MatchObjectDefinition.Definitions.ContainsKey(assetToCreate))
                    {
                        var matchObjectDef = MatchObjectDefinition.Definitions[assetToCreate];
                        matchObjectDefinitions.Add(matchObjectDef);
                        
                        GGAnalyticsHelper.SendEventRewardEvent(eventDefinition.GetEventName(), (eventRewardTier.level+1).ToString(), matchObjectDef);

                        // Outside a home area the reward is banked in the bring-home list and
                        // saved. In camp it is spawned at pos, sent to a free cell, and queued for
                        // HighlightReceivedRewards.
                        if (!Game.InAHomeArea)
                        {
                            SaveLoad.AddItemToSavedBringHomeRewards(assetToCreate);
                            GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
                        }
                        else
                        {
                            _requiresHighlight.Add(DrawnObject.CreateAtPointAndSwoopToFreeCell(matchObjectDef.PrefabName, pos));
                        }
                    }
                }

                // One reward sound plays for the whole gain, however many tiers were crossed. A
                // gain that stays within one tier plays the meter sound instead.
                Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Moon_RewardObtained, 1f);
            }
            else
            {
                PlayMeterGainedProgressAudio();
            }

            return matchObjectDefinitions;
        }

        /// <summary>
        /// The home level plays the bundle points sound chosen at random; any other event level
        /// plays the gauge sound.
        /// </summary>
        private static void PlayMeterGainedProgressAudio()
        {
            if (eventDefinition.GetLevelId() == "Level_Home")
            {
                Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Bundle_ModularPointsBanked, BundlePlayTypeID.Random);
            }
            else
            {
                Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Moon_GaugeUp);
            }
        }

        /// <summary>
        /// Attaches impact particles to each queued reward, draining the list from the end. If one
        /// fails, an error message is shown and the finally block drops the rest, so the list is
        /// always empty afterwards and no reward is highlighted twice.
        /// </summary>
        public static void HighlightReceivedRewards()
        {
            try
            {
                while (_requiresHighlight.Count > 0)
                {
                    var obj = _requiresHighlight.PopLast();
                    obj.AttachParticles(PrefabDB.GetPrefab("ParticleRoot_ShopBuyImpact"), 1.5f);
                }
            }
            catch (System.Exception e)
            {
                GuiManager.ErrorMessage(e, "Failed to highlight an in-camp event reward");
            }
            finally
            {
                _requiresHighlight.Clear();
            }
        }
        
        /// <summary>
        /// Without an explicit progress, it is computed from the current event currency.
        /// eventDefinition and the bar instance must both exist.
        /// </summary>
        public static void RefreshEventUI(GGEventProgress progress = null)
        {
            if (progress == null)
            {
                progress = eventDefinition.GetEventProgress(GetCurrentEventCurrency());
            }
            
            Component_NGUI_EventBar.Instance.SetReward(progress.rewardId);
            Component_NGUI_EventBar.Instance.SetCurrentRewardProgress(progress.progressInCurrentTier, progress.pointsInCurrentTier);
            Component_NGUI_EventBar.Instance.SetOverallRewardProgress(progress.level);
        }
        
        public static void OnDragonPowerChanged(int prevDragonPower, int currentDragonPower)
        {
            // ignore changes while a level is loading
            if (Game.GameState == GameStateID.LoadingLevel) return;
            // only present an offer when the user is in the camp
            if (!Game.InAHomeArea) return;

            // only present an offer for increased dragon power
            if (currentDragonPower > prevDragonPower)
            {
                GGCRMOfferHelper.RequestDragonPowerOffer();
            }
        }
        
        /// <summary>
        /// Coroutine: a call within 1800 seconds of the last accepted one ends at once. The
        /// timestamp is set before the one-second wait, so a second call during that wait is also
        /// rejected. After the wait it fetches only if ShouldTryFetchNewEvent agrees, and LoadEvent
        /// itself ignores calls while a fetch runs.
        /// </summary>
        public static System.Collections.IEnumerator WaitAndFetchEventData()
        {
            // this is rate limited to once per 30 minutes
            if (Time.time < _lastWaitAndFetchTime + WAIT_AND_FETCH_INTERVAL)
            {
                yield break;
            }
            _lastWaitAndFetchTime = Time.time;
            
            // wait 1 second for things to not be so glitchy
            yield return new WaitForSeconds(1);

            if (ShouldTryFetchNewEvent())
            {
                GGEventManager.LoadEvent();
            }
        }
        
        const float WAIT_AND_FETCH_INTERVAL = 1800;  // 30 minutes

        /// <summary>
        /// The Conditional attribute removes calls to this method unless the ADHOC symbol is
        /// defined for the build.
        /// </summary>
        [Conditional("ADHOC")]
        static void LogAdhoc(string message)
        {
            UnityEngine.Debug.Log($"({Time.time}) [Event] {message}");
        }
        
        /// <summary>
        /// True only when the fetch succeeded, the given level is the event level, the player meets
        /// the event's dragon power threshold, and the event is Live.
        /// </summary>
        public static bool IsInRunningEvent(string currentLevelID)
        {
            return IsEventLoaded() && currentLevelID == GetCurrentEvent()?.GetLevelId() && GGEventManager.AreEventsUnlockedForPlayer() && GetCurrentEvent()?.GetEventState() == GGEventDefinition.EventState.Live;
        }
        
        /// <summary>
        /// Uses the timer service's clock, not the device clock, and counts the event as over only
        /// strictly after its end timestamp.
        /// </summary>
        static bool IsEventOver(LiveEventRO liveEvent)
        {
            var now = GGServices.GetTimerService().UtcNow();
            var endDate = GGDate.FromUnixTime(liveEvent.EndDateTimestamp);
            return now > endDate;
        }
        
        /// <summary>
        /// Always reports android, whatever platform the app runs on; the value is sent as
        /// request.custom.platform.
        /// </summary>
        static string GetPlatform()
        {
            return "android";
        }

        /// <summary>
        /// Copies the two variant keys eventApi currently holds; Init must have run.
        /// </summary>
        public static EosVariantInfo GetVariantInfo()
        {
            return new EosVariantInfo()
            {
                eventVariant = eventApi.eventVariantKey,
                dataVariant = eventApi.dataVariantKey,
            };
        }

        /// <summary>
        /// Plain value pair of the event and data variant keys returned by GetVariantInfo.
        /// </summary>
        public struct EosVariantInfo
        {
            public string eventVariant;
            public string dataVariant;
        }
    }
}
