/*
 * Stores fourteen double results, each behind a property whose setter saves the value and then
 * calls RaisePropertyChanged with that property's own name. Calculation code assigns the
 * properties, and every subscriber, such as a bound view, receives one PropertyChanged event per
 * assignment. The only shared state is the handler list on PropertyChanged; the class does no
 * calculation, validation or unit conversion.
 */
using System.ComponentModel;

namespace EvdeNia
{
    public class ProcessConditionsCalcResults : INotifyPropertyChanged
    {
        #region Variables

            private double mInferiorCalorificValue;
            /// <summary>
            /// This is a bare public field, not a property, so assigning it raises no
            /// PropertyChanged event. Nothing in this class reads it when VOS or ManualVOS is read.
            /// </summary>
            public bool ManualVOSOnOff;
            private double manualvos;
            private double mLineCompressibility;
            private double mLineDensity;
            private double mMolarMass;
            private double mMolecularWeight;
            private double mRealRelativeDensity;
            private double mStandardCompressibility;
            private double mStandardDensity;
            private double mSuperiorCalorificValue_KJ_MOL;
            private double mSuperiorCalorificValue_MJ_KG;
            private double mSuperiorCalorificValue_MJ_M3;
            private double mUnknown;
            private double mVOS;

        #endregion Variables

        #region Events

            public event PropertyChangedEventHandler PropertyChanged;

        #endregion Events

        #region Properties

            public double InferiorCalorificValue
            {
                get { return mInferiorCalorificValue; }
                // Every setter raises the event even when the new value equals the old one, so
                // assigning 0.0 twice produces two notifications. The name string must match the
                // property name exactly, or subscribers that match by name will not react.
                set { mInferiorCalorificValue = value; RaisePropertyChanged("InferiorCalorificValue"); }
            }

            /// <summary>
            /// This value is held apart from VOS: setting one never changes the other, so code
            /// outside this class decides which one applies.
            /// </summary>
            public double ManualVOS
            {
                get { return manualvos; }
                set { manualvos = value; RaisePropertyChanged("ManualVOS"); }
            }


            public double LineCompressibility
            {
                get { return mLineCompressibility; }
                set { mLineCompressibility = value; RaisePropertyChanged("LineCompressibility"); }
            }

            public double LineDensity
            {
                get { return mLineDensity; }
                set { mLineDensity = value; RaisePropertyChanged("LineDensity"); }
            }

            public double MolarMass
            {
                get { return mMolarMass; }
                set { mMolarMass = value; RaisePropertyChanged("MolarMass"); }
            }

            public double MolecularWeight
            {
                get { return mMolecularWeight; }
                set { mMolecularWeight = value; RaisePropertyChanged("MolecularWeight"); }
            }

            public double RealRelativeDensity
            {
                get { return mRealRelativeDensity; }
                set { mRealRelativeDensity = value; RaisePropertyChanged("RealRelativeDensity"); }
            }

            public double StandardCompressibility
            {
                get { return mStandardCompressibility; }
                set { mStandardCompressibility = value; RaisePropertyChanged("StandardCompressibility"); }
            }

            public double StandardDensity
            {
                get { return mStandardDensity; }
                set { mStandardDensity = value; RaisePropertyChanged("StandardDensity"); }
            }

            /// <summary>
            /// The three superior calorific values are stored independently; setting one never
            /// recomputes the other two, so the caller must assign each of them to keep them
            /// consistent.
            /// </summary>
            public double SuperiorCalorificValue_KJ_MOL
            {
                get { return mSuperiorCalorificValue_KJ_MOL; }
                set { mSuperiorCalorificValue_KJ_MOL = value; RaisePropertyChanged("SuperiorCalorificValue_KJ_MOL"); }
            }

            public double SuperiorCalorificValue_MJ_KG
            {
                get { return mSuperiorCalorificValue_MJ_KG; }
                set { mSuperiorCalorificValue_MJ_KG = value; RaisePropertyChanged("SuperiorCalorificValue_MJ_KG"); }
            }

            public double SuperiorCalorificValue_MJ_M3
            {
                get { return mSuperiorCalorificValue_MJ_M3; }
                set { mSuperiorCalorificValue_MJ_M3 = value; RaisePropertyChanged("SuperiorCalorificValue_MJ_M3"); }
            }

            public double Unknown
            {
                get { return mUnknown; }
                set { mUnknown = value; RaisePropertyChanged("Unknown"); }
            }

            public double VOS
            {
                get { return mVOS; }
                set { mVOS = value; RaisePropertyChanged("VOS"); }
            }

        #endregion

        #region Methods

        /// <summary>
        /// Builds a new PropertyChangedEventArgs on each call and passes this instance as the
        /// sender, so one handler can serve several result objects.
        /// </summary>
        private void RaisePropertyChanged(string propertyName)
        {
            // The event is null while nothing has subscribed, and invoking it then would throw
            // NullReferenceException; the check lets setters run before any view is bound.
            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion Methods

    }
}
