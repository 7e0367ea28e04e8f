using System;

namespace DRARITEC.Crafties.Animation
{
    /// <summary>
    /// A visual effect that plays once and calls onFinished when it ends.
    /// </summary>
    public interface IEffect
    {
        void Play(Action onFinished);
    }
}
