/*
 * Wraps one DataLoggingSession for binding and turns its events into PropertyChanged for Name,
 * State and RecordCount. InitVisLogViewLoaded attaches the view to a session, and it can be called
 * again to move to another one. SyncSegments keeps a CalibrationLogSegmentView for each header
 * segment. DataUpdated passes each row's time and MeasVLine value to the open segment views.
 */
namespace WPF.PL.WPFMain.Windows.Main.DataVisualization
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using WPF.PL.WPFMain.Windows.Main.DataLogging;

    /// <summary>
    /// The view of one data log in the data-source tree, the base of DataVisLogView. It follows the
    /// log's state and row count and keeps CalibrationSegments in step with the segments of the
    /// log header: a segment added to the header appears here at once, and each logged row feeds
    /// the open segments' gas velocity.
    /// </summary>
    public class DataLoggingSessionView : INotifyPropertyChanged
    {
        /// <summary>
        /// A view built this way is attached to the session at once, so the session and its Header
        /// must not be null here.
        /// </summary>
        public DataLoggingSessionView(DataLoggingSession dls)
        {
            CalibrationSegments = new ObservableCollection<CalibrationLogSegmentView>();
            InitVisLogViewLoaded(dls);
        }

        /// <summary>
        /// A shell view only names the log; InitVisLogViewLoaded follows it once the log is opened.
        /// </summary>
        public DataLoggingSessionView(DataLoggingSession dls, bool shell)
        {
            CalibrationSegments = new ObservableCollection<CalibrationLogSegmentView>();
            // A shell keeps the session but subscribes to nothing, so until InitVisLogViewLoaded
            // runs it raises no changes and has no segments.
            if (shell)
            {
                DataLoggingSession = dls;
            }
            else
            {
                InitVisLogViewLoaded(dls);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public DataLoggingSession DataLoggingSession { get; private set; }

        public ObservableCollection<CalibrationLogSegmentView> CalibrationSegments { get; private set; }

        public string Name
        {
            get { return DataLoggingSession.Name; }
        }

        public DataLoggingSession.LogState State
        {
            get { return DataLoggingSession.State; }
        }

        public int RecordCount
        {
            get { return DataLoggingSession.Header.TotalDataRows; }
        }

        public void InitVisLogViewLoaded(DataLoggingSession dls)
        {
            // Unhooks the previous session first, so a reload does not leave the old session
            // sending row and state changes to this view.
            if (DataLoggingSession != null)
            {
                DataLoggingSession.PropertyChanged -= DataLoggingSession_PropertyChanged;
                DataLoggingSession.DataUpdated -= DataLoggingSession_DataUpdated;
                if (DataLoggingSession.Header != null)
                {
                    DataLoggingSession.Header.PropertyChanged -= Header_PropertyChanged;
                }
            }
            DataLoggingSession = dls;
            dls.PropertyChanged += DataLoggingSession_PropertyChanged;
            dls.DataUpdated += DataLoggingSession_DataUpdated;
            // Header is read here without a null check, so a session without a header cannot be
            // attached.
            dls.Header.PropertyChanged += Header_PropertyChanged;
            SyncSegments();
        }

        /// <summary>
        /// Adds a view only for segments that have none yet, matched by reference. Views are never
        /// removed here, so a segment dropped from the header keeps its view.
        /// </summary>
        private void SyncSegments()
        {
            foreach (LogSegment segment in DataLoggingSession.Header.LogSegments)
            {
                if (!CalibrationSegments.Any(s => s.LogSegment == segment))
                {
                    CalibrationSegments.Add(new CalibrationLogSegmentView(segment));
                }
            }
        }

        private void Header_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A segment added to the header raises "LogSegments", and its view is created here.
            if (e.PropertyName == "LogSegments")
            {
                SyncSegments();
            }
            else if (e.PropertyName == "TotalDataRows")
            {
                RaisePropertyChanged("RecordCount");
            }
        }

        private void DataLoggingSession_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "State")
            {
                RaisePropertyChanged("State");
            }
            else if (e.PropertyName == "Name")
            {
                RaisePropertyChanged("Name");
            }
        }

        private void DataLoggingSession_DataUpdated(object sender, DataUpdatedEventArgs e)
        {
            // Rows are read only when the log has a MeasVLine tag; a log without one feeds no
            // segment.
            int index = DataLoggingSession.GetTagIndexByName("MeasVLine");
            if (index < 0)
            {
                return;
            }
            // Values holds the row's time first, so a tag's value sits one place after its tag
            // index. For example, tag index 2 reads Values[3].
            DateTime time = (DateTime)e.Values[0];
            double vog = (double)e.Values[index + 1];
            // Iterates over a copy, so a segment view added while a row is being handled cannot
            // break the loop.
            foreach (CalibrationLogSegmentView segment in CalibrationSegments.ToArray())
            {
                // Only segments still open, with no end time, take values; AddValue also skips
                // rows outside the segment's time range.
                if (!segment.EndTime.HasValue)
                {
                    segment.AddValue(time, vog);
                }
            }
        }

        private void RaisePropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
