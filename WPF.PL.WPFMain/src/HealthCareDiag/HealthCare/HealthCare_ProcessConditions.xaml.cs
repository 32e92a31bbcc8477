/*
 * A WPF user control that takes line and base pressure and temperature as text and, for the gas
 * composition held by the child control mHealthCare_GasComp, computes line compressibility,
 * density and velocity of sound into a results object that serves as its DataContext. Either Init
 * overload must run first: it stores the meter, units and pressure type, fills the text boxes and
 * hands over to Common_Init, which builds a fresh results object, applies meter default values,
 * calculates once and subscribes to composition updates. After that, results are recalculated when
 * an input loses focus or the composition changes, and CalcResults also refreshes unit labels and
 * validation settings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using EvdeNia;
using PrireRia.Utils;
using Midafen.SkidFlow;
using System.Windows.Input;


namespace WPF.PL.WPFMain.Windows.Main.HealthCareDiag.HealthCare
{
    /// <summary>
    /// Interaction logic for HealthCare_ProcessConditions.xaml
    /// </summary>
    public partial class HealthCare_ProcessConditions : UserControl
    {
        /// <summary>
        /// The one results instance shared with the data binding; the two-argument
        /// CalculateSkidFlowResults writes into it in place and returns it, and only Common_Init
        /// replaces it, so it is null until Init runs.
        /// </summary>
        public ProcessConditionsCalcResults mCalcResults;
        /// <summary>
        /// These four strings hold the text that ConvertToUnits last wrote into the boxes, so that
        /// UserControl_Loaded can put it back.
        /// </summary>
        private string tempbasepressure;
        private string tempbasetemperature;
        private string temppressure;
        private string temptemperature;

        public HealthCare_ProcessConditions()
        {
            InitializeComponent();
        }

        public double BasePressure 
        {
            get { return Convert.ToDouble(txtBasePressure.Text); }
        }

        public double BaseTemperature 
        {
            get { return Convert.ToDouble(txtBaseTemperature.Text); }
        }

        public ColGasComposition GasComp
        {
            get { return mHealthCare_GasComp.GasComposition; }
            set { mHealthCare_GasComp.GasComposition = value; }
        }

        public bool IsDataValid
        {
            get;
            set;
        }

        public double Pressure 
        {
            get { return Convert.ToDouble(txtPressure.Text); }
        }

        public string PressureType 
        {
            get;
            set;
        }

        public string TempBasePressure
        {
            get { return tempbasepressure; }
            set { tempbasepressure = value; }
        }

        public string TempBaseTemperature
        {
            get { return tempbasetemperature; }
            set { tempbasetemperature = value; }
        }

        public string TempPressure
        {
            get { return temppressure; }
            set { temppressure = value; }
        }

        public string TempTemperature
        {
            get { return temptemperature; }
            set { temptemperature = value; }
        }
        
        public double Temperature 
        {
            get { return Convert.ToDouble(txtTemperature.Text); }
        }

        public string Units
        {
            get;
            set;
        }

        /// <summary>
        /// Set by Init; the parameterless calculation and the metric label logic read
        /// Meter.Preferences, so calling them before Init throws.
        /// </summary>
        private SonicMeter Meter 
        {
            get;
            set;
        }

        /// <summary>
        /// Both the pressure and temperature text must parse, or nothing is calculated and null is
        /// returned, leaving earlier results in place. Pressure is converted to bara with the
        /// meter's preferences and units, and temperature from °F to °C for US units, so the
        /// calculation always gets the same units. The manual VOS flag and value are then copied
        /// onto the shared results.
        /// </summary>
        public ProcessConditionsCalcResults CalculateSkidFlowResults()
        {
            ProcessConditionsCalcResults oCalcResults = null;
            double testval;

            //Parse check to prevent crash when users are typing in the fields
            if((double.TryParse(txtPressure.Text, out testval)) && (double.TryParse(txtTemperature.Text, out testval))) 
            {
                double dPres = ConversionFactors.ConvertPreferencePressureToBara(Convert.ToDouble(txtPressure.Text), Meter.Preferences, Meter.Units);
                double dTemp = Convert.ToDouble(txtTemperature.Text);
                if (Units == Utils.UnitsUS)
                    dTemp = ConversionFactors.ConvertFtoC(dTemp);
                oCalcResults = CalculateSkidFlowResults(dPres, dTemp);
            }

            // Null here means an input did not parse, so the manual VOS settings are not touched.
            if (oCalcResults == null)
                return oCalcResults;

            // IsChecked is a nullable bool, so an indeterminate state counts as off.
            if(ManualVOSOn.IsChecked == true)
            {
                oCalcResults.ManualVOSOnOff = true;
                // If the manual text does not parse, the flag is still set but ManualVOS keeps its
                // earlier value.
                if (double.TryParse(txtManualVOS.Text, out testval))
                {
                    oCalcResults.ManualVOS = Convert.ToDouble(txtManualVOS.Text);
                }
            }
            else
            {
                oCalcResults.ManualVOSOnOff = false;
            }
            return oCalcResults;
        }

        /// <summary>
        /// Expects pressure in bara and temperature in °C. Results are written only when a
        /// composition exists and GetAdjustedGasComp returns an array; otherwise the shared object
        /// comes back unchanged with its previous values. Each value is rounded to six places, e.g.
        /// 0.91234567 becomes 0.912346, then passed through Utils.ZeroNan.
        /// </summary>
        public ProcessConditionsCalcResults CalculateSkidFlowResults(double dPres, double dTemp)
        {
            if (GasComp != null)
            {
                double[] gascomp = GasComp.GetAdjustedGasComp();
                if (gascomp != null)
                { 
                    mCalcResults.LineCompressibility = Utils.ZeroNan(Math.Round(SkidFlow.CalculateCompressibility(dPres, dTemp, gascomp), 6));
                    double dens = Utils.ZeroNan(Math.Round(SkidFlow.CalculateDensity(dPres, dTemp, gascomp), 6));
                    double vos = Utils.ZeroNan(Math.Round(SkidFlow.CalculateVelocityOfSound(dPres, dTemp, gascomp), 6));
                    // Compressibility has no unit, so only density and VOS are converted for US
                    // display.
                    if (Units == "US")
                    {
                        mCalcResults.LineDensity = Math.Round(ConversionFactors.ConvertKgM3ToLbFt3(dens), 6);
                        mCalcResults.VOS = Math.Round(ConversionFactors.ConvertMetersToFeet(vos), 6);
                    }
                    else
                    {
                        mCalcResults.LineDensity = Math.Round(dens, 6);
                        mCalcResults.VOS = Math.Round(vos, 6);
                    }
                }
            }
            return mCalcResults;
        }

        /// <summary>
        /// Restores saved data: pressures are formatted with five decimals and temperatures with
        /// two. If the meter preferences hold defaults, Common_Init overwrites all four boxes with
        /// them.
        /// </summary>
        public void Init(SonicMeter meter, AGA10Data data)
        {
            Meter = meter;
            Units = data.Units;
            PressureType = data.PressureType;
            txtBasePressure.Text = data.BasePressure.ToString("F5");
            txtBaseTemperature.Text = data.BaseTemperature.ToString("F2");
            txtPressure.Text = data.Pressure.ToString("F5");
            txtTemperature.Text = data.Temperature.ToString("F2");
            Common_Init(meter, data.GasComp);
        }

        /// <summary>
        /// The single default pressure fills both the base and line pressure boxes, and the default
        /// temperature fills both temperature boxes, all with five decimals; the current gas
        /// composition is kept, since null is passed on.
        /// </summary>
        public void Init(SonicMeter meter, string units, double defaultTemperature, double defaultPresure, string pressureType)
        {
            Meter = meter;
            Units = units;
            PressureType = pressureType;            
            txtBasePressure.Text = defaultPresure.ToString("F5");
            txtBaseTemperature.Text = defaultTemperature.ToString("F5");
            txtPressure.Text = defaultPresure.ToString("F5");
            txtTemperature.Text = defaultTemperature.ToString("F5");
            txtPressure.Foreground = Utils.defaultBrush;
            txtTemperature.Foreground = Utils.defaultBrush;
            Common_Init(meter, null);
        }

        /// <summary>
        /// Runs when the child control reports a composition change; the return value is dropped
        /// because the shared results object is updated in place.
        /// </summary>
        public void mHealthCare_GasComp_GasCompositionUpdated()
        {
            CalculateSkidFlowResults();
        }

        /// <summary>
        /// Shows a wait cursor while recalculating, and the finally block puts the arrow back even
        /// if the calculation throws. A Units value other than US or METRIC leaves labels and
        /// validation untouched, and in the metric case only the four listed pressure type and unit
        /// pairs change the pressure labels.
        /// </summary>
        private void CalcResults()
        {
            this.Cursor = Cursors.Wait;
            try
            {
            CalculateSkidFlowResults();
            switch (Units)
            {
                case "US":
                    txtPressure.SetValidationValues(0, 0, "73", "US");
                    txtTemperature.SetValidationValues(0, 0, "32", "US");                    
                    if (PressureType == "GAUGE")
                    {
                        txtPressure.LabelText = "psig";
                        txtBasePressure.LabelText = "psig";
                    }
                    else
                    {
                        txtPressure.LabelText = "psia";
                        txtBasePressure.LabelText = "psia";
                    }
                    txtTemperature.LabelText = "°F";
                    txtBaseTemperature.LabelText = "°F";
                    lblUnitLineCompressibility.Content = string.Empty;
                    lblUnitLineDensity.Content = "lb/ft³";
                    lblUnitVOS.Content = "ft/s";
                    txtManualVOS.LabelText = "ft/s";
                    break;
                case "METRIC":
                    txtPressure.SetValidationValues(0, 0, "73", "METRIC");
                    txtTemperature.SetValidationValues(0, 0, "32", "METRIC");
                    txtTemperature.LabelText = "°C";
                    if (PressureType == "GAUGE" && Meter.Preferences.MetricPressureUnits == "BAR")
                    {
                        txtPressure.LabelText = "bar-g";
                        txtBasePressure.LabelText = "bar-g";
                    }
                    else if (PressureType == "ABSOLUTE" && Meter.Preferences.MetricPressureUnits == "BAR")
                    {
                        txtPressure.LabelText = "bar-a";
                        txtBasePressure.LabelText = "bar-a";
                    }
                    else if (PressureType == "GAUGE" && Meter.Preferences.MetricPressureUnits == "MPA")
                    {
                        txtPressure.LabelText = "MPa-g";
                        txtBasePressure.LabelText = "MPa-g";
                    }
                    else if (PressureType == "ABSOLUTE" && Meter.Preferences.MetricPressureUnits == "MPA")
                    {
                        txtPressure.LabelText = "MPa";
                        txtBasePressure.LabelText = "MPa";
                    }
                    txtBaseTemperature.LabelText = "°C";
                    lblUnitLineCompressibility.Content = string.Empty;
                    lblUnitLineDensity.Content = "kg/m³";
                    lblUnitVOS.Content = "m/s";
                    txtManualVOS.LabelText = "m/s";
                    break;
            }
            }
            finally
            {
                this.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Unsubscribing first stops a repeated Init from attaching the handler twice, and
        /// subscribing only at the end means no update raised while the composition and defaults
        /// are applied is handled before the first calculation.
        /// </summary>
        private void Common_Init(SonicMeter meter, ColGasComposition colGasComp = null)
        {
            mHealthCare_GasComp.GasCompositionUpdated -= mHealthCare_GasComp_GasCompositionUpdated;
            mCalcResults = new ProcessConditionsCalcResults();
            // A new instance is bound each time, so anything holding the old results object no
            // longer sees updates.
            DataContext = mCalcResults;
            if (colGasComp != null)
                GasComp = colGasComp;

            if (meter.Preferences.DefaultPressValue != string.Empty &&
                meter.Preferences.DefaultTempValue != string.Empty)
            {
                ConvertToUnits(Convert.ToDouble(meter.Preferences.DefaultTempValue), 
                    Convert.ToDouble(meter.Preferences.DefaultPressValue));
            }

            CalculateSkidFlowResults();
            mHealthCare_GasComp.GasCompositionUpdated += mHealthCare_GasComp_GasCompositionUpdated;
        }

        /// <summary>
        /// Defaults are taken as °C and bar: the US branch converts them to °F and psi, while the
        /// metric branch writes them unchanged. The base values are fixed text, and each text
        /// written is also copied into the Temp properties for UserControl_Loaded.
        /// </summary>
        private void ConvertToUnits(double defaultTemperature, double defaultPressure)
        {
            switch (Units)
            {
                case "US":
                    txtTemperature.Text = ConversionFactors.ConvertCtoF(defaultTemperature).ToString("F2");
                    txtTemperature.Foreground = Utils.defaultBrush;
                    TempTemperature = txtTemperature.Text;
                    txtBaseTemperature.Text = "60";
                    TempBaseTemperature = txtBaseTemperature.Text;
                    txtPressure.Text = ConversionFactors.ConvertBarToPsi(defaultPressure).ToString("F5");
                    txtPressure.Foreground = Utils.defaultBrush;
                    TempPressure = txtPressure.Text;
                    txtBasePressure.Text = "14.696";
                    TempBasePressure = txtBasePressure.Text;
                    if (PressureType == "GAUGE")
                    {
                        txtBasePressure.LabelText = "psig";
                    }
                    else
                    {
                        txtBasePressure.LabelText = "psia";
                    }
                    break;
                case "METRIC":
                    txtTemperature.Text = defaultTemperature.ToString("F2");
                    txtTemperature.Foreground = Utils.defaultBrush;
                    TempTemperature = txtTemperature.Text;
                    txtBaseTemperature.Text = "15.56";
                    TempBaseTemperature = txtBaseTemperature.Text;
                    txtPressure.Text = defaultPressure.ToString("F5");
                    txtPressure.Foreground = Utils.defaultBrush;
                    TempPressure = txtPressure.Text;
                    // The base pressure text depends on whether the metric preference is BAR; any
                    // other value gets the second text.
                    txtBasePressure.Text = Meter.Preferences.MetricPressureUnits == "BAR" ? "1.013" : "0.1013";
                    TempBasePressure = txtBasePressure.Text;

                    if (PressureType == "GAUGE" && Meter.Preferences.MetricPressureUnits == "BAR")
                    {
                        txtBasePressure.LabelText = "bar-g";
                    }
                    else if (PressureType == "ABSOLUTE" && Meter.Preferences.MetricPressureUnits == "BAR")
                    {
                        txtBasePressure.LabelText = "bar-a";
                    }
                    else if (PressureType == "GAUGE" && Meter.Preferences.MetricPressureUnits == "MPA")
                    {
                        txtBasePressure.LabelText = "MPa-g";
                    }
                    else if (PressureType == "ABSOLUTE" && Meter.Preferences.MetricPressureUnits == "MPA")
                    {
                        txtBasePressure.LabelText = "MPa";
                    }

                    break;
            }
            // Recalculates with the new text and brings the unit labels and validation in line
            // with Units.
            CalcResults();
        }

        #region Event Handlers

        /// <summary>
        /// Runs on every load and puts back the text kept by ConvertToUnits, replacing whatever the
        /// boxes held.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            txtBasePressure.Text = TempBasePressure;
            txtBaseTemperature.Text = TempBaseTemperature;
            txtPressure.Text = TempPressure;
            txtTemperature.Text = TempTemperature;
        }
  
        #endregion

        /// <summary>
        /// Any exception from parsing or calculating is passed to Utils.WriteException instead of
        /// leaving the handler.
        /// </summary>
        private void InputParam_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                CalcResults();
            }
            catch (Exception ex)
            { Utils.WriteException(ex, ""); }
        }

        /// <summary>
        /// Only enables the box; the checkbox state and value are read at the next calculation, not
        /// here.
        /// </summary>
        private void ManualVOSOn_Click(object sender, RoutedEventArgs e)
        {
            txtManualVOS.IsEnabled = true;
        }

        /// <summary>
        /// Disabling the box keeps its text, but the next calculation marks manual VOS as off when
        /// the checkbox is unchecked.
        /// </summary>
        private void ManualVOSOff_Click(object sender, RoutedEventArgs e)
        {
            txtManualVOS.IsEnabled = false;
        }
    }
}
