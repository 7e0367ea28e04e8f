using System;
using System.Collections.Generic;

namespace DRARITEC.Generic.Monads
{
    public static class MaybeIEnumerable
    {
        /// <summary>
        /// Runs the action on each element; a null sequence does nothing.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            if (source == null)
            {
                return;
            }

            foreach (var item in source)
            {
                action(item);
            }
        }
    }
}
