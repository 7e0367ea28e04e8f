// Stand-in for NodeCanvas's Graph: global events are recorded and raised for the host, no graph receives them.
using System;
using System.Collections.Generic;

namespace NodeCanvas.Framework
{
    public abstract class Graph
    {
        /// <summary>Host side: every global event sent, in order, with its value.</summary>
        public static List<(string Name, object Value)> SentGlobalEvents { get; } = new List<(string, object)>();

        /// <summary>Host side: raised for each SendGlobalEvent with the event name and its value.</summary>
        public static event Action<string, object> GlobalEventSent;

        public static void SendGlobalEvent(string eventName, object value)
        {
            SentGlobalEvents.Add((eventName, value));
            GlobalEventSent?.Invoke(eventName, value);
        }
    }
}
