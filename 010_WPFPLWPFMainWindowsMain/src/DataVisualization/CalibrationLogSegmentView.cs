using System;
using System.ComponentModel;
using WPF.PL.WPFMain.Windows.Main.DataLogging;

namespace WPF.PL.WPFMain.Windows.Main.DataVisualization
{
    /// <summary>
    /// A calibration segment of a data log as the reference-case screen lists it. While the segment
    /// is open, each logged gas velocity (MeasVLine) is added: VOG becomes their mean and StdDev
    /// their standard deviation (Welford's running sums), both kept in the LogSegment so that they
    /// are saved with the log header.
    /// </summary>
    public class CalibrationLogSegmentView : INotifyPropertyChanged
    {
        private int mCount;
        private double mMean;
        private double mM2;

        public CalibrationLogSegmentView(LogSegment segment)
        {
            LogSegment = segment;
            LogSegment.PropertyChanged += LogSegment_PropertyChanged;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public LogSegment LogSegment { get; private set; }

        public DateTime StartTime
        {
            get { return LogSegment.StartTime; }
        }

        public DateTime? EndTime
        {
            get { return LogSegment.EndTime; }
        }

        public int RecordCount
        {
            get { return LogSegment.RecordCount; }
        }

        public double VOG
        {
            get { return LogSegment.VOG; }
        }

        public double StdDev
        {
            get { return LogSegment.StdDev; }
        }

        public string Unit
        {
            get { return LogSegment.Units; }
        }

        public string Note
        {
            get { return LogSegment.Note; }
        }

        /// <summary>
        /// Takes one logged gas velocity of a row at the given time; rows outside the segment and
        /// values that are no number are left out.
        /// </summary>
        public void AddValue(DateTime time, double vog)
        {
            if (double.IsNaN(vog) || time < LogSegment.StartTime || (LogSegment.EndTime.HasValue && time > LogSegment.EndTime.Value))
            {
                return;
            }
            mCount++;
            double delta = vog - mMean;
            mMean += delta / mCount;
            mM2 += delta * (vog - mMean);
            LogSegment.VOG = mMean;
            LogSegment.StdDev = mCount > 1 ? Math.Sqrt(mM2 / (mCount - 1)) : 0;
        }

        private void LogSegment_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string property = e.PropertyName == "Units" ? "Unit" : e.PropertyName;
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
