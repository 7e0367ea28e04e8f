// Stand-in for NodeCanvas's FSMOwner: no graph runs; it records the events sent and keeps the state name the host sets.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NodeCanvas.StateMachines
{
    public class FSMOwner : MonoBehaviour
    {
        /// <summary>Host side: every event sent to this FSM, in order, with its value (null for none).</summary>
        public List<(string Name, object Value)> SentEvents { get; } = new List<(string, object)>();

        /// <summary>Host side: raised for each SendEvent with the owner, the event name and its value.</summary>
        public event Action<FSMOwner, string, object> EventSent;

        /// <summary>The current state's name; the host sets it, as the graph would on a transition.</summary>
        public string currentStateName { get; set; }

        public string GetFullStatePath() => currentStateName;

        public void SendEvent(string eventName) => SendEvent<object>(eventName, null);

        public void SendEvent<T>(string eventName, T eventValue)
        {
            SentEvents.Add((eventName, eventValue));
            EventSent?.Invoke(this, eventName, eventValue);
        }
    }
}
