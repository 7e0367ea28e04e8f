/*
 * Immutable pairs and triples: the constructors set First, Second and Third once, and the private
 * setters keep them from changing afterwards. The parameterless constructors leave every slot at
 * its type's default, which is null for references and zero for numbers. The static DraritecTuple
 * class only wraps the constructors so that type arguments can be inferred.
 */
namespace DRARITEC.Generic
{
    public class DraritecTuple<T1, T2>
    {
        /// <summary>
        /// Gives a tuple whose items all stay default, since nothing outside the class can set them
        /// later.
        /// </summary>
        public DraritecTuple()
        {
            First = default(T1);
            Second = default(T2);
        }

        public DraritecTuple(T1 item1, T2 item2)
        {
            First = item1;
            Second = item2;
        }

        public T1 First { get; private set; }
        public T2 Second { get; private set; }
    }
    
    public class DraritecTuple<T1, T2, T3>
    {
        public DraritecTuple()
        {
            First = default(T1);
            Second = default(T2);
            Third = default(T3);
        }

        public DraritecTuple(T1 item1, T2 item2, T3 item3)
        {
            First = item1;
            Second = item2;
            Third = item3;
        }

        public T1 First { get; private set; }
        public T2 Second { get; private set; }
        public T3 Third { get; private set; }
    }

    /// <summary>
    /// These factories infer the type arguments, e.g. New(1, "a") gives DraritecTuple&lt;int,
    /// string&gt;.
    /// </summary>
    public static class DraritecTuple
    {
        public static DraritecTuple<T1, T2> New<T1, T2>(T1 item1, T2 item2)
        {
            return new DraritecTuple<T1, T2>(item1, item2);
        }
        public static DraritecTuple<T1, T2, T3> New<T1, T2, T3>(T1 item1, T2 item2, T3 item3)
        {
            return new DraritecTuple<T1, T2, T3>(item1, item2, item3);
        }
    }
}
