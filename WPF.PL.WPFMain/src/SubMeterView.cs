/*
 * One measuring unit (SubMeter) of a meter tile in the main window: its type, status, twin state
 * and flow velocity for the bindings, and its 3D flow profile. MeterView creates one for each
 * submeter and passes on the meter's twin-status and data-sequence changes; each data-sequence
 * change refreshes the bound values and the profile chart.
 */
using System;
using System.ComponentModel;
using C1.WPF.C1Chart3D;
using PrireRia.ISS;
using PrireRia.Meters;

namespace WPF.PL.WPFMain.Windows.Main
{
    public class SubMeterView : INotifyPropertyChanged
    {
        public SubMeterView(SubMeter submeter, MeterView parent)
        {
            SubMeter = submeter;
            ParentView = parent;
        }

        public SubMeter SubMeter { get; private set; }

        /// <summary>
        /// The tile of the meter this unit belongs to.
        /// </summary>
        public MeterView ParentView { get; private set; }

        public SonicMeter Meter
        {
            get { return ParentView.Meter; }
        }

        public string MeterTypeName
        {
            get { return SubMeter.PathConfigurations != null ? SubMeter.PathConfigurations.MeterTypeName : string.Empty; }
        }

        public string StatusDescription
        {
            get { return SubMeter.StatusDescription; }
        }

        public Meter.TwinSonicStatus TwinStatus
        {
            get { return ParentView.TwinStatus; }
        }

        /// <summary>
        /// The unit's flow velocity as the meter shows it (value and unit); empty until the tag
        /// is read.
        /// </summary>
        public string FlowVelocity
        {
            get
            {
                WPFIssTag tag = SubMeter.LiveValues == null ? null : SubMeter.LiveValues[string.Format("MeasAppl$I0{0}$Results$Vline$Val", SubMeter.ionumber)];
                if (tag == null || tag.Value == null)
                {
                    return string.Empty;
                }
                return tag.Value + " " + tag.Unit;
            }
        }

        /// <summary>
        /// The 3D flow profile of this unit, set up when the tile's chart is loaded.
        /// </summary>
        public ProfileChartManager3D ProfileChart { get; private set; }

        public void InitProfileChart(C1Chart3D chart)
        {
            try
            {
                ProfileChartManager3D manager = new ProfileChartManager3D();
                if (manager.Init(this, chart))
                {
                    ProfileChart = manager;
                }
            }
            catch (Exception ex)
            {
                PrireRia.Utils.Utils.WriteException(ex, "");
            }
        }

        public void SetTwinStatus()
        {
            NotifyPropertyChanged("TwinStatus");
        }

        public void DoDataSequenceChanged()
        {
            NotifyPropertyChanged("StatusDescription");
            NotifyPropertyChanged("FlowVelocity");
            if (ProfileChart != null)
            {
                ProfileChart.DataSequenceChanged_3DChart();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
    }
}
