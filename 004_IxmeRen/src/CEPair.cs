using System.Collections.Generic;

namespace IxmeRen
{
    /// <summary>
    /// Two values held together. Pairs with equal values are equal, so a pair can be a dictionary
    /// key.
    /// </summary>
    public class CEPair<T1, T2>
    {
        public T1 First;
        public T2 Second;

        public CEPair()
        {
        }

        public CEPair(T1 first, T2 second)
        {
            First = first;
            Second = second;
        }

        public override bool Equals(object obj)
        {
            CEPair<T1, T2> other = obj as CEPair<T1, T2>;
            return other != null && EqualityComparer<T1>.Default.Equals(First, other.First)
                && EqualityComparer<T2>.Default.Equals(Second, other.Second);
        }

        public override int GetHashCode()
        {
            return EqualityComparer<T1>.Default.GetHashCode(First) * 31 + EqualityComparer<T2>.Default.GetHashCode(Second);
        }
    }

    /// <summary>
    /// Two values of one type with no order: (a, b) equals (b, a), as a material pair does.
    /// </summary>
    public class CEPair<T> : CEPair<T, T>
    {
        public CEPair(T first, T second)
            : base(first, second)
        {
        }

        public override bool Equals(object obj)
        {
            CEPair<T> other = obj as CEPair<T>;
            return other != null && (base.Equals(other) || base.Equals(new CEPair<T>(other.Second, other.First)));
        }

        public override int GetHashCode()
        {
            return EqualityComparer<T>.Default.GetHashCode(First) ^ EqualityComparer<T>.Default.GetHashCode(Second);
        }
    }
}
