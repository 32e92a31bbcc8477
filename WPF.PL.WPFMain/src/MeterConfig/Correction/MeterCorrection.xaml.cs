/*
 * Backs a WPF meter-correction panel whose controls edit parameter items held in a
 * TabViewParameters data context. On Loaded, the Init methods read stored parameter values into
 * the combo box and radio buttons, show or collapse panels, and subscribe to gas-composition and
 * pressure/temperature-mode change events. Later user actions write values back into the same
 * parameter items: linearization mode, sorted or copied linearization tables, and
 * density/viscosity mode. In static table mode, density and viscosity are computed from pressure,
 * temperature and the gas composition, then stored in the DensityStatic and ViscosityStatic items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MidafenSkidFlow = Midafen.SkidFlow.SkidFlow;
using PrireRia;
using PrireRia.Meters;
using PrireRia.ISS;
using PrireRia.Parm;
using PrireRia.Utils;
using System.Windows.Threading;

namespace WPF.PL.WPFMain.Windows.Main.MeterConfig.Correction
{
    /// <summary>
    /// Interaction logic for MeterCorrection.xaml
    /// </summary>
    public partial class MeterCorrection : UserControl
    {
        /// <summary>
        /// Looked up in the constructor and used to format the Q column headers of the
        /// linearization tables.
        /// </summary>
        private LanguageManagerEx mLanguage = null;
        /// <summary>
        /// True until the first linearization selection change has written its values, so that the
        /// write made during loading is not flagged as a user edit.
        /// </summary>
        public bool linearload;
        /// <summary>
        /// True until the first density/viscosity Checked event, so that the mode set while loading
        /// does not mark DensViscMode as changed.
        /// </summary>
        public bool densviscload;
        /// <summary>
        /// Must be assigned by the owner before PressureTempMode raises PropertyChanged, because
        /// Tempmode_PropertyChanged queues its work on it.
        /// </summary>
        public Dispatcher meterconfigdispatcher;

        private Preferences Preferences { get; set; }
        private string MeterUnits { get; set; }
        private Boolean Version28 { get; set; }

        public MeterCorrection()
        {
            linearload = true;
            densviscload = true;
            // FindResource runs before InitializeComponent, so "LangNew" must resolve from
            // resources above this control; WPF throws if the key cannot be found.
            mLanguage = this.FindResource("LangNew") as LanguageManagerEx;
            InitializeComponent();
        }

        private void LinearizationComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 0 turns linearization off, 1 selects the table form and 2 the polynomial form.
            // For -1 (no selection) no case matches and both parameters receive empty strings.
            int selectitem = LinearizationComboBox.SelectedIndex;
            String itemValue = String.Empty;
            String modeValue = String.Empty;
            switch (selectitem)
            {
                case 0:
                    itemValue = "MODE_T_OFF_LR";
                    modeValue = "LIN_MODE_T_LINEAR_LR";
                    LinearizationTable.Visibility = Visibility.Collapsed;
                    BiDirectionalParmItem.Visibility = Visibility.Collapsed;
                    lineartablefwdbuttons.Visibility = Visibility.Collapsed;
                    lineartablerevbuttons.Visibility = Visibility.Collapsed;
                    break;
                case 1:
                    itemValue = "MODE_T_ON_LR";
                    modeValue = "LIN_MODE_T_LINEAR_LR";
                    LinearizationTable.Visibility = Visibility.Visible;
                    LinearizationFwdView.Visibility = Visibility.Visible;
                    LinearizationFwdButton.Visibility = Visibility.Visible;
                    LinearizationPolyFwd.Visibility = Visibility.Collapsed;
                    LinearizationRevView.Visibility = Visibility.Visible;
                    LinearizationRevButton.Visibility = Visibility.Visible;
                    LinearizationPolyRev.Visibility = Visibility.Collapsed;
                    BiDirectionalParmItem.Visibility = Visibility.Visible;
                    lineartablefwdbuttons.Visibility = Visibility.Visible;
                    lineartablerevbuttons.Visibility = Visibility.Visible;
                    break;
                case 2:
                    itemValue = "MODE_T_ON_LR";
                    modeValue = "LIN_MODE_T_POLY_LR";
                    LinearizationTable.Visibility = Visibility.Visible;
                    LinearizationFwdView.Visibility = Visibility.Collapsed;
                    LinearizationFwdButton.Visibility = Visibility.Collapsed;
                    LinearizationPolyFwd.Visibility = Visibility.Visible;
                    LinearizationRevView.Visibility = Visibility.Collapsed;
                    LinearizationRevButton.Visibility = Visibility.Collapsed;
                    LinearizationPolyRev.Visibility = Visibility.Visible;
                    BiDirectionalParmItem.Visibility = Visibility.Visible;
                    lineartablefwdbuttons.Visibility = Visibility.Collapsed;
                    lineartablerevbuttons.Visibility = Visibility.Collapsed;
                    break;
            }
            TabViewParameters tabvp = this.DataContext as TabViewParameters;
            if (tabvp != null && tabvp.ParameterItems.ContainsKey("LinearizationOnOff") && tabvp.ParameterItems.ContainsKey("LinearizationMode"))
            {
                tabvp.ParameterItems["LinearizationOnOff"].UserVal = itemValue;
                tabvp.ParameterItems["LinearizationMode"].UserVal = modeValue;
                // The first call comes from InitLinearization setting SelectedIndex; its write
                // copies the stored state back, so the changed flags are cleared and the flag
                // drops. Later selections stay marked as changed.
                if (linearload)
                {
                    tabvp.ParameterItems["LinearizationOnOff"].ValueChanged = false;
                    tabvp.ParameterItems["LinearizationMode"].ValueChanged = false;
                    linearload = false;
                }
            }
        }

        private void ForwardLinearization_Click(object sender, RoutedEventArgs e)
        {
            TabViewParameters tabvp = this.DataContext as TabViewParameters;
            if (tabvp != null)
            {
                SortTable(tabvp.LinearizatonForward);
            }
        }

        /// <summary>
        /// Sorts a linearization table in place by the UserVal of Item2, moving each row's Item3
        /// with it. Leading rows whose Val is zero keep their places; later zero rows are dropped
        /// and refilled as "0" at the end. Example: Vals 0,0,5,0,3 become 0,0,3,5,0.
        /// </summary>
        private void SortTable(List<Tuple<int, ParmItem, ParmItem>> table)
        {
            List<Tuple<int, string, string>> ordertable = new List<Tuple<int, string, string>>();
            int zerocounter = 0;
            bool findnonzero = false;
            for (int i = 0; i < table.Count; i++)
            {
                double val = Convert.ToDouble(table[i].Item2.Val);
                // Zero rows that follow the first non-zero row match neither branch and are left
                // out of ordertable.
                if (val == 0 && !findnonzero)
                {
                    zerocounter++;
                }
                else if(val != 0)
                {
                    findnonzero = true;
                    ordertable.Add(new Tuple<int, string, string>(table[i].Item1, table[i].Item2.UserVal, table[i].Item3.UserVal));
                }
            }
            List<Tuple<int, string, string>> sortedorder = ordertable.OrderBy(data => Convert.ToDouble(data.Item2)).ToList();
            int firstzerocount = zerocounter;
            for (int i = 0; i < table.Count; i++)
            {
                if (zerocounter != 0)
                {
                    zerocounter--;
                }
                else
                {
                    // Offsetting by the leading-zero count puts the smallest sorted value on the
                    // first row after the preserved zeros.
                    int sortindex = i - firstzerocount;
                    if (sortedorder.Count > sortindex)
                    {
                        table[i].Item2.UserVal = sortedorder[sortindex].Item2;
                        table[i].Item3.UserVal = sortedorder[sortindex].Item3;
                    }
                    else
                    {
                        // Positions past the sorted entries are the slots freed by dropped zero
                        // rows, and are reset to "0".
                        table[i].Item2.UserVal = "0";
                        table[i].Item3.UserVal = "0";
                    }
                }
            }
        }

        private void ReverseLinearization_Click(object sender, RoutedEventArgs e)
        {
            TabViewParameters tabvp = this.DataContext as TabViewParameters;
            if (tabvp != null)
            {
                SortTable(tabvp.LinearizationReverse);
            }
        }

        private void Correction_Loaded(object sender, RoutedEventArgs e)
        {
            // Gas composition is set up before the steps that change radio buttons and the combo
            // box, since their handlers can read CorrectionGasComp and its Preferences.
            InitGasComp();
            InitPressureTempeture();
            InitDensityViscosity();
            InitLinearization();
            InitParmItemsPropertyChanged();
            InitStackPanelVisibility();
        }

        private void InitStackPanelVisibility()
        {
            StackPanelVisibility("KGeomInputA", kgeomInputApanel);
            StackPanelVisibility("KGeomInputB", kgeomInputBpanel);
            StackPanelVisibility("KGeomInputC", kgeomInputCpanel);
            StackPanelVisibility("KGeomInputD", kgeomInputDpanel);
            StackPanelVisibility("KGeomInput", kgeomInputpanel);
            StackPanelVisibility("KGeomStatus", kgeomStatuspanel);
            StackPanelVisibility("LowPressMode", lowpresmodepanel);
        }

        /// <summary>
        /// Shows the panel only when the named parameter exists in the data context; if the data
        /// context is not a TabViewParameters the panel is left as it is.
        /// </summary>
        private void StackPanelVisibility(string parmname,  StackPanel stackPanel)
        {
            TabViewParameters tabvp = this.DataContext as TabViewParameters;
            if (tabvp != null)
            {
                if (!tabvp.ParameterItems.ContainsKey(parmname))
                {
                    stackPanel.Visibility = Visibility.Collapsed;
                    return;
                }
                else
                {
                    stackPanel.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Raises a change notification named "Dr" on each listed item that exists, so bindings on
        /// those items re-read after loading.
        /// </summary>
        private void InitParmItemsPropertyChanged()
        {
            SetupNotifyPropertyChanged("DensViscPressure", "Dr");
            SetupNotifyPropertyChanged("DensViscTemp", "Dr");
            SetupNotifyPropertyChanged("DensViscDensity", "Dr");
            SetupNotifyPropertyChanged("DensViscViscosity", "Dr");
            SetupNotifyPropertyChanged("DensViscStatus", "Dr");
            SetupNotifyPropertyChanged("KGeomInputA", "Dr");
            SetupNotifyPropertyChanged("KGeomInputB", "Dr");
            SetupNotifyPropertyChanged("KGeomInputC", "Dr");
            SetupNotifyPropertyChanged("KGeomInputD", "Dr");
            SetupNotifyPropertyChanged("KGeomInput", "Dr");
            SetupNotifyPropertyChanged("KGeomStatus", "Dr");
        }

        private void SetupNotifyPropertyChanged(string name, string valuename)
        {
            TabViewParameters tabvp = this.DataContext as TabViewParameters;
            if (tabvp != null && tabvp.ParameterItems.ContainsKey(name))
            {
                tabvp.ParameterItems[name].NotifyPropertyChanged(valuename);
            }
        }

        private void InitDensityViscosity()
        {
            TabViewParameters tabvp = this.DataContext as TabViewParameters;
            if (tabvp != null)
            {
                if (tabvp.ParameterItems.ContainsKey("DensViscMode"))
                {
                    ParmItem densviscmodeitem = tabvp.ParameterItems["DensViscMode"];
                    if (densviscmodeitem != null)
                    {
                        // Both numeric and named forms of the mode are accepted; any other value
                        // leaves both radio buttons as they were.
                        var mode = densviscmodeitem.Val;
                        switch (mode)
                        {
                            case "0":
                            case "MODE_T_STATIC_LR":
                                DensViscStaticRadioButton.IsChecked = true;
                                break;
                            case "1":
                            case "MODE_T_LIVE_LR":
                                DensViscLiveRadioButton.IsChecked = true;
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }

        private void InitLinearization()
        {
            TabViewParameters tabvp = this.DataContext as TabViewParameters;
            if (tabvp != null)
            {
                // Stays -1, so the combo box has no selection, unless the stored on/off and mode
                // values match a known pair: OFF gives 0, ON with LINEAR gives 1, ON with POLY
                // gives 2.
                int selectedindex = -1;
                if (tabvp.ParameterItems.ContainsKey("LinearizationOnOff") && tabvp.ParameterItems.ContainsKey("LinearizationMode"))
                {
                    ParmItem onoffitem = tabvp.ParameterItems["LinearizationOnOff"];
                    if (onoffitem != null)
                    {
                        ParmItem modeitem = tabvp.ParameterItems["LinearizationMode"];
                        if (modeitem != null)
                        {
                            var mode = onoffitem.Val;
                            switch (mode)
                            {
                                case "MODE_T_OFF_LR":
                                    selectedindex = 0;
                                    break;
                                case "MODE_T_ON_LR":
                                    var modeval = modeitem.Val;
                                    switch (modeval)
                                    {
                                        case "LIN_MODE_T_LINEAR_LR":
                                            selectedindex = 1;
                                            break;
                                        case "LIN_MODE_T_POLY_LR":
                                            selectedindex = 2;
                                            break;
                                        default:
                                            break;
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
                // Setting the index raises LinearizationComboBox_SelectionChanged whenever it
                // differs from the current one, which writes the values back and sets panel
                // visibility.
                LinearizationComboBox.SelectedIndex = selectedindex;
                if (tabvp.LinearizatonForward != null && tabvp.LinearizatonForward.Count > 0)
                {
                    // Both table headers use the unit of the first forward row, so the reverse
                    // table is labelled with the forward unit.
                    var Qunit = Utils.GetRealUnitName(tabvp.LinearizatonForward[0].Item2, false);
                    linearrevqheader.Content = mLanguage.FormatText("Q", Qunit);
                    linearfwdqheader.Content = mLanguage.FormatText("Q", Qunit);
                }
            }
        }

        private void InitGasComp()
        {
            TabViewParameters tabvp = this.DataContext as TabViewParameters;
            if (tabvp != null)
            {
                Preferences = tabvp.Preferences;
                MeterUnits = tabvp.MeterUnits;
                // Detaching before attaching keeps one subscription when Loaded runs more than
                // once, which WPF allows when a control is reloaded.
                CorrectionGasComp.GasCompositionUpdated -= CorrectionGasComp_GasCompositionUpdated;
                List<Tuple<string, ParmItem, ParmItem>> gascompParms = tabvp.GasComp;
                // Preferences must be handed over before InitGasComp fills the control.
                CorrectionGasComp.Preferences = this.Preferences;
                CorrectionGasComp.InitGasComp(gascompParms);
                CorrectionGasComp.GasCompositionUpdated += CorrectionGasComp_GasCompositionUpdated;
            }
        }

        /// <summary>
        /// Runs for every gas composition change; CalculateDensityViscosity only recalculates while
        /// the table radio button is checked.
        /// </summary>
        public void CorrectionGasComp_GasCompositionUpdated()
        {
            CalculateDensityViscosity();
        }

        private void DensViscStaticRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            TabViewParameters tabvp = this.DataContext as TabViewParameters;
            if (tabvp != null)
            {
                if (tabvp.ParameterItems.ContainsKey("DensViscMode"))
                {
                    ParmItem dosviscmodeitem = tabvp.ParameterItems["DensViscMode"];
                    if (dosviscmodeitem != null)
                    {
                        // Reads the live button rather than the sender, so the same logic serves
                        // whichever button changed.
                        if (DensViscLiveRadioButton.IsChecked == true)
                        {
                            dosviscmodeitem.Val = "MODE_T_LIVE_LR";
                            // During loading the mode is written without being flagged; after the
                            // first event every change marks DensViscMode as changed.
                            if (!densviscload)
                            {
                                dosviscmodeitem.ValueChanged = true;
                                densviscload = false;
                            }
                        }
                        else
                        {
                            dosviscmodeitem.Val = "MODE_T_STATIC_LR";
                            if (!densviscload)
                            {
                                dosviscmodeitem.ValueChanged = true;
                                densviscload = false;
                            }
                        }
                    }
                }
                if (densviscload)
                {
                    densviscload = false;
                }

                // Runs whether or not the mode item exists, so panel visibility always follows the
                // radio buttons.
                UpdatedDensityViscosity();
            }
        }

        /// <summary>
        /// Keeps panels in step when the static button loses its check.
        /// </summary>
        private void DensViscStaticRadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
            UpdatedDensityViscosity();
        }

        private void InitPressureTempeture()
        {
            TabViewParameters tabvp = this.DataContext as TabViewParameters;
            if (tabvp != null)
            {
                //Insures that the correct visibility for the items on the GUI is turned on as it seems that the event handler is not called to set the Visibility of an element.
                SetupPressureTemperatureTextBoxs();

                if (tabvp.ParameterItems.ContainsKey("PressureTempMode"))
                {
                    ParmItem gasTempmode = tabvp.ParameterItems["PressureTempMode"];
                    // Removing before adding avoids a second handler on the same item if Loaded
                    // fires again.
                    gasTempmode.PropertyChanged -= Tempmode_PropertyChanged;
                    gasTempmode.PropertyChanged += Tempmode_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Only the two named modes change visibility; any other value leaves all four panels as
        /// they are.
        /// </summary>
        private void SetupPressureTemperatureTextBoxs()
        {
            TabViewParameters tabvp = this.DataContext as TabViewParameters;
            if (tabvp != null && tabvp.ParameterItems.ContainsKey("PressureTempMode"))
            {
                ParmItem gasTempmode = tabvp.ParameterItems["PressureTempMode"];
                if (gasTempmode != null)
                {
                    var tempmode = gasTempmode.Val;
                    switch (tempmode)
                    {
                        case "MODE_T_STATIC_LR":
                            livepressurestackpanel.Visibility = Visibility.Collapsed;
                            livetempstackpanel.Visibility = Visibility.Collapsed;
                            staticpressurestackpanel.Visibility = Visibility.Visible;
                            statictempstackpanel.Visibility = Visibility.Visible;
                            break;
                        case "MODE_T_LIVE_LR":
                            livepressurestackpanel.Visibility = Visibility.Visible;
                            livetempstackpanel.Visibility = Visibility.Visible;
                            staticpressurestackpanel.Visibility = Visibility.Collapsed;
                            statictempstackpanel.Visibility = Visibility.Collapsed;
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        public void Tempmode_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // BeginInvoke queues the update on meterconfigdispatcher and returns at once, so the
            // panels change after the handler exits.
            meterconfigdispatcher.BeginInvoke(new Action(() =>
            {
                SetupPressureTemperatureTextBoxs();
            }));
        }

        /// <summary>
        /// Live mode shows the live panels and disables the static inputs and gas composition.
        /// Otherwise static inputs are shown and enabled, and gas composition is enabled and
        /// recalculated only when the table radio button is checked.
        /// </summary>
        private void UpdatedDensityViscosity()
        {
            if (DensViscLiveRadioButton.IsChecked == true)
            {
                CorrectionGasComp.IsEnabled = false;
                staticdensitystackpanel.Visibility = Visibility.Collapsed;
                staticviscositystackpanel.Visibility = Visibility.Collapsed;
                livedensitystackpanel.Visibility = Visibility.Visible;
                liveviscositystackpanel.Visibility = Visibility.Visible;
                densitystatic.IsEnabled = false;
                viscstatic.IsEnabled = false;
            }
            else
            {
                staticdensitystackpanel.Visibility = Visibility.Visible;
                staticviscositystackpanel.Visibility = Visibility.Visible;
                livedensitystackpanel.Visibility = Visibility.Collapsed;
                liveviscositystackpanel.Visibility = Visibility.Collapsed;
                densitystatic.IsEnabled = true;
                viscstatic.IsEnabled = true;
                if (DensViscTableRadioButton.IsChecked == true)
                {
                    CorrectionGasComp.IsEnabled = true;
                    CalculateDensityViscosity();
                }
                else
                {
                    CorrectionGasComp.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Returns the live reading when PressureTempMode is live, else the static parameter
        /// converted by ConvertFromMeterToMetricValue. Returns 0.0 when the data context is not a
        /// TabViewParameters or the text does not parse.
        /// </summary>
        private double GetPTValue(string livename, string staticname)
        {
            double value = 0.0;
            TabViewParameters tabvp = this.DataContext as TabViewParameters;
            if (tabvp != null)
            {
                if (tabvp.ParameterItems["PressureTempMode"].Val == "MODE_T_LIVE_LR")
                {
                    WPFIssTag livevalue = tabvp.LiveValues[livename];
                    String tagunit = livevalue.Unit;
                    double outdouble;
                    if (double.TryParse(livevalue.Value.ToString(), out outdouble))
                    {
                        value = outdouble;
                    }
                }
                else
                {
                    var parmitem = tabvp.ParameterItems[staticname];
                    string tagUn = parmitem.Un;
                    // A unit of "UnPhDefault" is resolved through UnitDefaultValues, keyed by the
                    // item's Ph value, before conversion.
                    if (tagUn == "UnPhDefault")
                        tagUn = (string)tabvp.UnitDefaultValues[parmitem.Ph];
                    double outDouble;
                    if (double.TryParse(parmitem.Val.ToString(), out outDouble))
                    {
                        value = ConversionFactors.ConvertFromMeterToMetricValue(outDouble, tagUn,
                            tabvp.Preferences, false, tabvp.Version28,
                            parmitem.Ph);
                    }
                }
            }
            return value;
        }

        public void CalculateDensityViscosity()
        {
            // Does nothing unless the table radio button is checked; the data context is cast
            // directly here, so it must be a TabViewParameters holding both static items.
            if (DensViscTableRadioButton.IsChecked == true)
            {
                ParmItem staticdensity = (this.DataContext as TabViewParameters).ParameterItems["DensityStatic"];
                ParmItem staticviscosity = (this.DataContext as TabViewParameters).ParameterItems["ViscosityStatic"];
                // NotifyUpdate is set before the new values are written, and both items are marked
                // changed afterwards.
                staticdensity.NotifyUpdate = true;
                staticviscosity.NotifyUpdate = true;
                double pressure = GetPTValue("LivePressure", "StaticPressure");
                double temperature = GetPTValue("LiveTemperature", "StaticTemp");
                double pressurepsi = pressure;
                double tempdeg = temperature;

                double[] gascomp = CalcGasComp(CorrectionGasComp.GasComposition);
                double density = this.CalcDensity(pressurepsi, tempdeg, gascomp);
                // Viscosity takes the temperature plus 273.15 and the density just computed, so
                // density must be calculated first.
                double viscosity = this.CalcViscosity(tempdeg + 273.15, density, gascomp);
                staticdensity.Val = density.ToString();
                staticdensity.ValueChanged = true;
                staticviscosity.Val = viscosity.ToString();
                staticviscosity.ValueChanged = true;
            }
        }

        /// <summary>
        /// Converts each component's MolPercent to a fraction in GasComponentNames order, for
        /// example 85 becomes 0.85. CalcViscosity reads the result in step with its table, four
        /// entries per component in that same order.
        /// </summary>
        public double[] CalcGasComp(EvdeNia.ColGasComposition gasComposition)
        {
            var gasnames = gasComposition.GasComponentNames;
            double[] returnValues = new double[gasComposition.Count];
            for (int i = 0; i < gasComposition.Count; i++)
            {
                returnValues[i] = (gasComposition.Item(gasnames[i]).MolPercent) * .01;
            }
            return returnValues;
        }

        /// <summary>
        /// Delegates to CalculateDensity from the aliased SkidFlow type with the same arguments.
        /// </summary>
        public double CalcDensity(double pressure, double temperature, double[] inGasComp)
        {
            return MidafenSkidFlow.CalculateDensity(pressure, temperature, inGasComp);
        }

        public double CalcViscosity(double temperature, double density, double[] inGasComp)
        {
            double FT = 0;

            double criticalTemperature = 0.0;
            double criticalPressure = 0.0;
            double criticalCompressibility = 0.0;
            double molarMass = 0.0;

            double dens = density;
            double T = temperature;

            // Read in groups of four per component: the entries at offsets 0, 1, 2 and 3 feed
            // criticalTemperature, criticalPressure, criticalCompressibility and molarMass
            // respectively.
            double[] param = new double[] { 190.61, 46.0, 0.288, 16.043, 126.22, 33.94, 0.29, 28.013, 304.22, 73.77, 0.274, 44.01, 305.39, 48.84, 0.285, 30.069, 369.78, 42.46, 0.281, 44.096, 647.28, 220.49, 0.229, 18.015, 373.22, 87.51, 0.284, 34.08, 33.22, 12.97, 0.305, 2.0159, 132.89, 34.96, 0.295, 28.01, 154.61, 50.46, 0.288, 31.999, 408.11, 36.48, 0.283, 58.12, 425.22, 38.0, 0.274, 58.12, 460.39, 33.85, 0.271, 72.15, 469.61, 33.74, 0.262, 72.15, 507.39, 29.69, 0.26, 86.18, 540.22, 27.36, 0.263, 100.21, 568.78, 24.83, 0.259, 114.23, 594.61, 23.1, 0.26, 128.2, 617.61, 21.08, 0.247, 142.29, 5.19, 2.27, 0.301, 4.003, 150.78, 48.74, 0.291, 39.948 };

            // Each mixture property is the fraction-weighted sum over components. With a fraction
            // of 1.0 on the first component the sums equal the first group, 190.61, 46.0, 0.288
            // and 16.043. If all fractions are zero, later divisions give values that are not
            // finite numbers.
            for (int i = 0; i < inGasComp.Length; i++)
            {
                criticalTemperature += inGasComp[i] * param[(4 * i)];
                criticalPressure += inGasComp[i] * param[4 * i + 1];
                criticalCompressibility += inGasComp[i] * param[4 * i + 2];
                molarMass += inGasComp[i] * param[4 * i + 3];
            }

            // With the single-component example above, rhoc =
            // 100*46.0*16.043/(0.288*190.61*8.314472) ≈ 161.7, and rhor is the density divided by
            // that.
            double rhoc = 100 * criticalPressure * molarMass / (criticalCompressibility * criticalTemperature * 8.314472);
            double rhor = dens / rhoc;
            double TR = T / criticalTemperature;
            double rhor2 = rhor * rhor;
            double rhor3 = rhor2 * rhor;
            double rhor4 = rhor3 * rhor;

            // S is a fourth-power polynomial in rhor; at rhor = 0 it equals 1.023^4, so (S - 1.0)
            // in the result does not fall to zero there.
            double S = Math.Pow(1.023 + 0.23364 * rhor + 0.58533 * rhor2 - 0.40758 * rhor3 + 0.093324 * rhor4, 4.0);
            double xi = Math.Pow(criticalTemperature, 1.0 / 6.0) / (Math.Sqrt(molarMass) * Math.Pow(criticalPressure, 2.0 / 3.0));

            // The exponent on TR changes at TR = 1. For example, 300 divided by 190.61 gives TR ≈
            // 1.574, which takes the second branch.
            if (TR <= 1.0)
            {
                FT = 0.00035 * Math.Pow(TR, 0.965) / xi;
            }
            else
            {
                FT = 0.00035 * Math.Pow(TR, 0.71 + 0.29 / TR) / xi;
            }

            // Adds the density term (S - 1)/xi scaled by 0.1E-3 to FT, then multiplies the sum by
            // 0.001.
            return (FT + (S - 1.0) / xi * 0.1E-3) * 0.001;
        }

        private void CopyTable_Click(object sender, RoutedEventArgs e)
        {
            // The source button is chosen by its Name; any other button name, or a sender that is
            // not a Button, copies nothing.
            Button bt = sender as Button;
            if (bt != null)
            {
                if (bt.Name == "copytoreartable")
                {
                    CopyToOtherTable(((TabViewParameters)this.DataContext).LinearizatonForward, ((TabViewParameters)this.DataContext).LinearizationReverse);
                }
                else if (bt.Name == "copytoforwardtable")
                {
                    CopyToOtherTable(((TabViewParameters)this.DataContext).LinearizationReverse, ((TabViewParameters)this.DataContext).LinearizatonForward);
                }
            }
        }

        /// <summary>
        /// Copies only UserVal of both columns, row by row, over the length of the source table, so
        /// the target must have at least as many rows.
        /// </summary>
        private void CopyToOtherTable(List<Tuple<int, ParmItem, ParmItem>> copyfrom, List<Tuple<int, ParmItem, ParmItem>> copyto)
        {
            for (int i = 0; i < copyfrom.Count; i++)
            {
                copyto[i].Item2.UserVal = copyfrom[i].Item2.UserVal;
                copyto[i].Item3.UserVal = copyfrom[i].Item3.UserVal;
            }
        }
    }
}
