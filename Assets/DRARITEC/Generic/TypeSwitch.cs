/*
 * Dispatches on an object's runtime type. Case and Default build CaseInfo entries, and Do walks
 * them in order, running the first entry whose Target type the object is assignable to, or the
 * first Default entry it reaches, and then stops.
 */
using System;
using UnityEngine;

namespace DRARITEC.Generic
{
    internal static class TypeSwitch
    {
        public class CaseInfo
        {
            public bool IsDefault { get; set; }
            public Type Target { get; set; }
            public Action<object> Action { get; set; }
        }

        public static void Do(object source, params CaseInfo[] cases)
        {
            foreach (CaseInfo entry in cases)
            {
                // IsDefault is tested first, so a Default entry's null Target is never read; a
                // Default placed before other cases hides them.
                if (entry.IsDefault || entry.Target.IsAssignableFrom(source.GetType()))
                {
                    entry.Action(source);

                    break;
                }
            }
        }

        public static CaseInfo Case<T>(Action action) {
          return new CaseInfo()
          {
              Action = x => action(),
              Target = typeof(T)
          };
        }

        public static CaseInfo Case<T>(Action<T> action)
        {
            return new CaseInfo()
            {
                Action = x => action((T)x),
                Target = typeof(T)
            };
        }

        public static CaseInfo Default(Action action)
        {
            return new CaseInfo()
            {
                Action = x => action(),
                IsDefault = true
            };
        }
    }
}
