using System;
using System.ComponentModel;
using HealthCareDataModel;

namespace WPF.PL.WPFMain.Windows.Main.DataVisualization
{
    /// <summary>
    /// One test of a reference set as the calibration screen shows it: the reference result, its
    /// unit and the four limits with their factors. The factors come from the set's
    /// ReferenceSetLimitFactor and the limits from its TestLimit. Changing a factor recomputes its
    /// limit from the result and is announced as a change of this view, which the set view uses to
    /// mirror paired tests.
    /// </summary>
    public class DataVisCalTestView : INotifyPropertyChanged
    {
        private double mResult;
        private bool mResetting;

        public DataVisCalTestView(string testName, string displayName, double value, string unit, TestLimit tl, ReferenceSetLimitFactor lf)
        {
            TestName = testName;
            DisplayName = displayName;
            mResult = value;
            Unit = unit;

            AlarmHigh = new DataVisCalLimitView("Alarm High", true, null, null);
            WarnHigh = new DataVisCalLimitView("Warn High", true, null, null);
            WarnLow = new DataVisCalLimitView("Warn Low", false, null, null);
            AlarmLow = new DataVisCalLimitView("Alarm Low", false, null, null);
            foreach (DataVisCalLimitView limit in new[] { AlarmHigh, WarnHigh, WarnLow, AlarmLow })
            {
                limit.PropertyChanged += Limit_PropertyChanged;
            }
            Update(tl, lf);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string TestName { get; private set; }

        public string DisplayName { get; private set; }

        public string Unit { get; private set; }

        public TestLimit TestLimit { get; private set; }

        public ReferenceSetLimitFactor LimitFactor { get; private set; }

        public DataVisCalLimitView AlarmHigh { get; private set; }

        public DataVisCalLimitView WarnHigh { get; private set; }

        public DataVisCalLimitView WarnLow { get; private set; }

        public DataVisCalLimitView AlarmLow { get; private set; }

        public double Result
        {
            get { return mResult; }
            set
            {
                mResult = value;
                RaisePropertyChanged("Result");
            }
        }

        /// <summary>
        /// Takes the limits from tl and the factors from lf; a null leaves that side empty.
        /// </summary>
        public void Update(TestLimit tl, ReferenceSetLimitFactor lf)
        {
            TestLimit = tl;
            LimitFactor = lf;
            if (tl != null)
            {
                AlarmHigh.Limit = tl.AlarmHigh;
                WarnHigh.Limit = tl.WarnHigh;
                WarnLow.Limit = tl.WarnLow;
                AlarmLow.Limit = tl.AlarmLow;
            }
            ResetRefSetFactor();
        }

        /// <summary>
        /// Recomputes one limit from the result and the limit's factor; a limit without a factor keeps its value.
        /// </summary>
        public void UpdateLimitValue(DataVisCalLimitView limit)
        {
            double? value = limit.CalculateLimit(Result);
            if (value.HasValue)
            {
                limit.Limit = value;
            }
        }

        /// <summary>
        /// Writes the factors shown into the set's ReferenceSetLimitFactor.
        /// </summary>
        public void UpdateRefSetFactor()
        {
            if (LimitFactor != null)
            {
                LimitFactor.AlarmHigh = AlarmHigh.LimitFactor;
                LimitFactor.WarnHigh = WarnHigh.LimitFactor;
                LimitFactor.WarnLow = WarnLow.LimitFactor;
                LimitFactor.AlarmLow = AlarmLow.LimitFactor;
            }
        }

        /// <summary>
        /// Shows the factors stored in the set's ReferenceSetLimitFactor again, dropping edits; the
        /// limits are left as they are.
        /// </summary>
        public void ResetRefSetFactor()
        {
            if (LimitFactor != null)
            {
                mResetting = true;
                AlarmHigh.LimitFactor = LimitFactor.AlarmHigh;
                WarnHigh.LimitFactor = LimitFactor.WarnHigh;
                WarnLow.LimitFactor = LimitFactor.WarnLow;
                AlarmLow.LimitFactor = LimitFactor.AlarmLow;
                mResetting = false;
            }
        }

        private void Limit_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "LimitFactor" && !mResetting)
            {
                DataVisCalLimitView limit = (DataVisCalLimitView)sender;
                if (LimitFactor != null)
                {
                    UpdateRefSetFactor();
                }
                UpdateLimitValue(limit);
                RaisePropertyChanged(limit.Name.Replace(" ", string.Empty));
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
