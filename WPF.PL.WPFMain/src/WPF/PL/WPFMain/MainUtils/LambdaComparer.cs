using System;
using System.Collections.Generic;

namespace WPF.PL.WPFMain.MainUtils
{
    /// <summary>
    /// An equality comparer made from a lambda, e.g. for Distinct on one property. Every item
    /// hashes alike, so the lambda alone decides equality.
    /// </summary>
    public class LambdaComparer<T> : IEqualityComparer<T>
    {
        private readonly Func<T, T, bool> mEquals;

        public LambdaComparer(Func<T, T, bool> equals)
        {
            mEquals = equals;
        }

        public bool Equals(T x, T y)
        {
            return mEquals(x, y);
        }

        public int GetHashCode(T obj)
        {
            return 0;
        }
    }
}
