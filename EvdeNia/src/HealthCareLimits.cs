using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;
using System.Drawing;
using PrireRia.Utils;


namespace EvdeNia
{
    public class HealthCareLimits
    {

       public enum LimitIndex
        {
            HighAlarm,
            HighWarning,
            LowWarning,
            LowAlarm,          
        }

        public enum LimitState
        {
            Nominal,
            LowLimit,
            LowWarning,
            HighLimit,
            HighWarning
        }

        public HealthCareLimits()
        {
            InitBrushes();
            LowLimit = Double.NaN;
            LowWarning = Double.NaN;
            HighLimit = Double.NaN;
            HighWarning = Double.NaN;
        }

        public HealthCareLimits(double lowLimit, double lowWarning, double highLimit, double highWarning, string name = "")
        {
            LowLimit = lowLimit;
            LowWarning = lowWarning;
            HighLimit = highLimit;
            HighWarning = highWarning;
            Name = name;
            InitBrushes();
        }

        public double HighLimit { get; set; }

        public double HighWarning { get; set; }
        [XmlIgnore]
        public SerializableHashtable<LimitState, Color[]> LimitColors { get; set; }
        public double LowLimit { get; set; }

        public double LowWarning { get; set; }
        [XmlIgnore]
        public string Name { get; set; }
        [XmlIgnore]
        public double Span { get { return (HighLimit - LowLimit); } }

        /// <summary>
        /// Hard limits are tested before warnings and low before high, and the first matching
        /// branch wins: with LowLimit 1 and LowWarning 2, a value of 1.5 gives LowWarning and 0.5
        /// gives LowLimit. Every comparison with NaN is false, so a NaN value falls through to the
        /// last branch and is reported as HighLimit.
        /// </summary>
        public LimitState GetLimitState(double val)
        {
            LimitState state = LimitState.Nominal;
            if (!double.IsNaN(LowLimit) && val < LowLimit)
                state = LimitState.LowLimit;
            else if (!double.IsNaN(LowWarning) && val < LowWarning)
                state = LimitState.LowWarning;
            else if (!double.IsNaN(HighLimit) && val > HighLimit)
                state = LimitState.HighLimit;
            else if (!double.IsNaN(HighWarning) && val > HighWarning)
                state = LimitState.HighWarning;
            else if (double.IsNaN(val))
                state = LimitState.HighLimit;
            return state;
        }

        public Color[] GetLimitStateColors(double val)
        {
            // Both constructors fill the table with all five states, so the lookup finds an entry
            // unless LimitColors is replaced from outside.
            return LimitColors[GetLimitState(val)];
        }

        /// <summary>
        /// Orders the set bounds from high to low and drops NaN ones, so the result has 0 to 4
        /// entries: for LowLimit 1, LowWarning 2, HighWarning 8 and HighLimit 10 it returns [10, 8,
        /// 2, 1].
        /// </summary>
        public double[] ToDoubleArray()
        {
            List<double> retVal = new List<double>();
            if (!double.IsNaN(HighLimit))
                retVal.Add(HighLimit);
            if (!double.IsNaN(HighWarning))
                retVal.Add(HighWarning);
            if (!double.IsNaN(LowWarning))
                retVal.Add(LowWarning);
            if (!double.IsNaN(LowLimit))
                retVal.Add(LowLimit);

            return retVal.ToArray();
        }

        private void InitBrushes()
        {
            // Each state gets its own two-element array, so changing one entry's colors does not
            // touch another. The warning states mix neighbouring colors: red with yellow below,
            // green with yellow above.
            Color[] brushes = new Color[2];
            this.LimitColors = new SerializableHashtable<LimitState, Color[]>();
            brushes[0] = brushes[1] = Color.Red;
            this.LimitColors.Add(LimitState.LowLimit, brushes);
            brushes = new Color[2];
            brushes[0] = Color.Red;
            brushes[1] = Color.Yellow;
            this.LimitColors.Add(LimitState.LowWarning, brushes);
            brushes = new Color[2];
            brushes[0] = brushes[1]= Color.Green;
            this.LimitColors.Add(LimitState.Nominal, brushes);
            brushes = new Color[2];
            brushes[0] = brushes[1] = Color.Red;
            this.LimitColors.Add(LimitState.HighLimit, brushes);
            brushes = new Color[2];
            brushes[0] = Color.Green;
            brushes[1] = Color.Yellow;
            this.LimitColors.Add(LimitState.HighWarning, brushes);
        
        }
    }
}
