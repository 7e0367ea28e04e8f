using System;
using System.Collections.Generic;
using DRARITEC.Crafties.Manipulation.Controllers;
using DRARITEC.Crafties.State;
using UnityDI.SceneObjectBinding;
using UnityEngine;

namespace DRARITEC.Crafties.Manipulation.StatesContainers
{
    /// <summary>
    /// One group of states of an object (e.g. "Roasted", "Color"): the current one of _states, or
    /// the default "" state. An object may carry several containers; the current state is what
    /// gets saved.
    /// </summary>
    public class StatesContainer : SceneObject, IStateSerializable
    {
        [SerializeField]
        private string _containerGroup;

        [SerializeField]
        private List<string> _states = new List<string>();

        [SerializeField]
        private string _currentState = string.Empty;

        [SerializeField]
        private UniqueId _uniqueId = new UniqueId();

        public event Action StateChanged;

        public string ContainerGroup
        {
            get { return _containerGroup; }
        }

        public string CurrentState
        {
            get { return _currentState; }
        }

        public string PreviousState { get; private set; }

        public bool IsEmptyOrDefault
        {
            get { return string.IsNullOrEmpty(_currentState); }
        }

        public UniqueId UniqueId
        {
            get { return _uniqueId; }
            set { _uniqueId = value; }
        }

        public string State
        {
            get { return _currentState; }
            set { _currentState = value ?? string.Empty; }
        }

        /// <summary>
        /// True when the current state is the condition; an empty condition means the default
        /// state.
        /// </summary>
        public bool CheckCondition(string condition)
        {
            return (condition ?? string.Empty) == _currentState;
        }

        public bool IsPossibleState(string state)
        {
            return _states.Contains(state);
        }

        /// <summary>
        /// With notify, StateChanged is raised.
        /// </summary>
        public void ChangeState(string state, bool notify)
        {
            PreviousState = _currentState;
            _currentState = state ?? string.Empty;
            if (notify && StateChanged != null)
            {
                StateChanged();
            }
        }

        public void ClearState()
        {
            ChangeState(string.Empty, true);
        }

        /// <summary>
        /// Gives the current state to the containers of the same group on the other object.
        /// </summary>
        public void CopyState(MovableObject movableObject)
        {
            foreach (var container in movableObject.GetComponentsInChildren<StatesContainer>())
            {
                if (container.ContainerGroup == ContainerGroup && (IsEmptyOrDefault || container.IsPossibleState(CurrentState)))
                {
                    container.ChangeState(CurrentState, true);
                }
            }
        }

        /// <summary>
        /// Copies the state to the other object and clears it here.
        /// </summary>
        public void MoveState(MovableObject movableObject, bool notify)
        {
            CopyState(movableObject);
            ChangeState(string.Empty, notify);
        }
    }
}
