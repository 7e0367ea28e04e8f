namespace FenleNix.fastJSON
{
    /// <summary>
    /// Holds the delegate type that <see cref="Getters"/> uses to read a member of an object.
    /// </summary>
    internal sealed class Reflection
    {
        public delegate object GenericGetter(object obj);
    }
}
