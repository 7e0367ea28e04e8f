using System;
using DRARITEC.Crafties.Animation;
using DRARITEC.Crafties.Manipulation;
using DRARITEC.Crafties.Manipulation.Drop;

namespace Assets.Scripts.Manipulation.Drop
{
    /// <summary>
    /// A slot of the toy train that rides the spline with its engine or wagon.
    /// TrainSlotREjectCallback reports the held object leaving; FakeReject does not.
    /// </summary>
    public class TrainSlotDropDetector : SlotDropDetector
    {
        public event Action TrainSlotREjectCallback;

        public SplineWalker SplineWalker
        {
            get { return GetComponentInParent<SplineWalker>(); }
        }

        public override void Reject()
        {
            base.Reject();
            if (TrainSlotREjectCallback != null)
            {
                TrainSlotREjectCallback();
            }
        }

        /// <summary>
        /// The held object's animation, or null.
        /// </summary>
        public SingleActionAnimationController GetSlotObjectAnimationController()
        {
            return AttachedMovableObject == null ? null : AttachedMovableObject.GetComponent<SingleActionAnimationController>();
        }

        public AlignHelper GetAlignController()
        {
            return GetComponentInParent<AlignHelper>();
        }
    }
}
