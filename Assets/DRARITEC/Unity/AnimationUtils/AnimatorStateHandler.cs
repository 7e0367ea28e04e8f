/*
 * Drives AnimatorState objects from a live Animator once per call to Update. For each layer it
 * reads the current state and, during a transition, the next one, and compares them with the
 * states seen on the previous call. It then runs leave handlers for states that dropped out, enter
 * handlers for new ones, and per-tick updates for all present. Handlers are registered by full
 * state path and stored in a dictionary keyed by its hash, while tagged handlers match by tag
 * hash. Optional speed curves drive Animator.speed from the active state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Animator = UnityEngine.Animator;
using DRARITEC.Generic;
using DRARITEC.Generic.Monads;

namespace DRARITEC.Unity.AnimationUtils {
    public class AnimatorStateHandler {
        private readonly Dictionary<int, AnimatorState> _states = new Dictionary<int, AnimatorState>();
        private readonly Animator _animator;
        private readonly Dictionary<string, bool> _flags = new Dictionary<string, bool>();
        /// <summary>
        /// True whenever a curve list was passed, even an empty one; a state without a curve then
        /// sets Animator.speed to 0.
        /// </summary>
        private readonly bool _updateSpeedFromCurves;

        private readonly List<TaggedHandler> _taggedEnterHandlers = new List<TaggedHandler>();
        private readonly List<TaggedHandler> _taggedLeaveHandlers = new List<TaggedHandler>();

        /// <summary>
        /// Each curve's AnimationName is hashed as a full path such as Base Layer.Run;
        /// Dictionary.Add throws on a repeated name.
        /// </summary>
        public AnimatorStateHandler(Animator animator, List<SpeedCurveParameters> curves = null) {
            _animator = animator;
            
            if (curves != null) {
                curves.ForEach(c =>
                {
                    _states.Add(Animator.StringToHash(c.AnimationName), new AnimatorState(c.AnimationName, c.Curve));
                });

                _updateSpeedFromCurves = true;
            }
        }

        /// <summary>
        /// Raised at most once per layer per Update, when at least one state on that layer entered
        /// during that call.
        /// </summary>
        public event Action<Animator, int> OnTransitionBegin;

        public Animator Animator {
            get { return _animator; }
        }

        /// <summary>
        /// The getter reads only the local cache, so it returns false for a flag never set through
        /// this indexer even if the Animator parameter is true.
        /// </summary>
        public bool this[string flagName] {
            set {
                _flags[flagName] = value;
                _animator.SetBool(flagName, value);
            }
            get {
                bool result;
                return _flags.TryGetValue(flagName, out result) && result;
            }
        }


        public void AddTaggedEnterHandler(string tag, Action handler) {                                             
            _taggedEnterHandlers.Add(new TaggedHandler(tag, handler));
        }

        public void AddTaggedLeaveHandler(string tag, Action handler) {
            _taggedLeaveHandlers.Add(new TaggedHandler(tag, handler));
        }

        public void AddHandlerEveryTick(string fullPath, Action handler) {                             
            int fullPathHash = Animator.StringToHash(fullPath);

            // Handlers may be registered before the state has ever played; the state is created
            // here with no curve and filled in when the Animator reports it.
            if (!_states.ContainsKey(fullPathHash))
                _states.Add(fullPathHash, new AnimatorState(fullPath, null));

            _states[fullPathHash].AddHandlerEveryTick(handler);
        }

        public void AddEnterHandler(string fullPath, Action handler) {                        
            int fullPathHash = Animator.StringToHash(fullPath);

            if (!_states.ContainsKey(fullPathHash))
                _states.Add(fullPathHash, new AnimatorState(fullPath, null));

            _states[fullPathHash].AddEnterHandler(handler);
        }

        public void AddLeaveHandler(string fullPath, Action handler) {
            int fullPathHash = Animator.StringToHash(fullPath);

            if (!_states.ContainsKey(fullPathHash))
                _states.Add(fullPathHash, new AnimatorState(fullPath, null));

            _states[fullPathHash].AddLeaveHandler(handler);
        }

        public void AddHandler(string fullPath, Action handler, float normalizedTime) {
            int fullPathHash = Animator.StringToHash(fullPath);

            if (!_states.ContainsKey(fullPathHash))
                _states.Add(fullPathHash, new AnimatorState(fullPath, null));

            _states[fullPathHash].AddHandler(normalizedTime, handler);;
        }

        public bool HasHandler(string fullPath, Action handler) {
            int fullPathHash = Animator.StringToHash(fullPath);

            AnimatorState state;
            if (!_states.TryGetValue(fullPathHash, out state))
                return false;

            return state.HasHandler(handler);
        }

        public void RemoveHandler(string fullPath, Action handler) {
            int fullPathHash = Animator.StringToHash(fullPath);

            // Unlike HasHandler, the removals throw KeyNotFoundException when the path was never
            // registered.
            _states[fullPathHash].RemoveHandler(handler);
        }

        public void RemoveEnterHandler(string fullPath, Action handler) {
            int fullPathHash = Animator.StringToHash(fullPath);

            _states[fullPathHash].RemoveEnterHandler(handler);
        }

        public void RemoveLeaveHandler(string fullPath, Action handler) {
            int fullPathHash = Animator.StringToHash(fullPath);

            _states[fullPathHash].RemoveLeaveHandler(handler);
        }


        /// <summary>
        /// Holds, per layer index, the states present on the previous Update. It is empty on the
        /// first call, so every state found then counts as entered.
        /// </summary>
        private Dictionary<int, List<AnimatorState>> _lastStates = new Dictionary<int, List<AnimatorState>>();

        public void Update() {
            for (int i = 0; i < _animator.layerCount; i++) {
                AnimatorState currentState = GetCurrentAnimatorState(i);
                AnimatorState nextState = GetNextAnimatorState(i);
                // Equality by full path hash lets the Contains checks below match states across
                // frames.
                var currentStates = new List<AnimatorState>(2) {currentState};

                // During a transition the next state's curve sets the speed.
                if (nextState != null) {
                    currentStates.Add(nextState);
                    UpdateSpeed(nextState);
                } else {
                    UpdateSpeed(currentState);
                }

                if (!_lastStates.ContainsKey(i))
                    _lastStates[i] = new List<AnimatorState>(0);

                // Leave handlers run before enter handlers, and tagged handlers run before the
                // state's own.
                foreach (var animatorState in _lastStates[i]) {
                    if (currentStates.Contains(animatorState))
                        continue;

                    // Matches on the tag hash stored when the state was last seen, since a state
                    // that has gone is no longer refreshed.
                    MaybeIEnumerable.ForEach(_taggedLeaveHandlers
                        .Where(h => h.TagHash == animatorState.TagHash),h => h.Handler.Invoke());
                    
                    animatorState.Leave();
                }

                bool fireTransitionBegin = false;
                foreach (var animatorState in currentStates) {
                    if (_lastStates[i].Contains(animatorState))
                        continue;

                    _taggedEnterHandlers
                        .Where(h => h.TagHash == animatorState.TagHash)
                        .ForEach(h => h.Handler.Invoke());
                    
                    animatorState.Enter();
                    fireTransitionBegin = true;
                }

                if (fireTransitionBegin && OnTransitionBegin != null) {
                    OnTransitionBegin(_animator, i);
                }

                // Runs after the enter handlers, so a newly entered state fires its timed handlers
                // in the same call.
                foreach (var animatorState in currentStates) {
                    animatorState.Update();
                }

                // Stored as the baseline for the next call.
                _lastStates[i] = currentStates;
            }
        }
        

        /// <summary>
        /// An unregistered current state is added with path [UNKNOWN], so _states gains an entry
        /// for every distinct state played.
        /// </summary>
        private AnimatorState GetCurrentAnimatorState(int layer) {
            AnimatorStateInfo stateInfo = _animator.GetCurrentAnimatorStateInfo(layer);

            AnimatorState result;
            if (_states.TryGetValue(stateInfo.fullPathHash, out result)) {
                // Refreshes info and tag hash so Update, Speed and the tagged handlers see this
                // frame's values.
                result.AnimatorStateInfo = stateInfo;
                result.TagHash = stateInfo.tagHash;
                return result;
            }

            var state = new AnimatorState(stateInfo);
            _states.Add(stateInfo.fullPathHash, state);
            return state;
        }

        private AnimatorState GetNextAnimatorState(int layer) {
            if (!_animator.IsInTransition(layer))
                return null;

            AnimatorStateInfo stateInfo = _animator.GetNextAnimatorStateInfo(layer);

            AnimatorState state;
            if (_states.TryGetValue(stateInfo.fullPathHash, out state)) {
                state.AnimatorStateInfo = stateInfo;
                state.TagHash = stateInfo.tagHash;
                return state;
            }

            // A next state that was never registered is ignored during the transition and only
            // picked up once it becomes current.
            return null;
        }

        private void UpdateSpeed(AnimatorState state) {
            if (_updateSpeedFromCurves)
                _animator.speed = state.Speed;
        }

        private float GetDecimalFraction (float floatValue) {
            if (floatValue > 1.0f)
                return floatValue - (int) floatValue; 
             return floatValue;
        }

        
        
        /// <summary>
        /// The tag is hashed once so it can be compared with AnimatorStateInfo.tagHash.
        /// </summary>
        private class TaggedHandler {
            public TaggedHandler(string tag, Action handler) {
                Handler = handler;
                TagHash = Animator.StringToHash(tag);
            }

            public int TagHash { get; private set; }
            public Action Handler { get; private set; }
        }
}
}
