/*
 * Holds a paint roller's coloured state: a state container whose "WithColor" state marks the
 * roller as coloured, and a colour container with the actual colour.
 */
using DRARITEC.Crafties.Manipulation.StatesContainers;
using UnityEngine;

namespace DRARITEC.Crafties.Manipulation.Controllers
{
    using DRARITEC.Crafties.Manipulation.Controllers.PaintedObjects;

    internal class RollerController : InteractiveObjectController
    {
        [SerializeField] private StatesContainer _stateContainer;
        [SerializeField] private ColorContainer _colorContainer;

        /// <summary>
        /// Read from the state, which clearing changes from outside this class and a restore sets
        /// without StateChanged.
        /// </summary>
        public bool isColored
        {
            get { return _stateContainer.CurrentState == "WithColor"; }
        }

        public Color Color
        {
            get { return _colorContainer.Color; }
            set { _colorContainer.Color = value; }
        }

        /// <summary>
        /// Enters "WithColor" only when not already in it, so the state change is not repeated,
        /// then applies the colour in either case.
        /// </summary>
        public void ChangeColor(Color color)
        {
            if (_stateContainer.CurrentState != "WithColor")
            {
                _stateContainer.ChangeState("WithColor", true);
            }

            _colorContainer.ApplyColor(color);
        }


    }
}
