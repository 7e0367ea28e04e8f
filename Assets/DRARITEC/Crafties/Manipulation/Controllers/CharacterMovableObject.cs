namespace DRARITEC.Crafties.Manipulation.Controllers
{
    /// <summary>
    /// A movable character; its hint bubbles point at HintTarget when it has one.
    /// </summary>
    public class CharacterMovableObject : MovableObject
    {
        public HintTarget HintTarget
        {
            get { return GetComponentInChildren<HintTarget>(); }
        }
    }
}
