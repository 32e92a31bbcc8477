// Stand-in for the control library's Range<T> (C1.WPF), which no file of the project holds.
using System;
using System.Collections.Generic;

namespace C1.WPF
{
    /// <summary>
    /// A closed interval [LowerBound, UpperBound] of values of T.
    /// </summary>
    internal class Range<T> : IComparable<Range<T>> where T : IComparable<T>
    {
        public Range(T lowerBound, T upperBound)
        {
            LowerBound = lowerBound;
            UpperBound = upperBound;
        }

        public T LowerBound { get; private set; }

        public T UpperBound { get; private set; }

        /// <summary>
        /// Number of whole values in the range (integral T).
        /// </summary>
        public int Length
        {
            get { return Convert.ToInt32(UpperBound) - Convert.ToInt32(LowerBound) + 1; }
        }

        /// <summary>
        /// True when the two ranges share at least one value.
        /// </summary>
        public bool IsContiguousWith(Range<T> other)
        {
            return LowerBound.CompareTo(other.UpperBound) <= 0 && other.LowerBound.CompareTo(UpperBound) <= 0;
        }

        /// <summary>
        /// The parts of this range that lie outside <paramref name="other"/>;
        /// <paramref name="next"/> and <paramref name="previous"/> step one value up and down.
        /// </summary>
        public IEnumerable<Range<T>> Substract(Range<T> other, Func<T, T> next, Func<T, T> previous)
        {
            if (!IsContiguousWith(other))
            {
                yield return this;
                yield break;
            }
            if (LowerBound.CompareTo(other.LowerBound) < 0)
                yield return new Range<T>(LowerBound, previous(other.LowerBound));
            if (other.UpperBound.CompareTo(UpperBound) < 0)
                yield return new Range<T>(next(other.UpperBound), UpperBound);
        }

        /// <summary>
        /// The smallest range holding both ranges.
        /// </summary>
        public static Range<T> operator |(Range<T> left, Range<T> right)
        {
            T lower = left.LowerBound.CompareTo(right.LowerBound) <= 0 ? left.LowerBound : right.LowerBound;
            T upper = left.UpperBound.CompareTo(right.UpperBound) >= 0 ? left.UpperBound : right.UpperBound;
            return new Range<T>(lower, upper);
        }

        public int CompareTo(Range<T> other)
        {
            int result = LowerBound.CompareTo(other.LowerBound);
            return result != 0 ? result : UpperBound.CompareTo(other.UpperBound);
        }
    }
}
