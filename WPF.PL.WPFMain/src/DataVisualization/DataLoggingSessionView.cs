/*
 * Builds tree-view models for data-logging sessions shown in the data visualization window.
 * DataVisLogView wraps a session and fills Children with parameter sets loaded from ValueSets.xml
 * in the devices meter configuration folder, using the path configuration for the session header's
 * meter type. Shell construction leaves a view unloaded, and one of the Init methods loads or
 * resets it later. DataVisItemList groups a named collection under a parent object.
 * DataVisMeterViewDragDropInfo carries a meter view and its tag views for drag and drop.
 */
namespace WPF.PL.WPFMain.Windows.Main.DataVisualization
{
    using PrireRia.Meters;
    using PrireRia.Utils;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using WPF.PL.WPFMain.Windows.Main.DataLogging;

    public class DataVisLogView : DataLoggingSessionView
    {
        public DataVisLogView(DataLoggingSession dls, SonicMeter meter = null, PrireRia.Meters.SubMeter submeter = null) : base(dls)
        {
            this.Meter = meter;
            string parmSetFile = Utils.GetDevicesMeterConfigurationFolder() + @"\" + "ValueSets.xml";
            this.FilePath = dls.OutputFile;
            this.Children = new ObservableCollection<object>();
            this.Loaded = true;
            PathConfigurations mptype = MeterPathTypeConfigurations.GetMeterPathTypeConfigurations(this.DataLoggingSession.Header.MeterType);
            // With no submeter, parameter sets load for instance 1; otherwise the submeter's
            // ionumber selects the instance.
            if(submeter == null)
            {
                this.ParmSets = ParmSetItem.Load(this, parmSetFile, mptype, dls.Tags, 1);
            }
            else
            {
                this.ParmSets = ParmSetItem.Load(this, parmSetFile, mptype, dls.Tags, submeter.ionumber);
            }
            // Each loaded set is added as a child, so the tree shows the sets beneath the session
            // in load order.
            this.ParmSets.ForEach(ps =>
            {
                this.Children.Add(ps);
            });
        }

        /// <summary>
        /// Shell construction gives an empty Children, no ParmSets and Loaded false, so sets can be
        /// loaded later by InitVisLogViewLoaded.
        /// </summary>
        public DataVisLogView(DataLoggingSession dls, Meter meter, bool shell) : base(dls, shell)
        {
            this.Meter = meter;
            FilePath = dls.OutputFile;
            Children = new ObservableCollection<object>();
            Loaded = false;
            return;
        }

        public void InitVisLogViewLoaded(DataLoggingSession dls, Meter meter, bool addtologview, int instance = 1)
        {
            // The single-argument base overload runs first, before meter and path are set here.
            InitVisLogViewLoaded(dls);
            this.Meter = meter;
            string parmSetFile = Utils.GetDevicesMeterConfigurationFolder() + @"\" + "ValueSets.xml";
            this.FilePath = dls.OutputFile;
            this.Loaded = true;
            // Sets load only while ParmSets is null, so repeated calls add no duplicate children;
            // Children is not recreated, so it must already exist, as it does after the shell
            // constructor.
            if (this.ParmSets == null)
            {
                PathConfigurations mptype =
                    MeterPathTypeConfigurations.GetMeterPathTypeConfigurations(this.DataLoggingSession.Header.MeterType);
                this.ParmSets = ParmSetItem.Load(this, parmSetFile, mptype, dls.Tags, instance);
                this.ParmSets.ForEach(ps => { this.Children.Add(ps); });
            }
        }

        /// <summary>
        /// Every call replaces Children and ParmSets; dls.SubMeter must be non-null, because its
        /// ionumber selects the instance.
        /// </summary>
        public void InitVisLogView(DataLoggingSession dls, Meter meter)
        {
            this.Meter = meter;
            string parmSetFile = Utils.GetDevicesMeterConfigurationFolder() + @"\" + "ValueSets.xml";
            this.FilePath = dls.OutputFile;
            this.Children = new ObservableCollection<object>();
            this.Loaded = true;
            PathConfigurations mptype =
                MeterPathTypeConfigurations.GetMeterPathTypeConfigurations(this.DataLoggingSession.Header.MeterType);
            this.ParmSets = ParmSetItem.Load(this, parmSetFile, mptype, dls.Tags, dls.SubMeter.ionumber);
            this.ParmSets.ForEach(ps => { this.Children.Add(ps); });
        }

        /// <summary>
        /// Resets the view to a single string child "shell" with Loaded false; existing ParmSets
        /// are kept.
        /// </summary>
        public void InitVisLogViewShell(DataLoggingSession dls, Meter meter, String filepath)
        {
            this.Meter = meter;
            this.FilePath = filepath;
            this.Children = new ObservableCollection<object>();
            this.Children.Add("shell");
            this.Loaded = false;
            return;
        }

        public HierachicalTagViewList AllValues { get; set; }
        public ObservableCollection<object> Children { get; set; }
        public List<ParmSetItem> ParmSets { get; set; }
        public bool Loaded { get; set; }
        public Meter Meter { get; set; }
        public string FilePath { get; set; }
        /// <summary>
        /// Read-only pass-through to the units in the session header.
        /// </summary>
        public String Units
        {
            get
            {
                return this.DataLoggingSession.Header.Units;
            }
        }
    }

    /// <summary>
    /// Named collection linked to a parent; a null items argument becomes a new empty collection,
    /// so Items is never null after construction.
    /// </summary>
    public class DataVisItemList<T>
    {
        public DataVisItemList(object parent, ObservableCollection<T> items, string name)
        {
            this.Parent = parent;
            this.Name = name;
            if (items != null)
            {
                this.Items = items;
            }
            else
            {
                this.Items = new ObservableCollection<T>();
            }
        }

        public ObservableCollection<T> Items { get; set; }
        public string Name { get; set; }
        public object Parent { get; set; }
    }

    public class DataVisMeterViewDragDropInfo
    {
        public DataVisMeterViewDragDropInfo(DataVisMeterView mv, ParmSetItem psi)
        {
            this.MeterView = mv;
            // Tag views are derived from the parameter set when the drag info is created.
            this.TagViews = ParmSetItem.GetTagViews(psi);
            this.ParmSet = psi;
        }

        /// <summary>
        /// This overload leaves ParmSet null, so readers must handle a drag that has tag views but
        /// no set.
        /// </summary>
        public DataVisMeterViewDragDropInfo(DataVisMeterView dvmv, List<TagView> tagViews)
        {
            this.MeterView = dvmv;
            this.TagViews = tagViews;
        }

        public DataVisMeterView MeterView { get; set; }
        public ParmSetItem ParmSet { get; set; }
        public List<TagView> TagViews { get; set; }
    }
}
