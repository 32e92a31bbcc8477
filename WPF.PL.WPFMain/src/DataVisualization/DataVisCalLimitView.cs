using System;
using System.ComponentModel;

namespace WPF.PL.WPFMain.Windows.Main.DataVisualization
{
    /// <summary>
    /// One limit of a reference-case test (alarm or warning, high or low): the limit itself and the
    /// +/- factor it is made from. A high limit is the test's result plus the factor, a low limit
    /// the result minus it.
    /// </summary>
    public class DataVisCalLimitView : INotifyPropertyChanged
    {
        private double? mLimit;
        private double? mLimitFactor;

        public DataVisCalLimitView(string name, bool isHigh, double? limit, double? limitFactor)
        {
            Name = name;
            IsHigh = isHigh;
            mLimit = limit;
            mLimitFactor = limitFactor;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name { get; private set; }

        public bool IsHigh { get; private set; }

        public double? Limit
        {
            get { return mLimit; }
            set
            {
                mLimit = value;
                RaisePropertyChanged("Limit");
            }
        }

        public double? LimitFactor
        {
            get { return mLimitFactor; }
            set
            {
                mLimitFactor = value;
                RaisePropertyChanged("LimitFactor");
            }
        }

        /// <summary>
        /// The limit the factor gives around a result; null while there is no factor.
        /// </summary>
        public double? CalculateLimit(double result)
        {
            if (!mLimitFactor.HasValue)
            {
                return null;
            }
            return IsHigh ? result + mLimitFactor.Value : result - mLimitFactor.Value;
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
