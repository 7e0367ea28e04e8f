namespace DRARITEC.Crafties.Manipulation.Interfaces
{
    /// <summary>
    /// Something a character can eat.
    /// </summary>
    public interface IEatable
    {
        void OnEat();
    }
}
