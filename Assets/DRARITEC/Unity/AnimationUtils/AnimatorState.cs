/*
 * Tracks one Animator state and fires handlers as its normalized time advances.
 * AnimatorStateHandler sets AnimatorStateInfo each frame and then calls Enter, Update and Leave.
 * Update fires timed handlers whose time lies between the previous and current normalized time,
 * splitting the span when a looping state wraps past 1. States compare equal by full path hash
 * alone, which lets the handler find them in lists and dictionaries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Animator = UnityEngine.Animator;

namespace DRARITEC.Unity.AnimationUtils {
    public class AnimatorState {
        private readonly List<Entry> _entries = new List<Entry>();
        private readonly List<Action> _enterHandlers = new List<Action>();
        private readonly List<Action> _leaveHandlers = new List<Action>();

        /// <summary>
        /// Built for a registered path; TagHash stays -1 until the handler copies the tag hash from
        /// live state info.
        /// </summary>
        public AnimatorState(string fullPath, AnimationCurve curve) {
            FullPath = fullPath;
            SpeedCurve = curve;
            FullPathHash = Animator.StringToHash(fullPath);
            TagHash = -1;
        }

        /// <summary>
        /// Built for a state seen at runtime that was never registered, so only its hashes are
        /// known and it has no speed curve.
        /// </summary>
        public AnimatorState(AnimatorStateInfo stateInfo) {
            FullPath = "[UNKNOWN]";
            SpeedCurve = null;
            TagHash = stateInfo.tagHash;
            FullPathHash = stateInfo.fullPathHash;
        }

        public string FullPath { get; private set; }
        public int FullPathHash { get; private set; }
        public int TagHash { get; set; }
        public float LastUpdateTime { get; private set; }
        public AnimatorStateInfo AnimatorStateInfo { get; set; }
        public AnimationCurve SpeedCurve { get; private set; }

        /// <summary>
        /// Gives the curve value at the current normalized time, or 0 when there is no curve; the
        /// handler writes it to Animator.speed when curves are enabled.
        /// </summary>
        public float Speed {
            get {
                return SpeedCurve != null ? SpeedCurve.Evaluate(AnimatorStateInfo.normalizedTime) : 0.0f;
            }
        }

        /// <summary>
        /// Every-tick handlers share the entry list with timed ones and are marked by a time of -1,
        /// so HasHandler and RemoveHandler cover both kinds.
        /// </summary>
        public void AddHandlerEveryTick(Action handler) {
            _entries.Add(new Entry(handler));
        }

        public void AddEnterHandler(Action handler) {
            _enterHandlers.Add(handler);
        }

        public void AddLeaveHandler(Action handler) {
            _leaveHandlers.Add(handler);
        }

        public void AddHandler(float time, Action handler) {
            _entries.Add(new Entry(handler, time));
        }

        public bool HasHandler(Action handler) {
            return _entries.Exists(e => e.Handler == handler);
        }

        public void RemoveHandler(Action handler) {
            _entries.RemoveAll(e => e.Handler == handler);
        }

        public void RemoveEnterHandler(Action handler) {
            _enterHandlers.RemoveAll(h => h == handler);
        }

        public void RemoveLeaveHandler(Action handler) {
            _leaveHandlers.RemoveAll(h => h == handler);
        }

        public void Enter() {
            foreach (Action handler in _enterHandlers)
                handler();
        }

        /// <summary>
        /// LastUpdateTime is the start of the span and the live normalized time is its end, so a
        /// timed handler fires once each time the state passes its time.
        /// </summary>
        public void Update() {
            if (AnimatorStateInfo.loop)
                FireStateEvents(LastUpdateTime, AnimatorStateInfo.normalizedTime);
            else
                FireStateEventsNoLoop(LastUpdateTime, AnimatorStateInfo.normalizedTime);

            LastUpdateTime = AnimatorStateInfo.normalizedTime;
        }

        public void Leave() {
            foreach (Action handler in _leaveHandlers)
                handler();
            // Reset so the next entry starts its span at 0 instead of where the state was left.
            LastUpdateTime = 0.0f;
        }


        private class Entry {
            public Entry(Action handler) {
                NormalizedTime = -1.0f;
                Handler = handler;
            }

            public Entry(Action handler, float time) {
                NormalizedTime = time;
                Handler = handler;
            }

            public Action Handler { get; private set; }
            public float NormalizedTime { get; private set; }
        }

        /// <summary>
        /// Normalizes a looped span. For start 0.8 and end 1.2 it fires [0.8, 1) and then [0, 0.2).
        /// For start 2.7 and end 3.1 it first shifts both down by 2, to 0.7 and 1.1, then recurses.
        /// On a wrapping tick FireStateEventsNoLoop runs twice, so every-tick handlers run twice in
        /// that tick.
        /// </summary>
        private void FireStateEvents(float startTime, float endTime) {
            // A bad span is only logged; firing still goes ahead.
            if (startTime > endTime || startTime < 0.0f || endTime < 0.0f)
                Debug.LogError("State: " + FullPath + ", fullPathHash: " + FullPathHash + ". Start time: " + startTime + ", end time: " + endTime);

            if (endTime <= 1.0f) 
                FireStateEventsNoLoop(startTime, endTime);
            else if (startTime <= 1.0f) {
                FireStateEventsNoLoop(startTime, 1.0f);
                FireStateEventsNoLoop(0.0f, endTime - (int) endTime);
            } else {
                endTime -= (int) startTime;
                startTime -= (int) startTime;
                FireStateEvents(startTime, endTime);
            }
        }

        /// <summary>
        /// The span is half-open: a handler at 0.5 does not fire for [0.4, 0.5) but does for [0.5,
        /// 0.6), so it fires once even when ticks land exactly on 0.5.
        /// </summary>
        private void FireStateEventsNoLoop(float startTime, float endTime) {
            // The count is read once, so handlers added while firing are not reached until the
            // next tick.
            for (int i = 0, c = _entries.Count; i < c; i++) {
                Entry entry = _entries[i];

                if (entry.NormalizedTime < 0.0f)
                    entry.Handler();

                else if (startTime <= entry.NormalizedTime && entry.NormalizedTime < endTime) {
                    entry.Handler();
                }
            }
        }


        /// <summary>
        /// Equality uses only FullPathHash, matching GetHashCode, so a state built from state info
        /// equals the registered one for the same path.
        /// </summary>
        protected bool Equals(AnimatorState other) {
            return FullPathHash == other.FullPathHash;
        }

        public override bool Equals(object obj) {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((AnimatorState)obj);
        }

        public override int GetHashCode() {
            return FullPathHash;
        }

        /// <summary>
        /// object.Equals handles null on either side before calling the override, so comparing with
        /// null never calls Equals on a null reference.
        /// </summary>
        public static bool operator ==(AnimatorState left, AnimatorState right) {
            return Equals(left, right);
        }

        public static bool operator !=(AnimatorState left, AnimatorState right) {
            return !Equals(left, right);
        }
    }
}
