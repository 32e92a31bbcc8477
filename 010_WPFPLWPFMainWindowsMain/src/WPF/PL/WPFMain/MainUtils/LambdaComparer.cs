using System;
using System.Collections.Generic;

namespace WPF.PL.WPFMain.MainUtils
{
    /// <summary>
    /// An equality comparer made from a lambda, e.g. for Distinct on one property. Without a hash
    /// function every item hashes alike, so the lambda alone decides equality.
    /// </summary>
    public class LambdaComparer<T> : IEqualityComparer<T>
    {
        private readonly Func<T, T, bool> mEquals;
        private readonly Func<T, int> mHash;

        public LambdaComparer(Func<T, T, bool> equals)
            : this(equals, o => 0)
        {
        }

        public LambdaComparer(Func<T, T, bool> equals, Func<T, int> hash)
        {
            if (equals == null)
            {
                throw new ArgumentNullException("equals");
            }
            mEquals = equals;
            mHash = hash ?? (o => 0);
        }

        public bool Equals(T x, T y)
        {
            return mEquals(x, y);
        }

        public int GetHashCode(T obj)
        {
            return mHash(obj);
        }
    }
}
