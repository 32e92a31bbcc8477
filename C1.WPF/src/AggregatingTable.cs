/*
 * Keeps a list of lengths together with a tree of partial sums, so the running total before an
 * item, the item at a given running total, and a single-item update each touch only a few entries
 * per level. All levels share one flat array: the leaf lengths first, then one sum per group of
 * _factor leaves, then sums of those sums, ending with a single grand total. Init builds the array
 * once, FindByIndex walks it upward, FindByLength walks it downward, and Update rewrites one leaf
 * and its parent sums.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace C1.WPF
{
    /// <summary>
    /// Helper class that provides some operations for calculating offsets.
    /// </summary>
    /// <typeparam name="T">Type of offset's value.</typeparam>
    /// <typeparam name="Aggregator">Strucutre that implements <see cref="IAggregator{T}"/> interface.</typeparam>
    internal class AggregatingTable<T, Aggregator>
        where Aggregator : struct, IAggregator<T>
    {
        /// <summary>
        /// Number of leaf lengths, which is also the size of the first level of _array.
        /// </summary>
        private int _count;
        /// <summary>
        /// All levels stored one after another, leaves first; null when the table was built from an
        /// empty sequence.
        /// </summary>
        private T[] _array;
        /// <summary>
        /// How many entries of one level are summed into one entry of the next; it must be at least
        /// 2, or ArrayLength never reaches a level of one entry.
        /// </summary>
        private int _factor;

        public AggregatingTable(IEnumerable<T> lengths)
        {
            this.Init(10, lengths);
        }

        [Obsolete]
        public AggregatingTable(int factor, IEnumerable<T> lengths)
        {
            this.Init(factor, lengths);
        }

        private void Init(int factor, IEnumerable<T> lengths)
        {
            _factor = factor;
            // The sequence is enumerated twice, here and in Copy, so it must yield the same items
            // both times.
            _count = lengths.Count();
            if (_count > 0)
            {
                _array = new T[ArrayLength(_count)];
                this.Copy(lengths);
                this.Aggregate();
            }
        }

        public int Count
        {
            get { return _count; }
        }

        public T TotalLength()
        {
            if (_array == null)
            {
                Aggregator agg = default(Aggregator);
                return agg.Zero();
            }

            // The last element is the single top-level sum, the total of all lengths.
            return _array[_array.Length - 1];
        }

        public T GetLength(int index)
        {
            // Reads a leaf directly; index must lie between 0 and Count - 1, because higher
            // positions hold aggregated sums.
            return _array[index];
        }

        public IndexOffset<T> FindByIndex(int index)
        {
            Aggregator aggregator = default(Aggregator);
            T offset = aggregator.Zero();
            int begin = 0;
            int i = index;
            int n = _count;

            while (i > 0)
            {
                // Example with factor 10 and 25 items, index 23: k = 3 adds leaves 20 to 22; at
                // the next level (begin 25, n 3), i = 2 gives k = 2 and adds the sums of leaves 0
                // to 9 and 10 to 19.
                int k = i % _factor;
                i /= _factor;

                for (int j = i * _factor; j < i * _factor + k; j++)
                {
                    offset = aggregator.Sum(offset, _array[begin + j]);
                }

                begin += n;
                n = (n + _factor - 1) / _factor;
            }

            return new IndexOffset<T> { Index = index, Offset = offset };
        }

        public IndexOffset<T> FindByLength(T length)
        {
            IndexOffset<T> result = this.FindByLength(length, 0, _count);

            // When length reaches the total, the scaled parent index can overshoot the leaf count
            // (3 top sums times 10 gives 30 for 25 leaves), so it is clamped to Count.
            if (result.Index > _count)
            {
                result.Index = _count;
            }
            return result;
        }

        private IndexOffset<T> FindByLength(T length, int levelBegin, int levelCount)
        {
            IndexOffset<T> result = new IndexOffset<T>();
            // Resolves the coarser level first; its Index is the group to descend into and its
            // Offset the sum of all earlier groups.
            if (levelCount > _factor)
            {
                result = this.FindByLength(length, levelBegin + levelCount, (levelCount + _factor - 1) / _factor);
            }

            result.Index *= _factor;

            while (result.Index < levelCount)
            {
                Aggregator aggregator = default(Aggregator);
                T next = aggregator.Sum(result.Offset, _array[levelBegin + result.Index]);
                Aggregator aggregator2 = default(Aggregator);
                // Stops at the first entry whose end exceeds length, so a length exactly on a
                // boundary maps to the following item.
                if (aggregator2.Compare(next, length) > 0)
                {
                    break;
                }
                else
                {
                    result.Offset = next;
                    result.Index++;
                }
            }

            return result;
        }

        public void Update(int index, T newLength)
        {
            int begin = 0;
            int i = index;
            int n = _count;
            T prev = newLength;

            while (true)
            {
                _array[begin + i] = prev;

                if (n == 1)
                {
                    break;
                }
                // Moves to the parent entry and recomputes it from its group of children; Math.Min
                // clips the last group, which may be shorter.
                i = i / _factor;
                Aggregator aggregator = default(Aggregator);
                prev = aggregator.Zero();
                for (int k = i * _factor; k < Math.Min(i * _factor + _factor, n); k++)
                {
                    prev = aggregator.Sum(prev, _array[begin + k]);
                }

                begin += n;
                n = (n + _factor - 1) / _factor;
            }
        }

        /// <summary>
        /// Total size of all levels; for example, 25 leaves with factor 10 give 25 + 3 + 1 = 29.
        /// </summary>
        private int ArrayLength(int levelCount)
        {
            int result = 0;
            while (true)
            {
                result += levelCount;
                if (levelCount == 1)
                {
                    break;
                }

                levelCount = (levelCount + _factor - 1) / _factor;
            }

            return result;
        }

        private void Copy(IEnumerable<T> lengths)
        {
            int i = 0;
            foreach (T length in lengths)
            {
                _array[i] = length;
                i++;
            }
        }

        private void Aggregate()
        {
            int count = _count;
            int levelBegin = 0;
            int end = count;

            // Each pass sums consecutive groups from levelBegin to end and appends one sum per
            // group; with a single leaf no pass runs, and that leaf is itself the total.
            while (count > 1)
            {
                int levelEnd = end;
                do
                {
                    int next = Math.Min(levelBegin + _factor, levelEnd);
                    Aggregator aggregator = default(Aggregator);
                    T offset = aggregator.Zero();
                    for (; levelBegin < next; levelBegin++)
                    {
                        offset = aggregator.Sum(offset, _array[levelBegin]);
                    }
                    _array[end] = offset;
                    end++;
                }
                while (levelBegin < levelEnd);

                // Number of sums just written, which is the size of the new level; levelBegin now
                // points to its first entry.
                count = end - levelBegin;
            }
        }
    }
}
