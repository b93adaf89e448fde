/*
 * Keeps one timed event offer in a static field, built from an event definition, and grants its
 * rewards when it is bought. LoadTimedOffer must run before OnPurchaseEventOffer; without a stored
 * offer the purchase records a custom exception and grants nothing. Where rewards go depends on
 * location. In a home area, the event currency, soft currency rewards and dragon drop together in
 * one loot orb. In an event area, the soft currency rewards and dragon are saved as bring-home
 * rewards. Each purchase is recorded under an ID built from the level ID, then the offer button is
 * refreshed and a sound plays.
 */
using System;
using System.Collections.Generic;
using Fabric.Crashlytics;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    public static class GGTimedEventOfferManager
    {
        private static GGTimedEventOffer _timedEventOffer;

        public static void LoadTimedOffer(GGEventDefinition eventDefinition)
        {
            if (eventDefinition == null)
            {
                Debug.LogError("[TimedEventOffer] Tried to load timed offer with null event definition!");
                return;
            }

            // A second load only warns; the stored offer is replaced only if the new definition
            // passes the dragon check below.
            if (_timedEventOffer != null)
            {
                Debug.LogWarning(string.Format("[TimedEventOffer] Loaded another timed offer after we already had one in memory: {0}", _timedEventOffer.EventCurrencySprite));
            }

            // With no dragon ID no offer is built, and any earlier offer stays in place. The log
            // and the button refresh still run.
            if (!string.IsNullOrEmpty(eventDefinition.GetDragonId()))
            {
                _timedEventOffer = new GGTimedEventOffer
                {
                    EventCurrencySprite = eventDefinition.GetEventResourceIconSpriteName(),
                    ResourceDefinition = MatchObjectDefinition.Definitions[eventDefinition.GetEventResourceId()],
                    ResourceAmount = eventDefinition.GetEventCurrency(),
                    DragonDefinition = MatchObjectDefinition.Definitions[eventDefinition.GetDragonId()],
                    GoldAmount = eventDefinition.GetSoftCurrency(),
                    SoftCurrencyRewards = eventDefinition.GetSoftCurrencyRewards()
                };
            }

            Crashlytics.Log(string.Format("[TimedEventOffer] Loaded new timed event offer for event: {0}",
                eventDefinition.GetEventName()));
            // Refreshes the offer button from the current area flags, whether or not a new offer
            // was stored.
            Singleton<InLevel_UIEventHandler>.Instance.UpdateTimedEventOfferButton(Game.InAHomeArea, Game.InAnEventArea);
        }

        public static GGTimedEventOffer GetCurrentOffer()
        {
            return _timedEventOffer;
        }

        public static string GetUniqueEventIdForTimedOffer(GGEventDefinition eventDefinition)
        {
            // The purchase record key depends only on the level ID, so a level ID of 12 gives
            // "event_timed_offer_12".
            return "event_timed_offer_" + eventDefinition.GetLevelId();
        }

        public static void OnPurchaseEventOffer(GGEventDefinition eventDefinition)
        {
            // The ID is built before the null check so the purchase log names it even when the
            // purchase then fails.
            var eventId = GetUniqueEventIdForTimedOffer(eventDefinition);
            Crashlytics.Log(string.Format("[TimedEventOffer] Purchase event offer: event={0}, offerId={1}",
                eventDefinition.GetEventName(), eventId));

            if (_timedEventOffer == null)
            {
                Crashlytics.RecordCustomException("NullPurchaseEventOffer",
                    "[TimedEventOffer] Called OnPurchaseEventOffer with a null event offer!",
                    Environment.StackTrace);
                return;
            }

            // Add rewards based on location
            ShopSaveManager.EventTimedOfferPurchased(eventId);
            // The dragon comes from the event definition passed in, not from the stored offer's
            // DragonDefinition.
            var dragon = MatchObjectDefinition.Definitions[eventDefinition.GetDragonId()];
            if (Game.InAHomeArea)
            {
                // The list returned for the currency becomes the orb contents; soft currency
                // rewards and the dragon are appended so one orb carries everything.
                var recievedRewards = GGEventManager.RecieveEventCurrency(_timedEventOffer.ResourceAmount, default(Vector2));
                foreach (var rewardId in _timedEventOffer.SoftCurrencyRewards)
                {
                    var reward = MatchObjectDefinition.Definitions[rewardId];
                    recievedRewards.Add(reward);
                }

                recievedRewards.Add(dragon);
                DropRewardsInsideOrb(recievedRewards);
            }
            else // We are in an event area
            {
                // Away from home, rewards are stored by prefab name in the saved bring-home list
                // instead of being dropped on the board.
                foreach (var rewardId in _timedEventOffer.SoftCurrencyRewards)
                {
                    var reward = MatchObjectDefinition.Definitions[rewardId];
                    SaveLoad.AddItemToSavedBringHomeRewards(reward.PrefabName);
                }

                // Here the returned reward list is discarded; only the currency grant itself is
                // kept.
                GGEventManager.RecieveEventCurrency(_timedEventOffer.ResourceAmount, default(Vector2));
                SaveLoad.AddItemToSavedBringHomeRewards(dragon.PrefabName);
            }

            // Update gui
            if (Game.InLevelOrHome)
            {
                // The button refresh reads the current level's own data flags rather than the Game
                // area flags used in LoadTimedOffer.
                Singleton<InLevel_UIEventHandler>.Instance.UpdateTimedEventOfferButton(Game.Instance.CurrentLevel.Data.IsAHomeArea, Game.Instance.CurrentLevel.Data.IsEventLevel);
            }
            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_BuyFromShop);
        }

        /// <summary>
        /// Turns a reward list into one loot orb: the first entry creates the orb, every later
        /// entry is added as treasure, then the orb is labelled, given a particle effect and
        /// dropped onto the board.
        /// </summary>
        private static void DropRewardsInsideOrb(List<MatchObjectDefinition> objs)
        {
            // An empty list drops no orb at all.
            if (objs.Count == 0) return;
            var drawnObject = LootOrb.Create(objs[0].PrefabName);
            var lootOrb = drawnObject.GetComponent<LootOrb>();

            for (int i = 1; i < objs.Count; i++)
            {
                // Null entries or entries without a prefab name are skipped with an error, and the
                // orb still drops with the rest.
                if (string.IsNullOrEmpty(objs[i]?.PrefabName))
                {
                    Debug.LogError("[TimedEventOffer] Tried to add an undefined prefab to timed event offer reward!");
                    continue;
                }

                lootOrb.AddTreasure(objs[i].PrefabName);
            }

            // Enlarges the orb's resting scale by 1.5 and then reapplies its local scale.
            drawnObject.ScaleRestingScale(1.5f);
            drawnObject.RestoreLocalScale();

            drawnObject.SetLabel(I2.Loc.ScriptLocalization.Script.Level_OrbRewardsLable);
            // Marks the orb's loot bundle as a level reward.
            drawnObject.CustomLootBundle.IsLevelReward = true;

            var orbParticle = Globals.CreateFromPrefab("ParticleRoot_LevelLootOrb");
            // Parented to the orb so the particles follow it, raised 0.3 above the orb's origin.
            orbParticle.transform.parent = drawnObject.transform;
            orbParticle.transform.localPosition = new Vector3(0f, 0.3f, 0.2f);

            // Drops to the meta cell nearest the screen centre, or to any free meta cell when
            // there is none.
            var closestMetaCell = Singleton<Board>.Instance.GetClosestMetaCellToScreenCenter();
            if (closestMetaCell != null)
            {
                Globals.SwoopDropToMetaCell(drawnObject, closestMetaCell, drawnObject.Position2D);
            }
            else
            {
                Globals.SwoopDropToFreeMetaCell(drawnObject);
            }
        }
    }
}
