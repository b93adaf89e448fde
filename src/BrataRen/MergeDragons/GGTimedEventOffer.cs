/*
 * Plain data holder for a timed event offer: currency sprite name, resource and dragon
 * definitions, resource and gold amounts, and soft currency rewards.
 */
using BrataRen.Framework.Services.GameBackend;
using BrataRen.Framework.Services.Localization;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    public class GGTimedEventOffer
    {
        public string EventCurrencySprite;
        public MatchObjectDefinition ResourceDefinition;
        public int ResourceAmount;
        public MatchObjectDefinition DragonDefinition;
        public int GoldAmount;
        public string[] SoftCurrencyRewards;
    }
}
