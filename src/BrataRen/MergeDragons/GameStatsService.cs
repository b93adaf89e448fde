/*
 * Keeps named stat values in memory and notifies listeners registered per key whenever a value for
 * that key is set or incremented. TrackStat adds listeners. Update and Increment write the value,
 * then synchronously call every listener for that key with the new value, in registration order.
 */
using BrataRen.Framework.Services;
using System;
using System.Collections.Generic;
namespace BrataRen.MergeDragons
{
    public class GameStatsService : AbstractService, IGameStatsService
    {
        /// <summary>
        /// Values by key. Any object type is accepted, but Increment casts an existing value to
        /// int, so it must be a boxed int.
        /// </summary>
        private readonly Dictionary<string, Object> statMap = new Dictionary<string, Object>();
        /// <summary>
        /// Listeners per key; a callback registered twice is called twice.
        /// </summary>
        private readonly Dictionary<string, List<Action<string, Object>>> callbackMap = new Dictionary<string, List<Action<string, Object>>>();

        public GameStatsService() : base(null)
        { }

        /// <summary>
        /// Ignores a null or empty key and a null callback. Registering does not call the callback
        /// with any value already stored.
        /// </summary>
        public void TrackStat(string i_statKey, Action<string, Object> i_callback)
        {
            if (!string.IsNullOrEmpty(i_statKey) && i_callback != null)
            {
                List<Action<string, Object>> l_callbacks = null;

                if (!callbackMap.ContainsKey(i_statKey))
                {
                    l_callbacks = new List<Action<string, Object>>();
                    callbackMap[i_statKey] = l_callbacks;
                }
                else
                {
                    l_callbacks = callbackMap[i_statKey];
                }

                l_callbacks.Add(i_callback);
            }
        }

        /// <summary>
        /// Stores the value, even null, replacing any previous one; an empty key is ignored.
        /// </summary>
        public void Update(string i_statKey, Object i_value)
        {
            if (!string.IsNullOrEmpty(i_statKey))
            {
                statMap[i_statKey] = i_value;
                triggerCallbacks(i_statKey);
            }
        }

        /// <summary>
        /// A missing key starts at 0, so Increment("x", 5) on a new key stores 5 and a second
        /// identical call stores 10.
        /// </summary>
        public void Increment(string i_statKey, int i_incrementValue)
        {
            if (!string.IsNullOrEmpty(i_statKey))
            {
                int l_current = 0;

                if (statMap.ContainsKey(i_statKey))
                {
                    l_current = (int)statMap[i_statKey];
                }

                l_current += i_incrementValue;

                statMap[i_statKey] = l_current;
                triggerCallbacks(i_statKey);
            }
        }

        private void triggerCallbacks(string i_statKey)
        {
            if (callbackMap.ContainsKey(i_statKey))
            {
                foreach (var l_callback in callbackMap[i_statKey])
                {
                    // Each listener receives the key and the value just stored.
                    l_callback(i_statKey, statMap[i_statKey]);
                }
            }
        }

        public void Awake()
        {
        }

        public void Destroy()
        {
        }

        public void Start()
        {
        }
    }
}
