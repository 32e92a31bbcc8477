/*
 * Computes summary statistics for one logged tag of a data logging session and exposes them for
 * binding. UpdateValues reads every row logged for the tag's generic name and takes the minimum,
 * maximum and standard deviation of the values, along with the last row's time and value. It then
 * notifies listeners. The constructor calls it once, before anyone can subscribe.
 */
using System;
using System.Linq;
using System.ComponentModel;
using PrireRia.Utils;
using System.Windows;

namespace WPF.PL.WPFMain.Windows.Main.DataVisualization
{
    public class ParamInfoView : INotifyPropertyChanged
    {
        /// <summary>
        /// These setters are private, so only UpdateValues changes the statistics.
        /// </summary>
        public double LastValue { get; private set; }
        public DateTime LastValueTime { get; private set; }
        public double Max { get; private set; }
        public double Min { get; private set; }
        public double StdDev { get; private set; }

        public ParamInfoView(DataLoggingSessionView dlsv, TagView tv)
        {
            this.DataLoggingSessionView = dlsv;
            this.TagView = tv;

            this.UpdateValues();
        }

        #region Properties
        public DataLoggingSessionView DataLoggingSessionView { get; private set; }
        public string Name
        {
            get
            {
                return this.TagView.Name;
            }
        }
        public TagView TagView { get; private set; }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        public void UpdateValues()
        {
            // Each row holds a timestamp in column 0 and a value in column 1; GetLength(0) gives
            // the row count.
            object[,] values = this.DataLoggingSessionView.DataLoggingSession.GetTagValues(this.TagView.Tag.GenericName);
            int entries = values.GetLength(0);

            double[] dvalues = new double[entries];

            // With no rows, the previous statistics stay as they are and nothing is raised;
            // straight after construction that means 0 and DateTime.MinValue.
            if (entries > 0)
            {
                for (int i = 0; i < entries; i++)
                {
                    // Unboxing needs the cell to hold a boxed double exactly; any other boxed type
                    // throws InvalidCastException.
                    dvalues[i] = (double)values[i, 1];
                }

                this.Min = dvalues.Min();
                this.Max = dvalues.Max();
                this.StdDev = Utils.CalcStdDev(dvalues);
                // The last row is taken as the latest reading. For example, rows (t1, 2.0), (t2,
                // 5.0), (t3, 3.0) give Min 2, Max 5 and LastValue 3 at t3.
                this.LastValueTime = (DateTime)values[entries - 1, 0];
                this.LastValue = dvalues[entries - 1];

                // All five properties are announced on every update, even those whose values did
                // not change.
                if (PropertyChanged != null)
                {
                    PropertyChanged.Invoke(this, new PropertyChangedEventArgs("Min"));
                    PropertyChanged.Invoke(this, new PropertyChangedEventArgs("Max"));
                    PropertyChanged.Invoke(this, new PropertyChangedEventArgs("StdDev"));
                    PropertyChanged.Invoke(this, new PropertyChangedEventArgs("LastValueTime"));
                    PropertyChanged.Invoke(this, new PropertyChangedEventArgs("LastValue"));
                }
            }
        }

    }
}
