using System;
using System.ComponentModel;
using WPF.PL.WPFMain.Windows.Main.DataLogging;

namespace WPF.PL.WPFMain.Windows.Main.DataVisualization
{
    /// <summary>
    /// A calibration segment of a data log as the reference-case screen lists it. While the segment
    /// is open, each logged gas velocity (MeasVLine) is added: VOG becomes their running mean and
    /// StdDev their running standard deviation (Utils.UpdateRunningAverage / UpdateRunningStdDev),
    /// both kept in the LogSegment so that they are saved with the log header.
    /// </summary>
    public class CalibrationLogSegmentView : INotifyPropertyChanged
    {
        private int mCount;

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
            LogSegment.VOG = PrireRia.Utils.Utils.UpdateRunningAverage(LogSegment.VOG, vog, mCount);
            LogSegment.StdDev = PrireRia.Utils.Utils.UpdateRunningStdDev(LogSegment.VOG, LogSegment.StdDev, mCount++, vog);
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
