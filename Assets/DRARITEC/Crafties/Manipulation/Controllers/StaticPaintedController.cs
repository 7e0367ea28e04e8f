/*
 * Paints a fixed object when tools are dropped on it, and always answers FakeAccept. Depending on
 * what the dropped object carries, a solvent can clear the paint, any IColor source colours the
 * object, and a roller either takes paint from this object or gives it its own. The coloured flag
 * mirrors the "WithColor" state from Start onward and is updated here with each change.
 */
using Assets.Scripts.Manipulation.Controllers;
using DRARITEC.Crafties.Audio;
using DRARITEC.Crafties.Manipulation.Controllers.PaintedObjects;
using DRARITEC.Crafties.Manipulation.Drop;
using DRARITEC.Crafties.Manipulation.StatesContainers;
using UnityEngine;

namespace DRARITEC.Crafties.Manipulation.Controllers
{
    public class StaticPaintedController : InteractiveObjectController, ISlotAcceptor
    {
        [SerializeField]
        private bool _isMixer;

        [SerializeField]
        private ColorContainer _colorContainer;

        private InteractiveObjectController _staticObject;
        private StatesContainer _stateContainer;
        /// <summary>
        /// Mirrors "WithColor": set in Start and in changeColor, and cleared by solvent.
        /// </summary>
        private bool _isColored;

        [SerializeField]
        private PaintedObjectEnum _paintedObject;
        [SerializeField]
        private string[] _cantPaintBy;

        [SerializeField] private WallpaperWallController _wall;


        [SerializeField]
        private bool _clearBySolvent;

        public override void Awake()
        {
            base.Awake();

            _stateContainer = GetComponent<StatesContainer>();
        }

        public override void Start()
        {
            base.Start();

            if (_stateContainer.CurrentState == "WithColor")
            {
                _isColored = true;
            }
        }

        void PlayColorSound()
        {
            Sound.PaintMix3D.Play(gameObject.transform);
        }

        /// <summary>
        /// Enters "WithColor" only when not already in it.
        /// </summary>
        void changeColor()
        {
            if (_stateContainer.CurrentState != "WithColor")
            {
                _stateContainer.ChangeState("WithColor", true);
                _isColored = true;
            }
        }

        public SlotAcceptResult OnSlotAccept(MovableObject otherObject, SlotDropDetector slot)
        {
            // The wall is told about every dropped object, whatever it carries.
            if (_wall != null)
            {
                _wall.WallPaperAccept(otherObject);
            }
            RollerController roller = otherObject.GetComponentInChildren<RollerController>();
            SolventController solvent = otherObject.GetComponentInChildren<SolventController>();


            // Solvent is handled before colour, so an object carrying both is cleared and then
            // recoloured in the same drop.
            if (solvent != null && _clearBySolvent)
            {
                _stateContainer.ClearState();
                _isColored = false;
                PlayColorSound();
            }

            IColor color = otherObject.GetComponentInChildren<IColor>();
            if (color != null)
            {
                PlayColorSound();
                // Non-mixers always replace the colour. A mixer that already has colour uses
                // ChangeColor instead; for example, an uncoloured mixer gets ApplyColor for its
                // first colour and ChangeColor from the second on.
                if (!_isMixer)
                {
                    _colorContainer.ApplyColor(color.Color);
                }
                else if (_isColored)
                {
                    _colorContainer.ChangeColor(color.Color);
                }
                else
                {
                    _colorContainer.ApplyColor(color.Color);
                }

                changeColor();
            }

            if (roller != null)
            {
                // A roller-type object that is coloured paints the roller; otherwise a coloured
                // roller passes its colour to this object. If neither is coloured, nothing
                // happens.
                if (_paintedObject == PaintedObjectEnum.Roller
                    && _isColored)
                {
                    roller.ChangeColor(_colorContainer.Color);
                    PlayColorSound();
                }
                else if (roller.isColored)
                {
                    PlayColorSound();
                    changeColor();
                    _colorContainer.ApplyColor(roller.Color);
                }

            }

            return SlotAcceptResult.FakeAccept;
        }

        public void OnSlotRejected(MovableObject otherObject, SlotDropDetector slot)
        {
        }

        public void OnForceAccept(MovableObject otherObject, SlotDropDetector slot)
        {
        }
    }
}
