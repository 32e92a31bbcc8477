/*
 * A set of integers stored as a list of inclusive Range<int> blocks rather than individual values.
 * Adding merges touching or contiguous blocks so runs stay compact, and removing subtracts a range
 * from every block, splitting blocks where needed. Positional access (the indexer) walks the
 * blocks in list order, and the enumerator reads every element through that indexer. Count and
 * membership are computed from the blocks on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

namespace C1.WPF
{
    public class C1OrderedSet : IOrderedSet<int>
    {
        /// <summary>
        /// Kept sorted and merged by Coalesce and JoinRanges after each Add. RemoveRange and Remove
        /// only split or drop blocks.
        /// </summary>
        private readonly List<Range<int>> ranges;

        #region Contructors

        public C1OrderedSet()
        {
            ranges = new List<Range<int>>();
        }

        /// <summary>
        /// Builds new Range objects from each block's bounds, so the copy does not share Range
        /// instances with the source.
        /// </summary>
        public C1OrderedSet(C1OrderedSet set)
            : this()
        {
            foreach (Range<int> range in set.ranges)
                ranges.Add(new Range<int>(range.LowerBound, range.UpperBound));
        }

        #endregion Contructors

        #region Public properties

        /// <summary>
        /// Maps a position to a value by subtracting block lengths until the position falls inside
        /// a block. Example: blocks [1,3] and [10,12] with index 4 skip 3 values, then return 4 - 3
        /// + 10 = 11. A position past the end returns -1.
        /// </summary>
        public int this[int index]
        {
            get
            {
                int soFar = 0;
                foreach (Range<int> r in ranges)
                {
                    int l = r.Length;
                    if (soFar + l > index)
                        return index - soFar + r.LowerBound;
                    soFar += l;
                }

                return -1;
            }
        }

        #endregion Public properties

        #region Public methods


        public void Add(int item)
        {
            Add(new Range<int>(item, item));
        }

        /// <summary>
        /// Appends the block, then merges: Coalesce sorts and merges contiguous blocks, and
        /// JoinRanges fuses blocks that touch end-to-start.
        /// </summary>
        internal void Add(Range<int> range)
        {
            ranges.Add(range);
            Coalesce();
            JoinRanges();
        }

        public void Add(C1OrderedSet set)
        {
            foreach (Range<int> r in set.ranges)
                Add(r);
        }

        /// <summary>
        /// Bounds may be given in either order and are swapped so the lower one comes first.
        /// Merging happens through JoinRanges, which ends with Coalesce.
        /// </summary>
        public void AddRange(int from, int to)
        {
            ranges.Add(from < to ? new Range<int>(from, to) : new Range<int>(to, from));
            JoinRanges();
        }

        public void Clear()
        {
            ranges.Clear();
        }

        public bool Contains(int item)
        {
            foreach (Range<int> r in ranges)
                if ((item.CompareTo(r.LowerBound) >= 0) && (item.CompareTo(r.UpperBound) <= 0))
                    return true;
            return false;
        }

        /// <summary>
        /// Values are written from arrayIndex onward, and values that do not fit in the array are
        /// dropped without an exception.
        /// </summary>
        public void CopyTo(int[] array, int arrayIndex)
        {
            int count = arrayIndex;
            foreach (int item in this)
            {
                if (count < array.Length)
                {
                    array[count++] = item;
                }
            }
        }

        public int Count
        {
            get
            {
                int count = 0;
                // Each block contributes UpperBound - LowerBound + 1 values. Example: [1,3] and
                // [10,12] give 6.
                foreach (Range<int> r in ranges)
                    count += r.UpperBound - r.LowerBound + 1;
                return count;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public bool Remove(int item)
        {
            return Remove(new Range<int>(item, item));
        }

        public bool RemoveRange(int from, int to)
        {
            return Remove(new Range<int>(from, to));
        }

        /// <summary>
        /// Replaces every block with what remains after subtracting the given range, using +1 and
        /// -1 as successor and predecessor. A block split in two becomes two blocks at the same
        /// spot. A block removed entirely makes the list shrink while i stays put. Returns true
        /// whatever was removed.
        /// </summary>
        internal bool Remove(Range<int> addedRange)
        {
            for (var i = 0; i < ranges.Count; )
            {
                var range = ranges[i];
                var substractedRanges = range.Substract(addedRange, x => x + 1, x => x - 1).ToArray();

                ranges.RemoveAt(i);

                foreach (var subRange in substractedRanges)
                {
                    ranges.Insert(i, subRange);
                    i += 1;
                }
            }

            return true;
        }

        public bool Remove(C1OrderedSet removedItems)
        {
            if (removedItems.ranges.Count > 0)
            {
                foreach (var range in removedItems.ranges)
                {
                    Remove(range);
                }
            }
            return true;
        }

        public IEnumerator<int> GetEnumerator()
        {
            return new OrderedSetEnumerator(this);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        } 

        #endregion Public methods

        #region Private methods

        private void Coalesce()
        {
            Range<int> prev = null;
            // Sorting first puts candidates for merging next to each other, so a single pass
            // compares each block only with the one before it.
            ranges.Sort();
            // Iterates a snapshot, because the list is changed while merging.
            foreach (var current in ranges.ToArray())
            {
                if (prev == null)
                {
                    prev = current;
                }
                else if (prev.IsContiguousWith(current))
                {
                    // The merged block replaces prev at prev's position, and becomes prev so that
                    // a run of contiguous blocks folds into one.
                    Range<int> range = (prev | current);

                    // replace prev and current by range
                    var index = ranges.IndexOf(prev);
                    ranges.Remove(prev);
                    ranges.Remove(current);
                    ranges.Insert(index, range);

                    prev = range;
                }
                else
                {
                    prev = current;
                }
            }
        }

        /// <summary>
        /// Called only for blocks that touch. If range1 ends just before range2 starts, the result
        /// spans range1's lower bound to range2's upper bound; otherwise the mirror case applies.
        /// Example: [4,6] then [1,3] give [1,6].
        /// </summary>
        private static Range<int> Join(Range<int> range1, Range<int> range2)
        {
            return range1.UpperBound + 1 == range2.LowerBound
                        ? new Range<int>(range1.LowerBound, range2.UpperBound)
                        : new Range<int>(range2.LowerBound, range1.UpperBound);
        }

        private static bool IsJoinableWith(Range<int> range1, Range<int> range2)
        {
            return range1.UpperBound + 1 == range2.LowerBound || range2.UpperBound + 1 == range1.LowerBound;
        }

        /// <summary>
        /// Compares every pair of blocks and fuses those that touch. After a fusion, j is not
        /// advanced, so the block that moved into slot j is checked against the grown block.
        /// </summary>
        private void JoinRanges()
        {
            for (var i = 0; i < this.ranges.Count; i++)
            {
                var curRange = this.ranges[i];

                for (var j = i + 1; j < this.ranges.Count;)
                {
                    var nextRange = this.ranges[j];
                    if (IsJoinableWith(curRange, nextRange))
                    {
                        var index1 = this.ranges.IndexOf(curRange);
                        var index2 = this.ranges.IndexOf(nextRange);

                        var joinRange = Join(curRange, nextRange);

                        // Index2 is removed before index1: because index2 is larger, removing it
                        // first leaves index1 still valid.
                        this.ranges.RemoveAt(index2);
                        this.ranges.RemoveAt(index1);
                        this.ranges.Insert(index1, joinRange);

                        curRange = joinRange;
                    }
                    else
                    {
                        j++;
                    }
                }
            }
            Coalesce();
        }

        #endregion Private methods

        #region Object Method Overrides
        public override string ToString()
        {
            string str = "[";
            int j = 0;
            foreach (int obj in this)
            {
                if (j > 0)
                    str += ",";
                if (j > 10)
                {
                    str += "...";
                    break;
                }
                str += obj.ToString();
                j++;
            }
            str += "]";
            return str;
        }
        #endregion
    }

    /// <summary>
    /// Walks positions 0 to Count - 1 and reads each value through the set's indexer, so each step
    /// rescans the blocks. Changes to the set during enumeration are seen immediately, because
    /// Count is rechecked on every MoveNext.
    /// </summary>
    internal class OrderedSetEnumerator : IEnumerator<int>
    {
        /// <summary>
        /// -1 means before the first element. Current returns -1 there instead of throwing.
        /// </summary>
        private int _current = -1;
        private readonly C1OrderedSet _set;

        public OrderedSetEnumerator(C1OrderedSet set)
        {
            _set = set;
        }

        public int Current
        {
            get
            {
                if (_current >= 0) return _set[_current];
                return -1;
            }
        }

        public void Dispose()
        {
        }

        object IEnumerator.Current
        {
            get
            {
                return Current;
            }
        }

        public bool MoveNext()
        {
            if (_current + 1 < _set.Count)
            {
                _current++;
                return true;
            }
            return false;
        }

        public void Reset()
        {
            _current = -1;
        }
    }
}
