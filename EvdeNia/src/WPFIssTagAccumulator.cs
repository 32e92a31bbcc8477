/*
 * Collects the last MaxValues readings of one tag (or of values handed in) in a ring that drops the
 * oldest reading when full, with the time of each reading. Average, Sum, StdDev, Minimum and Maximum
 * are taken over the readings accumulated so far. The health-care tests read the accumulators their
 * MasterTestManager filled; a view can bind to Average, which is announced on every new reading.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using PrireRia.ISS;

namespace EvdeNia
{
    public class WPFIssTagAccumulator : INotifyPropertyChanged
    {
        #region Fields

        /// <summary>Index the next reading goes to; equals the number of readings held.</summary>
        protected int mNextIndex;

        #endregion

        #region Constructors

        /// <summary>
        /// An accumulator without a tag; a subclass or the caller supplies the values.
        /// </summary>
        public WPFIssTagAccumulator(string name, int maxValues, float multiplier)
        {
            Name = name;
            Multiplier = multiplier;
            Values = new double[maxValues];
            ValueTimes = new DateTime[maxValues];
            AccumOutcome = EHealthcareTestOutcome.NotPerformed;
        }

        /// <summary>
        /// An accumulator of a tag's readings; AccumulateNextValue() takes the tag's current value.
        /// </summary>
        public WPFIssTagAccumulator(WPFIssTag tag, string name, int maxValues, float multiplier = 1f)
            : this(name, maxValues, multiplier)
        {
            Tag = tag;
        }

        /// <summary>
        /// As above; with accumulateOnChange every new value of the tag is accumulated as it arrives.
        /// </summary>
        public WPFIssTagAccumulator(WPFIssTag tag, string name, int maxValues, bool accumulateOnChange, float multiplier)
            : this(tag, name, maxValues, multiplier)
        {
            if (accumulateOnChange && tag != null)
                tag.TagValueChanged += (sender, value) => AccumulateNextValue(tag.ValueTime);
        }

        /// <summary>
        /// A full accumulator made of readings already taken (e.g. from a log file).
        /// </summary>
        public WPFIssTagAccumulator(string name, double[] values, DateTime[] valueTimes, float multiplier = 1f)
            : this(name, values.Length, multiplier)
        {
            for (int i = 0; i < values.Length; i++)
                Values[i] = values[i] * multiplier;
            if (valueTimes != null)
                Array.Copy(valueTimes, ValueTimes, Math.Min(valueTimes.Length, ValueTimes.Length));
            mNextIndex = values.Length;
        }

        #endregion

        #region Properties

        public WPFIssTag Tag { get; private set; }

        public string Name { get; set; }

        /// <summary>Factor every reading is multiplied by as it is accumulated.</summary>
        public float Multiplier { get; private set; }

        public double[] Values { get; protected set; }

        public DateTime[] ValueTimes { get; protected set; }

        /// <summary>
        /// Number of readings kept. Changing it keeps the most recent readings that still fit.
        /// </summary>
        public int MaxValues
        {
            get { return Values.Length; }
            set
            {
                lock (Values)
                {
                    int keep = Math.Min(mNextIndex, value);
                    var values = new double[value];
                    var times = new DateTime[value];
                    Array.Copy(Values, mNextIndex - keep, values, 0, keep);
                    Array.Copy(ValueTimes, mNextIndex - keep, times, 0, keep);
                    Values = values;
                    ValueTimes = times;
                    mNextIndex = keep;
                }
                RaiseNotifyPropertyChanged("MaxValues");
            }
        }

        public int NumValuesAccumulated
        {
            get { return mNextIndex; }
        }

        public double LastValue
        {
            get { return mNextIndex > 0 ? Values[mNextIndex - 1] : double.NaN; }
        }

        public DateTime LastValueTime
        {
            get { return mNextIndex > 0 ? ValueTimes[mNextIndex - 1] : DateTime.MinValue; }
        }

        public double Sum
        {
            get { return Accumulated().Sum(); }
        }

        public double Average
        {
            get { return mNextIndex > 0 ? Sum / mNextIndex : double.NaN; }
        }

        public double StdDev
        {
            get
            {
                if (mNextIndex < 2)
                    return 0.0;
                return PrireRia.Utils.Utils.CalcStdDev(Accumulated());
            }
        }

        public double Minimum
        {
            get { return mNextIndex > 0 ? Accumulated().Min() : double.NaN; }
        }

        public double Maximum
        {
            get { return mNextIndex > 0 ? Accumulated().Max() : double.NaN; }
        }

        /// <summary>Outcome of the check a calculated accumulator makes on its readings.</summary>
        public EHealthcareTestOutcome AccumOutcome { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Accumulates the next reading: val at readTime, or when val is NaN and there is a tag, the
        /// tag's current value (at readTime, or now when none is given).
        /// </summary>
        public virtual void AccumulateNextValue(DateTime readTime = default(DateTime), double val = double.NaN)
        {
            if (double.IsNaN(val) && Tag != null && Tag.Value != null)
            {
                try
                {
                    val = Convert.ToDouble(Tag.Value, CultureInfo.InvariantCulture);
                }
                catch (FormatException)
                {
                    val = double.NaN;
                }
            }
            if (readTime == default(DateTime))
                readTime = DateTime.Now;

            lock (Values)
            {
                if (mNextIndex == MaxValues)
                {
                    Array.Copy(Values, 1, Values, 0, MaxValues - 1);
                    Array.Copy(ValueTimes, 1, ValueTimes, 0, MaxValues - 1);
                    mNextIndex--;
                }

                ValueTimes[mNextIndex] = readTime;
                Values[mNextIndex++] = val * Multiplier;
            }

            RaiseNotifyPropertyChanged("Values");
            RaiseNotifyPropertyChanged("Sum");
            RaiseNotifyPropertyChanged("Average");
            RaiseNotifyPropertyChanged("ValueTimes");
            RaiseNotifyPropertyChanged("LastValue");
        }

        private double[] Accumulated()
        {
            lock (Values)
            {
                return Values.Take(mNextIndex).ToArray();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaiseNotifyPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
