/*
 * Shows averaged live meter readings and builds the rows of a grid panel, and lets the user export
 * the averaged span of the meter's log to CSV. Init(SonicMeter, SubMeter) creates one accumulator
 * per tracked tag in a shared Hashtable. Each later UpdateAccumulators call adds one sample to
 * every accumulator and re-raises the Pressure binding, which refreshes the pressure text and the
 * label colours. The MeasVLine accumulator is the reference for "window full". It hides the
 * averaging status panel and enables the Save Summary command, whose handler exports the log
 * between that accumulator's first and last stored times.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Threading;

using PrireRia;
using PrireRia.ISS;
using PrireRia.Parm;
using PrireRia.Utils;
using PrireRia.Meters;
using PrireRia.UserControls;
using EvdeNia;
using WPF.PL.WPFMain.CustomControls;


using System.Windows.Media.Animation;
using Midafen.Languages;
using WPF.PL.WPFMain.Windows.Main.DataLogging;



namespace WPF.PL.WPFMain.Windows.Main.DataVisualization
{
    public partial class DataVisHomeScreenTextDisplay : UserControl, INotifyPropertyChanged
    {        
        /// <summary>
        /// Next free row of grdPSIRows, starting at 0. Every Add*Row method places its content here
        /// and then increments it, so rows stack in call order.
        /// </summary>
        private int mNextRow;
        private LanguageManager mLanguage;
        /// <summary>
        /// Backing field for Averages; it stays at its last positive value because non-positive
        /// input is ignored.
        /// </summary>
        private int _averages;


        public int RowSize { get; set; }
        /// <summary>
        /// Column width handed to every visualizer created by the row methods.
        /// </summary>
        public int ColSize { get; set; }
        public WPFIssTag InternalTempTag { get; set; }
       

        public String Pressure
        {
            // Reached through the binding made in ManuallyUpdateLabels and re-read each time
            // UpdateAccumulators raises PropertyChanged("Pressure"). It writes the formatted
            // average straight into the label's Text, e.g. 1.234567 becomes "1.23457" with at most
            // five decimals.
            get
            {
                if (SubMeter == null || Accumulators == null)
                {
                    return String.Empty;
                }
                int ionum = SubMeter.ionumber;
                                
                double pressure = 0;
                double pressureavg = ((WPFIssTagAccumulator)Accumulators["MeasPressure"]).Average;

                String DispVal = String.Format("{0:0.#####}", pressureavg);
                this.measPressureLabelUnit.Text = DispVal;


                // The pT mode colours both the pressure and temperature labels. Symbolic and
                // numeric forms map to the same colour, and any other value leaves the current
                // colours unchanged.
                switch (((ParmItem)Meter.ParmTreeManager.Listofparmitems["DensVisc$I01$Parameter$pT_Mode"]).Val)
                {
                    case "MODE_T_STATIC_LR":
                    case "0":
                        measPressureLabelUnit.UCLabelValue.Foreground = Utils.defaultBrush;
                        measTemperatureLabelUnit.UCLabelValue.Foreground = Utils.defaultBrush;
                        break;

                    case "MODE_T_LIVE_LR":
                    case "1":
                        measPressureLabelUnit.UCLabelValue.Foreground = Utils.changedBrush;
                        measTemperatureLabelUnit.UCLabelValue.Foreground = Utils.changedBrush;
                        break;

                    case "2":
                        measPressureLabelUnit.UCLabelValue.Foreground = Brushes.Red;
                        measTemperatureLabelUnit.UCLabelValue.Foreground = Brushes.Red;
                        break;
                }
                return DispVal;
            }
        }

        /// <summary>
        /// Bound two-way to txtAverages, so typing a number sets the averaging window length. For
        /// example, entering 10 sets MaxValues to 10 on every accumulator.
        /// </summary>
        public int Averages
        {
            get { return _averages; }
            set
            {
                // Zero, negative and unparsable input never reach this point, so the previous
                // window stays in force.
                if (value > 0)
                {
                    _averages = value;
                    SetAccumulatorsMaxValues(_averages);

                    if (Accumulators != null)
                    {
                        WPFIssTagAccumulator acc = (WPFIssTagAccumulator)Accumulators["MeasVLine"];

                        // The status panel is shown again only when the new window is not yet full
                        // and the panel is currently hidden. Raising the count from 5 to 10 after
                        // 5 samples shows it; lowering it to 3 does not.
                        if ((acc.NumValuesAccumulated < acc.MaxValues) &&
                            spnlAveragStatus.Visibility == Visibility.Hidden)
                        {
                            Utils.Fade(this, spnlAveragStatus, false, 200, Visibility.Collapsed);
                            spnlAveragStatus.Visibility = Visibility.Visible;
                        }
                    }
                }
            }
        }

        public SonicMeter Meter { get; private set; }
        public SubMeter SubMeter { get; private set; }
        public Hashtable Accumulators { get; private set; }
        public WPFIssTagList Tags { get; private set; }

        public string MeterTypeName { get; set; }
        public int MeterNumPaths { get; set; }
        public Dictionary<string, WPFIssTag> LiveValues { get; set; }

        public string Averaging { get; set; }
        public string Of { get; set; }
        public string Updates { get; set; }
        public static RoutedUICommand CmdSaveSummary = new RoutedUICommand("Save Summary", "CmdSaveSummary", typeof(DataVisHomeScreenTextDisplay));
        /// <summary>
        /// Sets Averages to 1 while Accumulators is still null, so only the backing field changes.
        /// InitAccumulators later creates every accumulator with that window unless the user has
        /// already changed it.
        /// </summary>
        public DataVisHomeScreenTextDisplay()
        {
            InitializeComponent();
            mLanguage = this.FindResource("LangNew") as LanguageManagerEx;

            Averaging = mLanguage.GetText("Averaging");
            Of        = mLanguage.GetText("Of");
            Updates   = mLanguage.GetText("Updatesdots");

            RowSize = 25;
            ColSize = 70;
            Averages = 1;
        }

        /// <summary>
        /// Lighter initialisation that sets only Meter, DataContext and the pressure unit and
        /// binding. It creates no accumulators or live-value dictionary.
        /// </summary>
        public void Init(DataVisMeterView dvmv)
        {
            DataContext = this;

            Meter = dvmv.Meter;
            // Must follow the Meter assignment, because the unit name is read from Meter.
            ManuallyUpdateLabels();

            InternalTempTag = Meter.Tags["TemperatureMeasuredValue"];
        }

        /// <summary>
        /// Full initialisation. Meter must be assigned before InitAccumulators, because that method
        /// reads the pressure and temperature tags through the Meter property rather than through
        /// the parameter.
        /// </summary>
        public void Init(SonicMeter meter, SubMeter submeter)
        {
            DataContext = this;

            Meter = meter;
            SubMeter = submeter;
            LiveValues = new Dictionary<string, WPFIssTag>();

            InternalTempTag = Meter.Tags["TemperatureMeasuredValue"];
            
            InitAccumulators(meter, submeter);
            
            InitTagValues(meter, submeter);
            ManuallyUpdateLabels();
       }

        /// <summary>
        /// Fills LiveValues with tag references keyed by short names. The I0{n} pattern inserts the
        /// submeter's ionumber, so ionumber 2 gives "MeasAppl$I02$Results$VoS_avg$Val". The
        /// DensVisc and NGQIO keys are fixed to instance 1. Dictionary.Add throws on a repeated
        /// key, and Init creates a fresh dictionary each time.
        /// </summary>
        private void InitTagValues(Meter meter, SubMeter submeter)
        {
            MeterTypeName = submeter.PathConfigurations.MeterTypeName;
            MeterNumPaths = submeter.PathConfigurations.GetAllPaths().Length;

            LiveValues.Add("MeasVOS", submeter.LiveValues[String.Format("MeasAppl$I0{0}$Results$VoS_avg$Val", submeter.ionumber)]);
            LiveValues.Add("FwdVolume", submeter.LiveValues[String.Format("MeasAppl$I0{0}$Results$Totalizers$FwdVolume$Val", submeter.ionumber)]);
            LiveValues.Add("RevVolume", submeter.LiveValues[String.Format("MeasAppl$I0{0}$Results$Totalizers$RevVolume$Val", submeter.ionumber)]);
            LiveValues.Add("TDiff", submeter.LiveValues[String.Format("MeasAppl$I0{0}$Results$Totalizers$TDiff$Val", submeter.ionumber)]);
            LiveValues.Add("MeasVLine", submeter.LiveValues[String.Format("MeasAppl$I0{0}$Results$Vline$Val", submeter.ionumber)]);
            LiveValues.Add("MeasTemperature", submeter.LiveValues["DensVisc$I01$Output$T$Val"]);
            LiveValues.Add("TemperatureMeasuredValue", Meter.Tags["NGQIO$I01$IOC$ITempIn$MExp$Val"]);
            LiveValues.Add("MeasQLine", submeter.LiveValues[String.Format("MeasAppl$I0{0}$Results$Qline$Val", submeter.ionumber)]);
            LiveValues.Add("MeasPathPerformance_0", submeter.LiveValues[String.Format("MeasAppl$I0{0}$Results$Performance$Performance_1$Val", submeter.ionumber)]);

        }

        private void ManuallyUpdateLabels()
        {
            // Binding with a path and no source resolves against DataContext, which Init has set
            // to this control. A Pressure property change therefore re-runs the getter.
            measPressureLabelUnit.UnitText = Utils.GetPressureUnitName(Meter);

            Binding measPressureLabelUnitBinding = new Binding("Pressure");
            measPressureLabelUnit.SetBinding(LabelUnit.ValueProperty, measPressureLabelUnitBinding);
        }

        public void invalid()
        {
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Called once per live update. Each accumulator has its own try, so one failing tag is
        /// logged without stopping the rest of the sample.
        /// </summary>
        public void UpdateAccumulators()
        {
            try
            {
                var accList = Utils.HashtableToList<WPFIssTagAccumulator>(Accumulators);             

                foreach (DictionaryEntry kvp in Accumulators)
                {
                    var acc = (WPFIssTagAccumulator)kvp.Value;
                    var tag = acc.Tag;

                    try
                    {
                        acc.AccumulateNextValue();
                    }
                    catch (Exception ex)
                    {
                        Utils.WriteException(ex);
                    }
                }
                // Makes the binding re-read Pressure, which refreshes the pressure text and
                // recolours the labels.
                this.NotifyPropertyChanged("Pressure");
                
                WPFIssTagAccumulator myacc = (WPFIssTagAccumulator)Accumulators["MeasVLine"];

                // With Averages = 10, the tenth call makes MeasVLine full. Fading starts only
                // while the panel is still mostly opaque, which keeps repeated calls from starting
                // the fade again.
                if ((myacc.NumValuesAccumulated >= myacc.MaxValues) &&
                    (spnlAveragStatus.Opacity > 0.5))
                {

                    Utils.Fade(this, spnlAveragStatus, true, 500, Visibility.Hidden);
                }
                
                
                
                // Makes WPF re-query CmdSaveSummary_CanExecute, so the Save button enables as soon
                // as the window fills.
                CommandManager.InvalidateRequerySuggested();
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
            }
        }

        private void SetAccumulatorsMaxValues(int numValues)
        {

            if (Accumulators != null)
            {
                // Applies the same window length to every accumulator, including any added from
                // PSITextVisualizer rows.
                Utils.HashtableToList<WPFIssTagAccumulator>(Accumulators).ForEach(acc => acc.MaxValues = numValues);
            }

        }

        /// <summary>
        /// Builds the shared Hashtable. Keys are the short names that the rest of the control looks
        /// up, and MeasVLine must exist because several methods cast it directly. Pressure and
        /// temperature come from Meter.Tags; the other tags come from the submeter's LiveValues.
        /// </summary>
        private void InitAccumulators(SonicMeter meter, SubMeter submeter)
        {
            Accumulators = new Hashtable();
            Tags = submeter.LiveValues;

            WPFIssTagAccumulator acc = new WPFIssTagAccumulator(Tags[String.Format("MeasAppl$I0{0}$Results$VoS_avg$Val", submeter.ionumber)]
                                                              , "MeasVOS", Averages);
            Accumulators.Add("MeasVOS", acc);

            acc = new WPFIssTagAccumulator(Meter.Tags["DensVisc$I01$Output$p$Val"]
                                                              , "MeasPressure", Averages);
            Accumulators.Add("MeasPressure", acc);

            acc = new WPFIssTagAccumulator(Meter.Tags["DensVisc$I01$Output$T$Val"]
                                                              , "MeasTemperature", Averages);
            Accumulators.Add("MeasTemperature", acc);

            acc = new WPFIssTagAccumulator(Tags[String.Format("MeasAppl$I0{0}$Results$Qline$Val", submeter.ionumber)]
                                                              , "MeasQLine", Averages);
            Accumulators.Add("MeasQLine", acc);

            acc = new WPFIssTagAccumulator(Tags[String.Format("MeasAppl$I0{0}$Results$Vline$Val", submeter.ionumber)]
                                                              , "MeasVLine", Averages);
            Accumulators.Add("MeasVLine", acc);

            // The swirl accumulator is constructed from the meter's TestManagers[1] rather than
            // from a single tag, and it is stored under the key "SwirlAngle".
            acc = new WPFIssSwirlAngleAccumulator_SwirlPaths("SwirlAngle_SwirlPaths", Averages, meter.TestManagers[1]);
            Accumulators.Add("SwirlAngle", acc);



            // Always adds performance and diagnostic accumulators for paths 1 to 8, sixteen
            // entries in all, whatever MeterNumPaths holds.
            for (int i = 1; i <= 8; i++)
            {
                string tagname;
                string accname;

                tagname = String.Format("MeasAppl$I0{0}$Results$Performance$Performance_{1}$Val", submeter.ionumber, i);
                accname = String.Format("MeasPathPerformance_{0}", i);
                acc = new WPFIssTagAccumulator(Tags[tagname], accname, Averages);
                Accumulators.Add(accname, acc);

                tagname = String.Format("MeasAppl$I0{0}$Results$DiagBits$DiagBits_{1}$Val", submeter.ionumber, i);
                accname = String.Format("MeasDiagBits_{0}", i);
                acc = new WPFIssTagAccumulator(Tags[tagname], accname, Averages);
                Accumulators.Add(accname, acc);
            }
        }


        /// <summary>
        /// Merges a row visualizer's accumulators into the shared table, so UpdateAccumulators and
        /// the Averages setter also drive them. Hashtable.Add throws ArgumentException if a name
        /// already exists.
        /// </summary>
        public void AddPSITextVisualizerAccumulators(PSITextVisualizer psitv)
        {
            if (psitv.Accumulators != null)
            {
                psitv.Accumulators.ForEach(acc => Accumulators.Add(acc.Name, acc));
            }
        }

        /// <summary>
        /// Adds a header row of plain labels spanning columns 1 to 6, with nothing in column 0.
        /// </summary>
        public void AddLabelRow(List<string> lables)
        {
            PSITextVisualizer psitv;

            psitv = new PSITextVisualizer();
            psitv.Init(lables, Orientation.Horizontal, ColSize);
            psitv.SetValue(Grid.RowProperty, mNextRow++);
            psitv.SetValue(Grid.ColumnProperty, 1);
            psitv.SetValue(Grid.ColumnSpanProperty, 6);
            AddPSITextVisualizerAccumulators(psitv);

            grdPSIRows.Children.Add(psitv);
        }

        public void AddLabelRow(ParmSetItem psiParent)
        {
            PSITextVisualizer psitv;

            psitv = new PSITextVisualizer();
            psitv.Init(psiParent, Orientation.Horizontal, ColSize, true, true, null);
            psitv.SetValue(Grid.RowProperty, mNextRow++);
            psitv.SetValue(Grid.ColumnProperty, 1);
            psitv.SetValue(Grid.ColumnSpanProperty, 6);
            AddPSITextVisualizerAccumulators(psitv);

            grdPSIRows.Children.Add(psitv);
        }

        /// <summary>
        /// Shared placement for labelled rows. The bold caption goes into column 0 of the current
        /// row before mNextRow is incremented, so caption and visualizer share one row. An empty
        /// label leaves column 0 blank.
        /// </summary>
        private void AddPSITV(string label, PSITextVisualizer psitv)
        {
            if (!String.IsNullOrEmpty(label))
            {
                Label l = new Label { Content = label, FontWeight = FontWeights.Bold, Margin = new Thickness(4, 0, 0, 0) };
                l.SetValue(Grid.RowProperty, mNextRow);
                l.SetValue(Grid.ColumnProperty, 0);
                grdPSIRows.Children.Add(l);
            }

            psitv.SetValue(Grid.RowProperty, mNextRow++);
            psitv.SetValue(Grid.ColumnProperty, 1);
            psitv.SetValue(Grid.ColumnSpanProperty, 6);
            AddPSITextVisualizerAccumulators(psitv);
            grdPSIRows.Children.Add(psitv);

        }

        /// <summary>
        /// Uses two consecutive rows for the "A$" and "B$" parameter sets. For example, label
        /// "Gain" produces "Gain A[dB]" and then "Gain B[dB]".
        /// </summary>
        public void AddPSITransducerRow(string label, ParmSetItem psiParent, string stringFormat)
        {
            PSITextVisualizer psitv;

            psitv = new PSITextVisualizer();
            psitv.Init(psiParent, Orientation.Horizontal, ColSize, false, false, stringFormat, "A$");
            AddPSITV(label + " A[dB]", psitv);


            psitv = new PSITextVisualizer();
            psitv.Init(psiParent, Orientation.Horizontal, ColSize, false, false, stringFormat, "B$");
            AddPSITV(label + " B[dB]", psitv);

        }

        public void AddPSIRow(string label, ParmSetItem psiParent, string stringFormat)
        {
            PSITextVisualizer psitv;

            psitv = new PSITextVisualizer();
            psitv.Init(psiParent, Orientation.Horizontal, ColSize, false, false, stringFormat);
            AddPSITV(label, psitv);

        }

        public void AddLiveValueRow(string label, List<WPFIssTag> livevalues, string stringFormat)
        {
            PSITextVisualizer psitv;
            psitv = new PSITextVisualizer();
            AddPSITV(label, psitv);

        }

        /// <summary>
        /// Tag-list rows are not passed to AddPSITextVisualizerAccumulators, so they contribute no
        /// accumulators.
        /// </summary>
        public void AddTagListRow(List<string> labels, List<WPFIssTag> tags, List<int> columnSizes, List<string> stringFormats)
        {

            TagSetTextVisualizer ltsv;

            ltsv = new TagSetTextVisualizer();
            ltsv.Init(labels, tags, Orientation.Horizontal, columnSizes, stringFormats);
            ltsv.SetValue(Grid.RowProperty, mNextRow++);
            ltsv.SetValue(Grid.ColumnProperty, 1);
            ltsv.SetValue(Grid.ColumnSpanProperty, 6);

            grdPSIRows.Children.Add(ltsv);

        }

        /// <summary>
        /// Same row layout as AddPSITV, but the row holds a diagnostics-bit visualizer built from
        /// the meter view and submeter.
        /// </summary>
        public void AddDiagBitsRow(string label, DataVisMeterView dvmv, SubMeter submeter)
        {
            DiagBitsVisualizer dbv;

            if (!String.IsNullOrEmpty(label))
            {
                Label l = new Label { Content = label, FontWeight = FontWeights.Bold, Margin = new Thickness(4, 0, 0, 0) };
                l.SetValue(Grid.RowProperty, mNextRow);
                l.SetValue(Grid.ColumnProperty, 0);
                grdPSIRows.Children.Add(l);
            }

            dbv = new DiagBitsVisualizer();
            dbv.Init(dvmv, submeter, ColSize);
            dbv.SetValue(Grid.RowProperty, mNextRow++);
            dbv.SetValue(Grid.ColumnProperty, 1);
            dbv.SetValue(Grid.ColumnSpanProperty, 6);
            grdPSIRows.Children.Add(dbv);

        }

        private void SaveAveragesToFile()
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Filter = "CSV file (*.csv)|*.csv|All Files (*.*)|*.*||";

            // ShowDialog returns true only when the user confirms a file name; cancelling returns
            // false and nothing is written.
            Nullable<bool> result = dlg.ShowDialog();

            if (result.Value == true)
            {
                WriteCSVValues(dlg.FileName);
            }
        }

        /// <summary>
        /// Relies on MeasVLine being full, as CanExecute ensures. With MaxValues = 10, the export
        /// covers ValueTimes[0] to ValueTimes[9] of this submeter's default log, using a comma
        /// separator.
        /// </summary>
        private void WriteCSVValues(string fileName)
        {
            WPFIssTagAccumulator acc = (WPFIssTagAccumulator)Accumulators["MeasVLine"];
            Meter.DefaultLogs[SubMeter.ionumber].ExportData_CSV(fileName, ',', true, acc.ValueTimes[0], acc.ValueTimes[acc.MaxValues - 1]);
        }

        private void CmdSaveSummary_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // All three conditions must hold: accumulators exist, static tags are fully read, and
            // the averaging window is full. The null test comes first so the cast that follows is
            // not reached without accumulators.
            e.CanExecute = Accumulators != null &&
                           Meter.StaticTagState == PrireRia.Meters.Meter.StaticTagStatus.READ_COMPLETE &&
                           ((WPFIssTagAccumulator)Accumulators["MeasVLine"]).NumValuesAccumulated >= ((WPFIssTagAccumulator)Accumulators["MeasVLine"]).MaxValues;
        }

        private void CmdSaveSummary_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SaveAveragesToFile();
        }


        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The null check skips raising the event when nothing is subscribed.
        /// </summary>
        private void NotifyPropertyChanged(String property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }



    }
}
