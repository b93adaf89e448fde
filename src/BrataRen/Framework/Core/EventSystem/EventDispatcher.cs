/*
 * Keeps a static map from event type to a list of listeners and calls them when that type is
 * dispatched. AddEventListener appends a listener record tagged with a fresh GUID string.
 * RemoveEventListener removes a listener either by that reference or by matching the callback
 * delegate. DispatchEvent walks the list from newest to oldest, passes the same payload to each
 * callback, and removes once-only listeners right after their callback runs.
 */
using System;
using System.Collections.Generic;
using BrataRen.Framework.Common;

namespace BrataRen.Framework.Core.EventSystem {
    public static class EventDispatcher{

        /// <summary>
        /// Receives the event type the listener was registered for and the payload given to
        /// DispatchEvent, which may be null.
        /// </summary>
        public delegate void EventDispatchAction(string i_eventType, Dictionary<string, object> i_eventPayload);

        /// <summary>
        /// Lists keep registration order. Removing listeners never deletes a type's key, so an
        /// emptied type stays with a zero-length list.
        /// </summary>
        static readonly Dictionary<string, List<EventLisenerData>> eventBinderMap = new Dictionary<string, List<EventLisenerData>>();

        /// <summary>
        /// Adds the listener given i_dispatchCallbackAction to the I_eventType map. Dispatch event will be called by system once
        /// i_eventType is triggered.
        /// </summary>
        /// <param name="i_eventType">I event type.</param>
        /// <param name="i_dispatchCallbackAction">I dispatch callback action.</param>
        /// <returns>Returns the listener reference. Use this reference if you want to remove listener</returns>
        public static string AddEventListener(string i_eventType, EventDispatchAction i_dispatchCallbackAction, bool i_dispatchOnce = false){
            // Stays null, and nothing is registered, when the event type is empty or the callback
            // is null.
            string ref_listener = null;

            if (!string.IsNullOrEmpty(i_eventType) &&
                i_dispatchCallbackAction != null)
            {
                if (!eventBinderMap.ContainsKey(i_eventType))
                {
                    ref_listener = Guid.NewGuid().ToString();
                    eventBinderMap[i_eventType] = new List<EventLisenerData>{new EventLisenerData(i_eventType, i_dispatchCallbackAction, ref_listener, i_dispatchOnce)};
                }
                else {
                    ref_listener = Guid.NewGuid().ToString();
                    eventBinderMap[i_eventType].Add(new EventLisenerData(i_eventType, i_dispatchCallbackAction, ref_listener, i_dispatchOnce));
                }
            }

            return ref_listener;
        }

        public static void RemoveEventListener(string i_eventType, string i_listenerRef)
        {
            if (!string.IsNullOrEmpty(i_eventType) &&
                !string.IsNullOrEmpty(i_listenerRef) &&
                eventBinderMap.ContainsKey(i_eventType))
            {
                lock (eventBinderMap)
                {
                    // Each reference is a distinct GUID, so at most one entry can match.
                    int indexToRemove = -1;
                    for (int i = 0; i < eventBinderMap[i_eventType].Count; i++)
                    {
                        if (eventBinderMap[i_eventType][i].ListenerRef == i_listenerRef)
                        {
                            indexToRemove = i;
                            break;
                        }
                    }

                    if (indexToRemove >= 0)
                    {
                        eventBinderMap[i_eventType].RemoveAt(indexToRemove);
                    }
                }
            }
        }

        public static void RemoveEventListener(string i_eventType, EventDispatchAction i_dispatchCallbackAction)
        {
            if (!string.IsNullOrEmpty(i_eventType) && i_dispatchCallbackAction != null && eventBinderMap.ContainsKey(i_eventType))
            {
                lock (eventBinderMap)
                {
                    // Only the first matching entry is removed, so a callback registered twice
                    // needs two removals.
                    int indexToRemove = -1;
                    for (int i = 0; i < eventBinderMap[i_eventType].Count; i++)
                    {
                        // Delegate equality compares target and method, so passing the same method
                        // group on the same object again matches the registered entry.
                        if (eventBinderMap[i_eventType][i].DispatchCallback.Equals(i_dispatchCallbackAction))
                        {
                            indexToRemove = i;
                            break;
                        }
                    }

                    if (indexToRemove >= 0)
                    {
                        eventBinderMap[i_eventType].RemoveAt(indexToRemove);
                    }
                }
            }
        }

        /// <summary>
        /// Dispatchs event for specific eventType.
        /// </summary>
        /// <param name="i_eventType">I event type.</param>
        /// <param name="i_eventPayload">I event payload.</param>
        public static void DispatchEvent(string i_eventType, Dictionary<string,object> i_eventPayload = null)
        {
            if (!string.IsNullOrEmpty(i_eventType) && eventBinderMap.ContainsKey(i_eventType) && eventBinderMap[i_eventType] != null){
                // Iterating backwards lets entries be removed mid-loop: if a once-only listener at
                // index 2 of three is removed, indices 1 and 0 still point at unvisited entries.
                // Listeners added by a callback are appended past the current index and are not
                // called in this pass.
                for (int i = eventBinderMap[i_eventType].Count - 1; i >= 0; --i){
                    EventLisenerData obj = eventBinderMap[i_eventType][i];
                    if (obj != null && obj.DispatchCallback != null)
                    {
                        obj.DispatchCallback(obj.EventType, i_eventPayload);
                        if (obj.DispatchOnce)
                        {
                            // Removal goes by the GUID reference, so another entry with the same
                            // callback is not affected.
                            RemoveEventListener(obj.EventType, obj.ListenerRef);
                        }
                    }

                }
            }
        }

        public static int  EventListenerCountByType(string i_eventType)
        {
            int ret = 0;
            // Unknown or empty types report 0.
            if (!string.IsNullOrEmpty(i_eventType) && eventBinderMap.ContainsKey(i_eventType) && eventBinderMap[i_eventType] != null)
            {
                ret = eventBinderMap[i_eventType].Count;
            }
            return ret;
        }
}
    /// <summary>
    /// Immutable record of one registration: the private setters are only assigned in the public
    /// constructor.
    /// </summary>
    internal class EventLisenerData {

        EventLisenerData() { }

        public EventLisenerData(string i_eventType, EventDispatcher.EventDispatchAction i_dispatchCallback, string i_listenerRef, bool i_dispatchOnce = false)
        {
            this.EventType = i_eventType;
            this.DispatchCallback = i_dispatchCallback;
            this.ListenerRef = i_listenerRef;
            this.DispatchOnce = i_dispatchOnce;
        }

        public string EventType { get; private set;}

        public EventDispatcher.EventDispatchAction DispatchCallback {get; private set;}

        public string ListenerRef { get; private set;}

        public bool DispatchOnce { get; private set; }
    }



}
