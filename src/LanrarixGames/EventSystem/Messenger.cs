/*
 * Keeps a static map from event name to one multicast delegate that holds every listener of that
 * name. AddListener combines a handler into the entry. RemoveListener takes it out and deletes the
 * entry once none is left. Broadcast casts the entry to the callback type with the same argument
 * count and calls it. A broadcast whose type arguments differ from the listeners' therefore throws
 * an InvalidCastException, and a name with no entry does nothing.
 */
using System;
using System.Collections.Generic;

namespace LanrarixGames.EventSystem
{
    public delegate void Callback();
    public delegate void Callback<T>(T arg1);
    public delegate void Callback<T, U>(T arg1, U arg2);

    // Named events; listeners of one event share one signature and run in the order added.
    public static class Messenger
    {
        /// <summary>
        /// Static, so listeners stay registered across scene loads until they are removed or
        /// Cleanup clears everything.
        /// </summary>
        private static readonly Dictionary<string, Delegate> _events = new Dictionary<string, Delegate>();

        public static bool HasEvent(string eventType) => _events.ContainsKey(eventType);

        public static void Cleanup() => _events.Clear();

        public static void AddListener(string eventType, Callback handler) => Add(eventType, handler);
        public static void AddListener<T>(string eventType, Callback<T> handler) => Add(eventType, handler);
        public static void AddListener<T, U>(string eventType, Callback<T, U> handler) => Add(eventType, handler);

        public static void RemoveListener(string eventType, Callback handler) => Remove(eventType, handler);
        public static void RemoveListener<T>(string eventType, Callback<T> handler) => Remove(eventType, handler);
        public static void RemoveListener<T, U>(string eventType, Callback<T, U> handler) => Remove(eventType, handler);

        public static void Broadcast(string eventType)
        {
            // The multicast call catches nothing, so a listener that throws stops the listeners
            // after it.
            if (_events.TryGetValue(eventType, out var d))
                ((Callback)d)();
        }

        public static void Broadcast<T>(string eventType, T arg1)
        {
            if (_events.TryGetValue(eventType, out var d))
                ((Callback<T>)d)(arg1);
        }

        public static void Broadcast<T, U>(string eventType, T arg1, U arg2)
        {
            if (_events.TryGetValue(eventType, out var d))
                ((Callback<T, U>)d)(arg1, arg2);
        }

        // Throws when the signature differs from the event's other listeners.
        private static void Add(string eventType, Delegate handler)
        {
            // For a new name d stays null, and Delegate.Combine(null, handler) yields the handler
            // itself. Adding the same handler twice makes it run twice per broadcast.
            _events.TryGetValue(eventType, out var d);
            _events[eventType] = Delegate.Combine(d, handler);
        }

        // The event goes with its last listener, so HasEvent turns false.
        private static void Remove(string eventType, Delegate handler)
        {
            if (!_events.TryGetValue(eventType, out var d))
                return;
            // Delegate.Remove takes out only the last occurrence of the handler, so a handler
            // added twice needs two removals. A handler that was never added leaves d unchanged.
            d = Delegate.Remove(d, handler);
            if (d == null)
                _events.Remove(eventType);
            else
                _events[eventType] = d;
        }
    }
}
