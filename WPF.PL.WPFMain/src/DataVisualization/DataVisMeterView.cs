/*
 * Wraps a SonicMeter as a tree node for data visualization. The constructor builds one
 * DataVisSubMeterView child per sub-meter, CreateList turns a whole meter list into such nodes in
 * the same order, and GetParmSetsByInstance finds a child's parameter sets by its ionumber. Name
 * and IsConnectedToMeter read through to the wrapped meter on every get.
 */
using PrireRia.Meters;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace WPF.PL.WPFMain.Windows.Main.DataVisualization
{
    public class DataVisMeterView
    {
        /// <summary>
        /// Holds objects rather than a fixed type, so GetParmSetsByInstance skips any entry that is
        /// not a DataVisSubMeterView.
        /// </summary>
        public ObservableCollection<object> Children { get; set; }
        public bool IsConnectedToMeter
        {
            get { return Meter.IsConnectedToMeter; }
        }
        public SonicMeter Meter { get; set; }
        public string Name
        {
            get { return Meter.Name; }
        }
        public DataVisMeterView(SonicMeter meter)
        {
            Meter = meter;
            Children = new ObservableCollection<object>();
            foreach (SubMeter subMeter in meter.SubMeters)
            {
                // A sub-meter whose view throws during construction is logged and left out, so
                // Children can end up with fewer entries than meter.SubMeters.
                try
                {
                    DataVisSubMeterView subMeterView = new DataVisSubMeterView(subMeter, meter);
                    Children.Add(subMeterView);
                }
                catch (System.Exception ex)
                {
                    PrireRia.Utils.Utils.WriteException(ex);
                }
            }
        }

        public static ObservableCollection<DataVisMeterView> CreateList(MeterList<SonicMeter> meterList)
        {
            ObservableCollection<DataVisMeterView> meterViewList = new ObservableCollection<DataVisMeterView>();

            foreach (SonicMeter meter in meterList)
            {
                meterViewList.Add(new DataVisMeterView(meter));
            }
            return meterViewList;

        }

        /// <summary>
        /// Returns the ParmSets of the first child whose ionumber equals i and stops there. If no
        /// child matches, or Children is empty, the new empty list made above is returned.
        /// </summary>
        public List<ParmSetItem> GetParmSetsByInstance(int i)
        {
            List<ParmSetItem> psetList = new List<ParmSetItem>();
            foreach (object o in Children)
            {
                DataVisSubMeterView dvsmv = o as DataVisSubMeterView;
                if (dvsmv != null)
                {
                    if (dvsmv.SubMeter.ionumber == i)
                    {
                        psetList = dvsmv.ParmSets;
                        break;
                    }
                }
            }
            return psetList;
        }
    }
}
