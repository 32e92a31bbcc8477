/*
 * Backs a WPF tab that shows a meter's correction settings from a WPFIssTagList and gathers user
 * edits as TagNameValue pairs in tagNamesToSave, mostly already converted to meter units, for a
 * later write. InitCorrection must run first: it stores the tags, meter and parameter managers and
 * fills every combo box, grid and list. Only at its end does it set DontSave to true, the flag
 * that lets handlers queue changes. Density and viscosity come from static tags, live tags, or
 * CalcGasComp, CalcDensity and CalcViscosity fed by the pressure, temperature and gas composition
 * boxes. Recorded changes also put an asterisk on the enclosing MeterConfiguration title.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;
using Midafen.Languages;
using Midafen.SkidFlow;
using EvdeNia;
using PrireRia;
using PrireRia.ISS;
using PrireRia.Meters;
using PrireRia.Parm;
using PrireRia.UserControls;
using PrireRia.Utils;
using WPF.PL.WPFMain.Utilities;
using WPF.PL.WPFMain.Windows.Main.MeterConfig.Composite;
using WPF.PL.WPFMain.Windows.Main.MeterConfig.Correction.Linearization;
using WPF.PL.WPFMain.Windows.Main.MeterConfig.Correction.Profile;
using WPF.PL.WPFMain.Windows.Main.MeterConfig.Parm;

namespace WPF.PL.WPFMain.Windows.Main.MeterConfig.Correction
{
	public partial class TabCorrection : UserControl, INotifyPropertyChanged
	{
		/// <summary>
		/// Start value handed to colProfileCorretion.Init in InitProfile; nothing else in this
		/// class reads it.
		/// </summary>
		private const int KProfileStartTag = 133;

		/// <summary>
		/// Resolved once in the constructor from the LangNew resource, and UpdateUI reads the
		/// pressure/temperature group headers from it. The as-cast leaves it null if that resource
		/// is not a LanguageManagerEx.
		/// </summary>
		private LanguageManager mLanguage;

		/// <summary>
		/// Created together with the weighting factors in InitComposite, only while that collection
		/// is still null, and bound to listftfactors.
		/// </summary>
		public colFTFactors mCompositeFTFactors;

		/// <summary>
		/// Filled from the tags once in InitComposite and bound to listcompfactor;
		/// CompFactorsTextBox_TextChanged reaches its rows again through each cell TextBox's
		/// DataContext.
		/// </summary>
		public colWeightingFactors mCompositeWeightingFactors;

		/// <summary>
		/// Backing value for Density; CalculateDensityViscosity writes it from the static or live
		/// density tag.
		/// </summary>
		public double mDensity;

		public string mDensityUnit;

		/// <summary>
		/// Taken from CorrectionGasComp near the end of InitCorrection; CalculateDensityViscosity
		/// reads the control's composition directly rather than this field.
		/// </summary>
		public ColGasComposition mGasComposition;

		/// <summary>
		/// Built once in InitLinearization. Each run of the forward Sort button replaces it with a
		/// new table, and the list view is then rebound to that table.
		/// </summary>
		public LinearizationTable mLinearizationTableForward;

		public LinearizationTable mLinearizationTableReverse;

		public string mPressureUnit;

		/// <summary>
		/// Built once in InitProfile from the tags and bound to listprofile.
		/// </summary>
		public colProfileCorretion mProfileCorrection;

		public double mViscosity;

		public string mViscosityUnit;

		/// <summary>
		/// Snapshot taken by Utils.SaveOldValue when a value box gains focus. InputParam_LostFocus
		/// passes it to Utils.CheckIfValueChanged to decide whether the edit is queued.
		/// </summary>
		public object oldValue;

		/// <summary>
		/// Its Items and FilesEdited collections are updated when an input-signal combo changes;
		/// InitCorrection hands its Parms to InitGeomCorr.
		/// </summary>
		public ParmEditor parmedit;

		/// <summary>
		/// Supplies the parameter value lists and result items that fill the geometry and
		/// input-signal combo boxes.
		/// </summary>
		public ParmTreeManager parmmanager;

		public int ptmode;

		/// <summary>
		/// Despite its name, true means changes are recorded. InitCorrection clears it before
		/// filling the controls and sets it only at the end, so selections made while loading are
		/// not queued as user edits.
		/// </summary>
		private bool DontSave;

		public TabCorrection()
		{
			this.InitializeComponent();
			this.mLanguage = this.FindResource("LangNew") as LanguageManagerEx;
		}

		/// <summary>
		/// Raised by the Density, DensityUnit, PressureUnit, Viscosity and ViscosityUnit setters so
		/// anything bound to them refreshes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		public double Density
		{
			get
			{
				return this.mDensity;
			}
			set
			{
				this.mDensity = Convert.ToDouble(value);
				this.RaisePropertyChanged("Density");
			}
		}

		public string DensityUnit
		{
			get
			{
				return this.mDensityUnit;
			}
			set
			{
				this.mDensityUnit = value;
				this.RaisePropertyChanged("DensityUnit");
			}
		}

		public bool GCTableEnabled { get; set; }

        public WPF.PL.WPFMain.Utilities.GasList GList
        {
            get
            {
                return this.gList;
            }
            set
            {
                // Setting the list pushes its mole percentages into the tags. Each tag whose
                // GenericName contains MolPercent takes the MolPct of the gList entry whose Name
                // equals that GenericName exactly.
                this.gList = value;
                bool matched = false;
                foreach (WPFIssTag wpftag in this.Tags)
                {
                    if (wpftag.GenericName.Contains("MolPercent"))
                    {
                        for (int i = 0; i < this.gList.Length; i++)
                        {
                            if (wpftag.GenericName == this.gList[i].Name)
                            {
                                wpftag.Value = this.gList[i].MolPct;
                                matched = true;
                            }
                        }
                    }
                    // matched tells whether the inner loop found a match. Any MolPercent tag left
                    // without a match is set to 0, and matched is then cleared so the next tag starts
                    // unmatched.
                    if (!matched && wpftag.GenericName.Contains("MolPercent"))
                    {
                        wpftag.Value = 0;
                    }
                    matched = false;
                }
            }
        }

		public bool Imported { get; set; }

		public int PTMode
		{
			get
			{
				return this.ptmode;
			}
			set
			{
				this.ptmode = value;
			}
		}

		/// <summary>
		/// Set by ConfigDVLabel from the unit system and pressure preferences; UpdateUI copies it
		/// into the pressure box caption.
		/// </summary>
		public string PressureUnit
		{
			get
			{
				return this.mPressureUnit;
			}
			set
			{
				this.mPressureUnit = value;
				this.RaisePropertyChanged("PressureUnit");
			}
		}

		public double Viscosity
		{
			get
			{
				return this.mViscosity;
			}
			set
			{
				this.mViscosity = value;
				this.RaisePropertyChanged("Viscosity");
			}
		}

		public string ViscosityUnit
		{
			get
			{
				return this.mViscosityUnit;
			}
			set
			{
				this.mViscosityUnit = value;
				this.RaisePropertyChanged("ViscosityUnit");
			}
		}

		/// <summary>
		/// Set in InitCorrection; supplies the unit system, preferences, version flag and path
		/// configuration used by every conversion and lookup below.
		/// </summary>
		private SonicMeter Meter { get; set; }

		/// <summary>
		/// Tag list shown by this tab and DataContext of the whole control, looked up by name
		/// strings such as StaticGasDensity or PT_Mode.
		/// </summary>
		private WPFIssTagList Tags { get; set; }

		/// <summary>
		/// Passes straight through to SkidFlow.CalculateDensity. CalculateDensityViscosity calls it
		/// with pressure already in bara, temperature in degrees Celsius and the mole fractions
		/// from CalcGasComp.
		/// </summary>
		public double CalcDensity(double pressure, double temperature, double[] inGasComp)
		{
			return SkidFlow.CalculateDensity(pressure, temperature, inGasComp);
		}

		/// <summary>
		/// Turns the composition into mole fractions in GasComponentNames order, scaling each
		/// MolPercent by 0.01, so 85.0 becomes 0.85. CalcViscosity pairs these with its table
		/// groups by index, so this order must match the table's. An empty composition gives an
		/// empty array.
		/// </summary>
		public double[] CalcGasComp(ColGasComposition gasComposition)
		{
			string[] gasComponentNames = gasComposition.GasComponentNames;
			int count = gasComposition.Count;
			double[] array = new double[count];
			for (int i = 0; i < gasComposition.Count; i++)
			{
				array[i] = gasComposition.Item(gasComponentNames[i]).MolPercent * 0.01;
			}
			return array;
		}

		/// <summary>
		/// Derives viscosity from absolute temperature, density and mole fractions. Component i
		/// owns entries 4i to 4i+3 of the constant table, and the loop forms four
		/// mole-fraction-weighted sums, criticalTemperature to molarMass. These sums scale density
		/// into rhor and temperature into TR, which feed a density term and a temperature term.
		/// </summary>
		public double CalcViscosity(double temperature, double density, double[] inGasComp)
		{
			double criticalTemperature = 0.0;
			double criticalPressure = 0.0;
			double criticalCompressibility = 0.0;
			double molarMass = 0.0;
			double result;
			// Constant table of 84 values in 21 groups of four, one group per component. Because
			// of this, inGasComp can hold at most 21 entries, in the same order as the groups.
			double[] array = new double[]
			{
				190.61,
				46.0,
				0.288,
				16.043,
				126.22,
				33.94,
				0.29,
				28.013,
				304.22,
				73.77,
				0.274,
				44.01,
				305.39,
				48.84,
				0.285,
				30.069,
				369.78,
				42.46,
				0.281,
				44.096,
				647.28,
				220.49,
				0.229,
				18.015,
				373.22,
				87.51,
				0.284,
				34.08,
				33.22,
				12.97,
				0.305,
				2.0159,
				132.89,
				34.96,
				0.295,
				28.01,
				154.61,
				50.46,
				0.288,
				31.999,
				408.11,
				36.48,
				0.283,
				58.12,
				425.22,
				38.0,
				0.274,
				58.12,
				460.39,
				33.85,
				0.271,
				72.15,
				469.61,
				33.74,
				0.262,
				72.15,
				507.39,
				29.69,
				0.26,
				86.18,
				540.22,
				27.36,
				0.263,
				100.21,
				568.78,
				24.83,
				0.259,
				114.23,
				594.61,
				23.1,
				0.26,
				128.2,
				617.61,
				21.08,
				0.247,
				142.29,
				5.19,
				2.27,
				0.301,
				4.003,
				150.78,
				48.74,
				0.291,
				39.948
			};
			for (int i = 0; i < inGasComp.Length; i++)
			{
				criticalTemperature += inGasComp[i] * array[4 * i];
				criticalPressure += inGasComp[i] * array[4 * i + 1];
				criticalCompressibility += inGasComp[i] * array[4 * i + 2];
				molarMass += inGasComp[i] * array[4 * i + 3];
			}
			// rhoc combines the four sums into a single divisor for density, giving rhor. TR
			// divides temperature by the first sum, so the temperature must be absolute; the
			// caller adds 273.15 for this reason.
			double rhoc = 100.0 * criticalPressure * molarMass / (criticalCompressibility * criticalTemperature * 8.314472);
			double rhor = density / rhoc;
			double TR = temperature / criticalTemperature;
			// rhor2 to rhor4 are the second to fourth powers of rhor, used in the polynomial below.
			double rhor2 = rhor * rhor;
			double rhor3 = rhor2 * rhor;
			double rhor4 = rhor3 * rhor;
			// Fourth power of a quartic in rhor. At zero density rhor is 0 and S is 1.023^4,
			// about 1.0952, so the density term (S - 1) is about 0.0952 rather than zero.
			double S = Math.Pow(1.023 + 0.23364 * rhor + 0.58533 * rhor2 - 0.40758 * rhor3 + 0.093324 * rhor4, 4.0);
			// Scale factor xi divides both the temperature term and the density term.
			double xi = Math.Pow(criticalTemperature, 0.16666666666666666) / (Math.Sqrt(molarMass) * Math.Pow(criticalPressure, 0.6666666666666666));
			// There are two branches, for TR up to 1 and above 1. Both give 0.00035 / xi at
			// TR = 1, because 1 to any power is 1, so the result is continuous there. For
			// example, TR = 2 uses the exponent 0.71 + 0.145 = 0.855.
			if (TR <= 1.0)
			{
				result = 0.00035 * Math.Pow(TR, 0.965) / xi;
			}
			else
			{
				result = 0.00035 * Math.Pow(TR, 0.71 + 0.29 / TR) / xi;
			}
			// Adds the density term to the temperature term and scales by 0.001. An empty
			// inGasComp leaves all four sums at 0, and the double divisions then yield NaN instead
			// of throwing.
			return (result + (S - 1.0) / xi * 0.0001) * 0.001;
		}

		/// <summary>
		/// Refreshes density and viscosity for whichever radio button is checked. Static and live
		/// modes copy tag values into Density and Viscosity and mirror each tag's Enabled flag.
		/// Table mode computes both values from the pressure and temperature boxes and the gas
		/// composition, then queues them. With no radio button checked, nothing happens.
		/// </summary>
		public void CalculateDensityViscosity()
		{
			if (this.radDensityViscosityInputStatic.IsChecked == new bool?(true))
			{
				if (this.Tags["StaticGasDensity"] != null)
				{
					this.txtDensity.IsEnabled = this.Tags["StaticGasDensity"].Enabled;
					this.Density = Convert.ToDouble(this.Tags["StaticGasDensity"].Value);
				}
				if (this.Tags["StaticGasViscosity"] != null)
				{
					this.txtViscosity.IsEnabled = this.Tags["StaticGasViscosity"].Enabled;
					this.Viscosity = Convert.ToDouble(this.Tags["StaticGasViscosity"].Value);
				}
			}
			else if (this.radGCInputLive.IsChecked == new bool?(true))
			{
				if (this.Tags["LiveGasDensity"] != null)
				{
					// Unlike the static branch, this casts Value directly, so the live tag's Value
					// must already hold a boxed double.
					this.Density = (double)this.Tags["LiveGasDensity"].Value;
					this.txtDensity.IsEnabled = this.Tags["LiveGasDensity"].Enabled;
				}
				if (this.Tags["LiveGasViscosity"] != null)
				{
					this.Viscosity = (double)this.Tags["LiveGasViscosity"].Value;
					this.txtViscosity.IsEnabled = this.Tags["LiveGasViscosity"].Enabled;
				}
			}
			else if (this.radGCInputTable.IsChecked == new bool?(true))
			{
				// Pressure is converted from the user's preferred units to bara, using the meter's
				// preferences and unit system, before it reaches CalcDensity.
				double pressure = ConversionFactors.ConvertPreferencePressureToBara(Convert.ToDouble(this.txtPressure.Text), this.Meter.Preferences, this.Meter.Units);
				double temperature = Convert.ToDouble(this.txtTemperature.Text);
				// Temperature reaches CalcDensity in degrees Celsius, and US input is first
				// converted from Fahrenheit: 68 becomes 20. CalcViscosity then gets the Kelvin
				// value temperature + 273.15, which is 293.15 in that example.
				if (this.Meter.Units == Utils.UnitsUS)
				{
					temperature = ConversionFactors.ConvertFtoC(temperature);
				}
				double[] gasComp = this.CalcGasComp(this.CorrectionGasComp.GasComposition);
				double density = this.CalcDensity(pressure, temperature, gasComp);
				double viscosity = this.CalcViscosity(temperature + 273.15, density, gasComp);
				// Results come out in kg/m³ and Pa·s. For US units they are converted for display
				// with fresh Preferences built from the meter name. Density shows four decimals
				// and viscosity four-digit exponent form, such as 1.0800E-005.
				if (this.Meter.Units == "US")
				{
					Preferences preferences = new Preferences(true, this.Meter.Name, false);
					this.txtDensity.TextBoxText = string.Format("{0:0.0000}", ConversionFactors.ConvertToUsValues(density, "UnKilogramPerCbm", preferences, this.Meter.Version28, string.Empty));
					this.txtViscosity.TextBoxText = string.Format("{0:E4}", ConversionFactors.ConvertToUsValues(viscosity, "UnPascalSecond", preferences, this.Meter.Version28, string.Empty));
				}
				else
				{
					this.txtDensity.TextBoxText = string.Format("{0:0.0000}", density);
					this.txtViscosity.TextBoxText = string.Format("{0:E4}", viscosity);
				}
				// The boxes follow the static tags' Enabled flags. The formatted text is queued
				// through AddToTagToSave against each box's WPFIssTag, which ConfigDVMode set to
				// the static density and viscosity tags in this mode.
				this.txtDensity.IsEnabled = this.Tags["StaticGasDensity"].Enabled;
				this.txtViscosity.IsEnabled = this.Tags["StaticGasViscosity"].Enabled;
				this.AddToTagToSave(this.txtDensity.WPFIssTag, this.txtDensity.Text);
				this.AddToTagToSave(this.txtViscosity.WPFIssTag, this.txtViscosity.Text);
			}
		}

		/// <summary>
		/// Sets the unit captions from the tag list's unit system, first copying the meter's
		/// preferences into Tags if they are missing. Pressure is psig or psia for US. For METRIC
		/// it is one of four bar or MPa gauge/absolute captions, or empty if no pair matches. The
		/// low-pressure cutoff caption is set even when Tags is null, using whatever PressureUnit
		/// already held.
		/// </summary>
		public void ConfigDVLabel()
		{
			if (this.Tags != null)
			{
				if (this.Tags.Preferences == null)
				{
					this.Tags.Preferences = this.Meter.Preferences;
				}
				string unit;
				unit = this.Tags.Unit;
				if (unit != null && unit == "US")
				{
					this.DensityUnit = "lb/ft³";
					this.ViscosityUnit = "cP";
					if (this.Tags.Preferences.PressureType == Utils.PressureGauge)
					{
						this.PressureUnit = "psig";
					}
					else
					{
						this.PressureUnit = "psia";
					}
					this.txtDensity.SetValidationValues(0f, 0f, "66", "US");
					this.txtPressure.SetValidationValues(0f, 0f, "73", "US");
				}
				else if (unit == "METRIC")
				{
					this.DensityUnit = "kg/m³";
					this.ViscosityUnit = "Pa s";
					this.PressureUnit = string.Empty;
					if (this.Tags.Preferences.PressureType == "GAUGE" && this.Tags.Preferences.MetricPressureUnits == "BAR")
					{
						this.PressureUnit = "bar-g";
					}
					else if (this.Tags.Preferences.PressureType == "ABSOLUTE" && this.Tags.Preferences.MetricPressureUnits == "BAR")
					{
						this.PressureUnit = "bar-a";
					}
					else if (this.Tags.Preferences.PressureType == "GAUGE" && this.Tags.Preferences.MetricPressureUnits == "MPA")
					{
						this.PressureUnit = "MPa-g";
					}
					else if (this.Tags.Preferences.PressureType == "ABSOLUTE" && this.Tags.Preferences.MetricPressureUnits == "MPA")
					{
						this.PressureUnit = "MPa-a";
					}
					this.txtDensity.SetValidationValues(0f, 0f, "66", "METRIC");
					this.txtPressure.SetValidationValues(0f, 0f, "73", "METRIC");
				}
			}
			this.txtLowPressureCUtoff.LabelText = this.PressureUnit;
		}

        /// <summary>
        /// Handler for CorrectionGasComp.GasCompositionUpdated, subscribed in InitCorrection. A
        /// composition edit therefore recomputes in table mode, while in static and live modes it
        /// reloads the tag values.
        /// </summary>
        public void GasComp_GasCompositionUpdated()
        {
            this.CalculateDensityViscosity();
        }

		/// <summary>
		/// Entry point the owner must call before the tab is used. With null tags it only leaves
		/// DontSave true. Otherwise it stores its arguments, binds to the tags and fills every
		/// section. The combos are set while DontSave is false, so their SelectionChanged handlers
		/// run but queue nothing.
		/// </summary>
		public void InitCorrection(SonicMeter meter, WPFIssTagList tags, PathConfigurations pathconfig, ParmTreeManager ptm, ParmEditor parmeditor)
		{
			this.Tags = tags;
			this.DontSave = false;
			if (this.Tags != null)
			{
				this.parmedit = parmeditor;
				this.parmmanager = ptm;
				this.Meter = meter;
				// The whole control binds to the tag list, while the four density, viscosity,
				// pressure and temperature boxes get this control as their DataContext.
				this.DataContext = this.Tags;
				this.txtDensity.DataContext = this;
				this.txtViscosity.DataContext = this;
				this.txtTemperature.DataContext = this;
				this.txtPressure.DataContext = this;
				// Each combo index is the tag's raw numeric value; for example, a PT_Mode of 2
				// selects the third item, Live with error values.
				this.cmbPTMode.SelectedIndex = Convert.ToInt32(this.Tags["PT_Mode"].Value);
				this.cmbCombinationMethod.SelectedIndex = Convert.ToInt32(this.Tags["CombinationMode"].Value);
				this.cmbWetGasFilterMode.SelectedIndex = Convert.ToInt32(this.Tags["WetGasFilterMode"].Value);
				this.cmbLowPassFilterMode.SelectedIndex = Convert.ToInt32(this.Tags["LowPassFilterMode"].Value);
				this.cmbVoffset.SelectedIndex = Convert.ToInt32(this.Tags["VOffsetOnOff"].Value);
				// Only the values 1 and 0 pick On or Off; any other value leaves the combo's
				// current selection unchanged.
				if (Convert.ToInt32(this.Tags["GeomertyCorrectionOnOff"].Value) == 1)
				{
					this.USMGeomCorrOnOff.SelectedItem = this.usmgeomcorron;
				}
				else if (Convert.ToInt32(this.Tags["GeomertyCorrectionOnOff"].Value) == 0)
				{
					this.USMGeomCorrOnOff.SelectedItem = this.usmgeomcorroff;
				}
				if (this.Tags.Unit == "US")
				{
					this.txtLowFlowCutoff.LabelText = "ft/s";
				}
				else
				{
					this.txtLowFlowCutoff.LabelText = "m/s";
				}
				// InitGeomCorr relies on parmedit and parmmanager being set above. InitDVMode
				// checks a radio button whose Checked handler runs UpdateUI.
				this.InitGeomCorr(this.parmedit.Parms);
				this.InitDVMode();
				this.InitGasComp();
				this.mGasComposition = this.CorrectionGasComp.GasComposition;
				// Subscribed again on every call of this method.
				CorrectionGasComp.GasCompositionUpdated += GasComp_GasCompositionUpdated;
				this.InitProfile(pathconfig);
				this.InitComposite();
				this.InitLinearization();
				// The wet-gas standard ratio row is shown only when Utils.CompareVersions accepts
				// this meter against 2.11.0.0.
				if (Utils.CompareVersions(meter, new Version("2.11.0.0"), true))
				{
					this.wetgasstdratiosp.Visibility = Visibility.Visible;
				}
				else
				{
					this.wetgasstdratiosp.Visibility = Visibility.Collapsed;
				}
			}
			// From here on, selection handlers and value boxes record edits.
			this.DontSave = true;
		}

		/// <summary>
		/// Pending writes to the meter. Most handlers keep one entry per tag name by removing an
		/// existing entry before adding a new one.
		/// </summary>
		public List<TagNameValue> tagNamesToSave = new List<TagNameValue>();

		/// <summary>
		/// Mole percentages per gas name. InitGasGrid fills it from the MolPercent tags, and the
		/// GList setter writes it back to them.
		/// </summary>
		private WPF.PL.WPFMain.Utilities.GasList gList = new WPF.PL.WPFMain.Utilities.GasList();

		/// <summary>
		/// Queues a value for tag, replacing any earlier entry with the same name. The text is
		/// parsed as a double and converted from the display system (US or metric) to meter units
		/// using the tag's MetricUnit and Ph, then stored as text. A null tag is ignored, and
		/// unparsable text throws to the caller.
		/// </summary>
		private void AddToTagToSave(WPFIssTag tag, string tagValue)
		{
			if (tag != null)
			{
				foreach (TagNameValue tagNameValue in this.tagNamesToSave)
				{
					if (tagNameValue.TagName == tag.Name)
					{
						this.tagNamesToSave.Remove(tagNameValue);
						// The break right after Remove is required, because continuing a foreach
						// over a List after changing it throws InvalidOperationException.
						break;
					}
				}
				string tagValue2;
				if (this.Meter.Units == "US")
				{
					tagValue2 = ConversionFactors.ConvertFromUSValueToMeter(Convert.ToDouble(tagValue), tag.MetricUnit, this.Meter.Preferences, this.Meter.Version28, tag.Ph).ToString();
				}
				else
				{
					tagValue2 = ConversionFactors.ConvertFromMetricValueToMeter(Convert.ToDouble(tagValue), tag.MetricUnit, this.Meter.Preferences, true, this.Meter.Version28, tag.Ph).ToString();
				}
				TagNameValue item = new TagNameValue(tag.Name, tagValue2);
				this.tagNamesToSave.Add(item);
			}
		}

		/// <summary>
		/// Index 0 (Off) and index 1 (On) map to the two mode names below.
		/// </summary>
		private void CmbAdjustmentMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			string[] tagenums = new string[]
			{
				"MODE_T_OFF_LR",
				"MODE_T_ON_LR"
			};
			this.ComboBoxSelectionChanged("AdjustOnOff", tagenums, this.cmbAdjustmentMode.SelectedIndex);
		}

		private void CmbCombinationMethod_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			string[] tagenums = new string[]
			{
				"COMBI_METHOD_T_AUTO_LR",
				"COMBI_METHOD_T_FIXED_LR"
			};
			this.ComboBoxSelectionChanged("CombinationMode", tagenums, this.cmbCombinationMethod.SelectedIndex);
		}

		/// <summary>
		/// Marks the enclosing MeterConfiguration as edited by appending one asterisk to Title and
		/// to WindowTitle. The Contains checks stop repeated edits from adding more. Nothing
		/// happens when the control is not inside a MeterConfiguration.
		/// </summary>
		public void UpdateMeterWindow(string name)
		{
            var meterData = Utils.FindVisualParent<MeterConfiguration>(this) as MeterConfiguration;
			if (meterData != null)
			{
				if (!meterData.Title.Contains("*"))
				{
					meterData.Title += "*";
				}
				if (!meterData.WindowTitle.Contains("*"))
				{
					meterData.SetWindowTitle(meterData.WindowTitle + "*");
				}
			}
		}

		/// <summary>
		/// Table shows the lists and Sort buttons, and Polynomial shows the coefficient groups
		/// instead. None hides the whole forward/reverse tab. Table and Polynomial both queue
		/// LinearizationOnOff as on, while None queues it as off.
		/// </summary>
		private void CmbLineariationMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
			{
				// The cast relies on the item order None, Table, Polynomial matching
				// ELinearizationModes.
				TabCorrection.ELinearizationModes selectedIndex = (TabCorrection.ELinearizationModes)this.cmbLineariationMode.SelectedIndex;
				string arg = string.Empty;
				if (selectedIndex != TabCorrection.ELinearizationModes.eNone)
				{
					if (selectedIndex != TabCorrection.ELinearizationModes.eTable)
					{
						if (selectedIndex == TabCorrection.ELinearizationModes.ePolynomial)
						{
							this.listlinearizationforward.Visibility = Visibility.Collapsed;
							this.fwdlinsortbtn.Visibility = Visibility.Collapsed;
							this.listlinearizationreverse.Visibility = Visibility.Collapsed;
							this.revlinsortbtn.Visibility = Visibility.Collapsed;
							this.grpLinearizationPolynomialForward.Visibility = Visibility.Visible;
							this.grpLinearizationPolynomialReverse.Visibility = Visibility.Visible;
							this.tabLinearizationTable.Visibility = Visibility.Visible;
							arg = "MODE_T_ON_LR";
						}
					}
					else
					{
						this.listlinearizationforward.Visibility = Visibility.Visible;
						this.fwdlinsortbtn.Visibility = Visibility.Visible;
						this.listlinearizationreverse.Visibility = Visibility.Visible;
						this.revlinsortbtn.Visibility = Visibility.Visible;
						this.grpLinearizationPolynomialForward.Visibility = Visibility.Collapsed;
						this.grpLinearizationPolynomialReverse.Visibility = Visibility.Collapsed;
						this.tabLinearizationTable.Visibility = Visibility.Visible;
						arg = "MODE_T_ON_LR";
					}
				}
				else
				{
					this.listlinearizationforward.Visibility = Visibility.Collapsed;
					this.fwdlinsortbtn.Visibility = Visibility.Collapsed;
					this.listlinearizationreverse.Visibility = Visibility.Collapsed;
					this.revlinsortbtn.Visibility = Visibility.Collapsed;
					this.grpLinearizationPolynomialForward.Visibility = Visibility.Collapsed;
					this.grpLinearizationPolynomialReverse.Visibility = Visibility.Collapsed;
					this.tabLinearizationTable.Visibility = Visibility.Collapsed;
					arg = "MODE_T_OFF_LR";
				}
				// Recorded only after InitCorrection finishes. When linearization is on, the combo
				// index minus one picks the mode: Table (1) gives LIN_MODE_T_LINEAR_LR and
				// Polynomial (2) gives LIN_MODE_T_POLY_LR.
				if (this.DontSave)
				{
					this.RemoveTagNameValueFromList(this.Tags["LinearizationOnOff"], this.tagNamesToSave);
					TagNameValue item = new TagNameValue(this.Tags["LinearizationOnOff"].Name, arg);
					this.tagNamesToSave.Add(item);
					if (arg == "MODE_T_ON_LR")
					{
						string[] tagenums = new string[]
						{
							"LIN_MODE_T_LINEAR_LR",
							"LIN_MODE_T_POLY_LR"
						};
						this.ComboBoxSelectionChanged("LinearizationMode", tagenums, this.cmbLineariationMode.SelectedIndex - 1);
					}
				}
			}
			catch (Exception tobelogged)
			{
				Utils.WriteException(tobelogged, string.Empty);
			}
		}

		private void CmbLowPassFilterMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			string[] tagenums = new string[]
			{
				"MODE_T_OFF_LR",
				"MODE_T_ON_LR"
			};
			this.ComboBoxSelectionChanged("LowPassFilterMode", tagenums, this.cmbLowPassFilterMode.SelectedIndex);
		}

		private void CmbPressureInput_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// UpdateUI runs before the mode is queued, so the pressure and temperature boxes
			// switch to the new mode's tags even while the tab is loading.
			this.UpdateUI();
			string[] tagenums = new string[]
			{
				"MODE_T_STATIC_LR",
				"MODE_T_LIVE_LR"
			};
			this.ComboBoxSelectionChanged("PT_Mode", tagenums, this.cmbPTMode.SelectedIndex);
		}

		private void CmbWetGasFilterMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			string[] tagenums = new string[]
			{
				"MODE_T_OFF_LR",
				"MODE_T_ON_LR"
			};
			this.ComboBoxSelectionChanged("WetGasFilterMode", tagenums, this.cmbWetGasFilterMode.SelectedIndex);
		}

		/// <summary>
		/// Rewires the density and viscosity boxes for the checked radio button after refreshing
		/// the captions. Static makes them editable, bound to the static tags, with WPFIssTag set
		/// so LostFocus can queue edits; the gas composition controls are disabled. Live makes them
		/// read-only with no WPFIssTag. Table makes them read-only but tied to the static tags that
		/// its computed values go to.
		/// </summary>
		private void ConfigDVMode()
		{
			try
			{
				this.ConfigDVLabel();
				if (this.radDensityViscosityInputStatic.IsChecked == new bool?(true))
				{
					this.CorrectionGasComp.listgasComp.IsEnabled = false;
					this.CorrectionGasComp.BtnImport.IsEnabled = false;
					this.CorrectionGasComp.BtnSave.IsEnabled = false;
					this.CorrectionGasComp.BtnNormalize.IsEnabled = false;
					this.CorrectionGasComp.BtnClearValues.IsEnabled = false;
					this.txtViscosity.IsReadOnly = false;
					this.txtDensity.IsReadOnly = false;
					this.txtDensity.IsEnabled = true;
					this.txtViscosity.IsEnabled = true;
					this.txtDensity.DataContext = this;
					this.txtViscosity.DataContext = this;
					this.txtPressure.DataContext = this;
					// The Explicit trigger means the binding never writes back on its own; edits
					// reach the meter only through tagNamesToSave.
					Binding binding = new Binding("[StaticGasDensity].UserValue")
					{
						UpdateSourceTrigger = UpdateSourceTrigger.Explicit,
						StringFormat = "0.0000"
					};
					this.txtDensity.SetBinding(TextBoxUnit.TextBoxTextProperty, binding);
					// The text is also written directly from the tag with four decimals, so the
					// box shows the tag value as soon as the mode switches.
					this.txtDensity.TextBoxText = string.Format("{0:0.0000}", this.Tags["StaticGasDensity"].UserValue);
					this.txtDensity.WPFIssTag = this.Tags["StaticGasDensity"];
					Binding binding2 = new Binding("[StaticGasDensity].FontColor");
					this.txtDensity.SetBinding(TextBoxUnit.TextBoxForegroundProperty, binding2);
					this.txtDensity.TextBoxForeground = this.Tags["StaticGasDensity"].FontColor;
					Binding binding3 = new Binding("[StaticGasDensity].Unit");
					this.txtDensity.SetBinding(TextBoxUnit.LabelTextProperty, binding3);
					this.txtDensity.LabelText = this.Tags["StaticGasDensity"].Unit;
					this.txtDensity.IsEnabled = this.Tags["StaticGasDensity"].Enabled;
					binding = new Binding("[StaticGasViscosity].UserValue")
					{
						UpdateSourceTrigger = UpdateSourceTrigger.Explicit,
						StringFormat = "E4"
					};
					this.txtViscosity.SetBinding(TextBoxUnit.TextBoxTextProperty, binding);
					// Viscosity is shown in exponent form with four digits after the point,
					// formatted with the current culture.
					this.txtViscosity.TextBoxText = string.Format(CultureInfo.CurrentCulture, "{0:E4}", Convert.ToDouble(this.Tags["StaticGasViscosity"].UserValue));
					this.txtViscosity.WPFIssTag = this.Tags["StaticGasViscosity"];
					binding3 = new Binding("[StaticGasViscosity].Unit");
					this.txtViscosity.SetBinding(TextBoxUnit.LabelTextProperty, binding3);
					this.txtViscosity.LabelText = this.Tags["StaticGasViscosity"].Unit;
					binding2 = new Binding("[StaticGasViscosity].FontColor");
					this.txtViscosity.SetBinding(TextBoxUnit.TextBoxForegroundProperty, binding2);
					this.txtViscosity.TextBoxForeground = this.Tags["StaticGasViscosity"].FontColor;
					this.txtViscosity.IsEnabled = this.Tags["StaticGasViscosity"].Enabled;
				}
				else if (this.radGCInputLive.IsChecked == new bool?(true))
				{
					this.CorrectionGasComp.listgasComp.IsEnabled = true;
					this.CorrectionGasComp.BtnImport.IsEnabled = true;
					this.CorrectionGasComp.BtnSave.IsEnabled = true;
					this.CorrectionGasComp.BtnNormalize.IsEnabled = true;
					this.CorrectionGasComp.BtnClearValues.IsEnabled = true;
					this.txtViscosity.IsReadOnly = true;
					this.txtDensity.IsReadOnly = true;
					this.txtViscosity.IsEnabled = false;
					this.txtDensity.IsEnabled = false;
					this.txtDensity.DataContext = this.Tags;
					this.txtViscosity.DataContext = this.Tags;
					Binding binding = new Binding("[LiveGasDensity].Value")
					{
						UpdateSourceTrigger = UpdateSourceTrigger.Explicit,
						StringFormat = "0.00000"
					};
					this.txtDensity.SetBinding(TextBoxUnit.TextBoxTextProperty, binding);
					if (this.Tags != null && this.Tags["LiveGasDensity"] != null)
					{
						this.txtDensity.TextBoxText = string.Format(CultureInfo.CurrentCulture, "{0:0.0000}", Convert.ToDouble(this.Tags["LiveGasDensity"].UserValue));
					}
					// With WPFIssTag cleared, InputParam_LostFocus skips queueing, so a live value
					// is never sent back to the meter. The default brush drops any changed-value
					// colour.
					this.txtDensity.WPFIssTag = null;
					this.txtDensity.TextBoxForeground = Utils.defaultBrush;
					Binding binding3 = new Binding("[LiveGasDensity].Unit");
					this.txtDensity.SetBinding(TextBoxUnit.LabelTextProperty, binding3);
					if (this.Tags != null && this.Tags["LiveGasDensity"] != null)
					{
						this.txtDensity.LabelText = this.Tags["LiveGasDensity"].Unit;
						this.txtDensity.IsEnabled = this.Tags["LiveGasDensity"].Enabled;
					}
					binding = new Binding("[LiveGasViscosity].Value")
					{
						UpdateSourceTrigger = UpdateSourceTrigger.Explicit,
						StringFormat = "E5"
					};
					this.txtViscosity.SetBinding(TextBoxUnit.TextBoxTextProperty, binding);
					if (this.Tags != null && this.Tags["LiveGasViscosity"] != null)
					{
						this.txtViscosity.TextBoxText = string.Format(CultureInfo.CurrentCulture, "{0:E5}", Convert.ToDouble(this.Tags["LiveGasViscosity"].UserValue.ToString()));
					}
					this.txtViscosity.WPFIssTag = null;
					this.txtViscosity.TextBoxForeground = Utils.defaultBrush;
					binding3 = new Binding("[LiveGasViscosity].Unit");
					this.txtViscosity.SetBinding(TextBoxUnit.LabelTextProperty, binding3);
					if (this.Tags != null && this.Tags["LiveGasViscosity"] != null)
					{
						this.txtViscosity.LabelText = this.Tags["LiveGasViscosity"].Unit;
						this.txtViscosity.IsEnabled = this.Tags["LiveGasViscosity"].Enabled;
					}
				}
				else if (this.radGCInputTable.IsChecked == new bool?(true))
				{
					this.CorrectionGasComp.listgasComp.IsEnabled = true;
					this.CorrectionGasComp.BtnImport.IsEnabled = true;
					this.CorrectionGasComp.BtnSave.IsEnabled = true;
					this.CorrectionGasComp.BtnNormalize.IsEnabled = true;
					this.CorrectionGasComp.BtnClearValues.IsEnabled = true;
					this.txtViscosity.IsReadOnly = true;
					this.txtDensity.IsReadOnly = true;
					this.txtViscosity.IsEnabled = false;
					this.txtDensity.IsEnabled = false;
					// No text is written in this branch; CalculateDensityViscosity fills the boxes
					// when UpdateUI runs it for this mode.
					this.txtDensity.DataContext = this;
					this.txtViscosity.DataContext = this;
					Binding binding = new Binding("[StaticGasDensity].UserValue")
					{
						UpdateSourceTrigger = UpdateSourceTrigger.Explicit
					};
					this.txtDensity.SetBinding(TextBoxUnit.TextBoxTextProperty, binding);
					this.txtDensity.WPFIssTag = this.Tags["StaticGasDensity"];
					Binding binding2 = new Binding("[StaticGasDensity].FontColor");
					this.txtDensity.SetBinding(TextBoxUnit.TextBoxForegroundProperty, binding2);
					this.txtDensity.TextBoxForeground = this.Tags["StaticGasDensity"].FontColor;
					Binding binding3 = new Binding("[StaticGasDensity].Unit");
					this.txtDensity.SetBinding(TextBoxUnit.LabelTextProperty, binding3);
					this.txtDensity.LabelText = this.Tags["StaticGasDensity"].Unit;
					this.txtDensity.IsEnabled = this.Tags["StaticGasDensity"].Enabled;
					binding = new Binding("[StaticGasViscosity].UserValue")
					{
						UpdateSourceTrigger = UpdateSourceTrigger.Explicit
					};
					this.txtViscosity.SetBinding(TextBoxUnit.TextBoxTextProperty, binding);
					binding3 = new Binding("[StaticGasViscosity].Unit");
					this.txtViscosity.SetBinding(TextBoxUnit.LabelTextProperty, binding3);
					this.txtViscosity.LabelText = this.Tags["StaticGasViscosity"].Unit;
					binding2 = new Binding("[StaticGasViscosity].FontColor");
					this.txtViscosity.SetBinding(TextBoxUnit.TextBoxForegroundProperty, binding2);
					this.txtViscosity.TextBoxForeground = this.Tags["StaticGasViscosity"].FontColor;
					this.txtViscosity.IsEnabled = this.Tags["StaticGasViscosity"].Enabled;
				}
			}
			catch (Exception tobelogged)
			{
				Utils.WriteException(tobelogged, string.Empty);
			}
		}

		/// <summary>
		/// Indices 0 and 1 map to the two geometry correction modes below; the combo's items
		/// themselves come from LoadComboBoxContent in InitGeomCorr.
		/// </summary>
		private void GeomCorrModeCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			string[] tagenums = new string[]
			{
				"MODE_T_OPERATING_CONDITION_LR",
				"MODE_T_FAT_CALIBRATION_LR"
			};
			this.ComboBoxSelectionChanged("GeometryCorrectionMode", tagenums, this.geomCorrModeCB.SelectedIndex);
		}

		/// <summary>
		/// Shared recorder for enumerated settings, active only after InitCorrection. It replaces
		/// the named tag's entry with the name found at the combo index, colours the tag as changed
		/// and marks the window. For example, AdjustOnOff at index 1 queues MODE_T_ON_LR. An index
		/// at or past the end of tagenums gives an empty value. A missing tag throws, and the error
		/// is only logged.
		/// </summary>
		private void ComboBoxSelectionChanged(string generictagname, string[] tagenums, int comboboxindex)
		{
			try
			{
				if (this.DontSave)
				{
					this.RemoveTagNameValueFromList(this.Tags[generictagname], this.tagNamesToSave);
					string arg = string.Empty;
					if (comboboxindex < tagenums.Length)
					{
						arg = tagenums[comboboxindex];
					}
					TagNameValue item = new TagNameValue(this.Tags[generictagname].Name, arg);
					this.tagNamesToSave.Add(item);
					this.Tags[generictagname].FontColor = Utils.changedBrush;
					this.UpdateMeterWindow(this.Meter.Name);
				}
			}
			catch (Exception tobelogged)
			{
				Utils.WriteException(tobelogged, string.Empty);
			}
		}

		/// <summary>
		/// Handles every input-signal combo wired up in InitGeomCorr. The ParmItem travels in the
		/// combo's Tag. Its Dr becomes the chosen result's XPath, and the new Dr is queued under
		/// the parameter's tag name with a $Dr suffix.
		/// </summary>
		private void IOOutputValueResultCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
			{
				if (this.DontSave)
				{
					ComboBox comboBox = sender as ComboBox;
					if (comboBox != null)
					{
						ParmItem parmItem = comboBox.Tag as ParmItem;
						if (parmItem != null)
						{
							// The item is removed first so Items and FilesEdited do not hold it
							// twice once it is added back below.
							this.parmedit.Items.Remove(parmItem);
							this.parmedit.FilesEdited.Remove(parmItem.ParPath);
							if (comboBox.SelectedItem != null)
							{
								ResultItem resultItem = comboBox.SelectedItem as ResultItem;
								if (resultItem != null)
								{
									// Backslashes and double slashes become dots, so a\b//c turns
									// into a.b.c; a single slash is left as it is.
									parmItem.Dr = resultItem.XPath.Replace("\\", ".").Replace("//", ".");
                                    Utils.AddFilesEdited(this.parmedit.FilesEdited, parmItem, string.Empty, string.Empty);
									this.parmedit.Items.Add(parmItem);
                                    TagNameValue item = new TagNameValue(Utils.ConvertParNameToTagName(parmItem.ParXPath, parmItem.ParPath) + "$Dr", parmItem.Dr);
									this.tagNamesToSave.Add(item);
                                    parmItem.FontColor = Utils.changedBrush;
									this.UpdateMeterWindow(this.Meter.Name);
								}
							}
						}
					}
				}
			}
			catch (Exception tobelogged)
			{
                Utils.WriteException(tobelogged, string.Empty);
			}
		}

		/// <summary>
		/// Runs only while the weighting collection is null, so later InitCorrection calls keep the
		/// existing collections and bindings.
		/// </summary>
		private void InitComposite()
		{
			if (this.mCompositeWeightingFactors == null)
			{
				this.mCompositeWeightingFactors = new colWeightingFactors();
				this.mCompositeWeightingFactors.Init(this.Tags);
				this.listcompfactor.ItemsSource = this.mCompositeWeightingFactors;
				this.mCompositeFTFactors = new colFTFactors();
				this.mCompositeFTFactors.Init(this.Tags);
				this.listftfactors.ItemsSource = this.mCompositeFTFactors;
			}
		}

		/// <summary>
		/// Picks the radio button from DensityViscosity_Mode: 1 checks Live and any other value
		/// checks Static, so the calculated mode is never chosen here. Checking the button runs
		/// DenViscMode_Checked, which rebinds the boxes. Nothing happens on an empty tag list.
		/// </summary>
		private void InitDVMode()
		{
			if (this.Tags.Count > 0)
			{
                double mode = Convert.ToDouble(this.Tags["DensityViscosity_Mode"].Value);
                if (mode == 1.0 || mode == 1.0)
                {
					this.radGCInputLive.IsChecked = new bool?(true);
					if (this.Tags != null && this.Tags["LiveGasDensity"] != null)
					{
						this.txtDensity.IsEnabled = this.Tags["LiveGasDensity"].Enabled;
					}
					if (this.Tags != null && this.Tags["LiveGasViscosity"] != null)
					{
						this.txtViscosity.IsEnabled = this.Tags["LiveGasViscosity"].Enabled;
					}
				}
				else
				{
					this.radDensityViscosityInputStatic.IsChecked = new bool?(true);
					if (this.Tags != null && this.Tags["StaticGasDensity"] != null)
					{
						this.txtDensity.IsEnabled = this.Tags["StaticGasDensity"].Enabled;
					}
					if (this.Tags != null && this.Tags["StaticGasViscosity"] != null)
					{
						this.txtViscosity.IsEnabled = this.Tags["StaticGasViscosity"].Enabled;
					}
				}
			}
		}

		private void InitGasComp()
		{
			// Loads mole percentages into gList, then runs UpdateUI to bind the boxes for the
			// current density/viscosity and pressure/temperature modes.
			this.InitGasGrid();
			this.UpdateUI();
		}

        /// <summary>
        /// The reverse of the GList setter: each MolPercent tag's value is copied into the gList
        /// entry with the same Name. Tags without a matching entry are skipped, and a non-numeric
        /// value throws.
        /// </summary>
        private void InitGasGrid()
        {
            foreach (WPFIssTag wpftag in this.Tags)
            {
                if (wpftag.GenericName.Contains("MolPercent"))
                {
                    for (int i = 0; i < this.gList.Length; i++)
                    {
                        if (wpftag.GenericName == this.gList[i].Name)
                        {
                            this.gList[i].MolPct = Convert.ToDouble(wpftag.Value.ToString());
                        }
                    }
                }
            }
        }

		/// <summary>
		/// Binds the geometry mode combo and the signal-selection combos to their parameters, found
		/// by a tag name built from the parameter path and I01. Each ParmItem found is stored in
		/// its combo's Tag and sets the enabled state, caption and colour before the choices are
		/// filled. A parameter missing from the list leaves its combo untouched.
		/// </summary>
		private void InitGeomCorr(ParmTreeManager InParmManager)
		{
			ParmItem parmItem = InParmManager.Listofparmitems[Utils.ConvertParNameToTagName("GeomCorr/Parameter/GeomCorr_Mode", "I01")] as ParmItem;
			if (parmItem != null)
			{
				this.geomCorrModeCB.Tag = parmItem;
				this.geomCorrModeCB.Foreground = parmItem.FontColor;
				this.LoadComboBoxContent(parmItem, this.geomCorrModeCB);
			}
			parmItem = (InParmManager.Listofparmitems[Utils.ConvertParNameToTagName("MeasAppl/Input/USM_GeomCorrInput/k_geometry_A", "I01")] as ParmItem);
			if (parmItem != null)
			{
				this.geomCorrkgeoACB.IsEnabled = parmItem.Enabled;
				this.kgeoAlabel.Content = parmItem.Name;
				this.geomCorrkgeoACB.Tag = parmItem;
				this.geomCorrkgeoACB.Foreground = parmItem.FontColor;
				this.LoadEventSignalBoxContent(parmItem, this.geomCorrkgeoACB);
				// The handler is attached after the list is loaded, so the selection made during
				// loading is not reported as a user change.
				this.geomCorrkgeoACB.SelectionChanged += this.IOOutputValueResultCombo_SelectionChanged;
			}
			parmItem = (InParmManager.Listofparmitems[Utils.ConvertParNameToTagName("MeasAppl/Input/USM_GeomCorrInput/k_geometry_B", "I01")] as ParmItem);
			if (parmItem != null)
			{
				this.geomCorrkgeoBCB.IsEnabled = parmItem.Enabled;
				this.kgeoBlabel.Content = parmItem.Name;
				this.geomCorrkgeoBCB.Tag = parmItem;
				this.geomCorrkgeoBCB.Foreground = parmItem.FontColor;
				this.LoadEventSignalBoxContent(parmItem, this.geomCorrkgeoBCB);
				this.geomCorrkgeoBCB.SelectionChanged += this.IOOutputValueResultCombo_SelectionChanged;
			}
			parmItem = (InParmManager.Listofparmitems[Utils.ConvertParNameToTagName("MeasAppl/Input/USM_GeomCorrInput/k_geometry_C", "I01")] as ParmItem);
			if (parmItem != null)
			{
				this.geomCorrkgeoCCB.IsEnabled = parmItem.Enabled;
				this.kgeoClabel.Content = parmItem.Name;
				this.geomCorrkgeoCCB.Tag = parmItem;
				this.geomCorrkgeoCCB.Foreground = parmItem.FontColor;
				this.LoadEventSignalBoxContent(parmItem, this.geomCorrkgeoCCB);
				this.geomCorrkgeoCCB.SelectionChanged += this.IOOutputValueResultCombo_SelectionChanged;
			}
			string path = Utils.ConvertParNameToTagName("MeasAppl/Input/USM_GeomCorrInput/k_geometry", "I01");
			parmItem = (InParmManager.Listofparmitems[path] as ParmItem);
			if (parmItem != null)
			{
				this.geomCorrkgeoCB.IsEnabled = parmItem.Enabled;
				this.kgeolabel.Content = parmItem.Name;
				this.geomCorrkgeoCB.Tag = parmItem;
				this.geomCorrkgeoCB.Foreground = parmItem.FontColor;
				this.LoadEventSignalBoxContent(parmItem, this.geomCorrkgeoCB);
				this.geomCorrkgeoCB.SelectionChanged += this.IOOutputValueResultCombo_SelectionChanged;
			}
			path = Utils.ConvertParNameToTagName("MeasAppl/Input/USM_GeomCorrInput/Status", "I01");
			parmItem = (InParmManager.Listofparmitems[path] as ParmItem);
			if (parmItem != null)
			{
				this.geomCorrkgeoStatusCB.IsEnabled = parmItem.Enabled;
				this.kgeoStatuslabel.Content = parmItem.Name;
				this.geomCorrkgeoStatusCB.Tag = parmItem;
				this.geomCorrkgeoStatusCB.Foreground = parmItem.FontColor;
				this.LoadEventSignalBoxContent(parmItem, this.geomCorrkgeoStatusCB);
				this.geomCorrkgeoStatusCB.SelectionChanged += this.IOOutputValueResultCombo_SelectionChanged;
			}
			path = Utils.ConvertParNameToTagName("MeasAppl/Input/USM_DensViscInput/p_actual", "I01");
			parmItem = (InParmManager.Listofparmitems[path] as ParmItem);
			if (parmItem != null)
			{
				this.pressureCB.IsEnabled = parmItem.Enabled;
				this.pressurelabel.Content = parmItem.Name;
				this.pressureCB.Tag = parmItem;
				this.pressureCB.Foreground = parmItem.FontColor;
				this.LoadEventSignalBoxContent(parmItem, this.pressureCB);
				this.pressureCB.SelectionChanged += this.IOOutputValueResultCombo_SelectionChanged;
			}
			path = Utils.ConvertParNameToTagName("MeasAppl/Input/USM_DensViscInput/T_actual", "I01");
			parmItem = (InParmManager.Listofparmitems[path] as ParmItem);
			if (parmItem != null)
			{
				this.temperatureCB.IsEnabled = parmItem.Enabled;
				this.temperaturelabel.Content = parmItem.Name;
				this.temperatureCB.Tag = parmItem;
				this.temperatureCB.Foreground = parmItem.FontColor;
				this.LoadEventSignalBoxContent(parmItem, this.temperatureCB);
				this.temperatureCB.SelectionChanged += this.IOOutputValueResultCombo_SelectionChanged;
			}
			path = Utils.ConvertParNameToTagName("MeasAppl/Input/USM_DensViscInput/Density", "I01");
			parmItem = (InParmManager.Listofparmitems[path] as ParmItem);
			if (parmItem != null)
			{
				this.densityCB.IsEnabled = parmItem.Enabled;
				this.densitylabel.Content = parmItem.Name;
				this.densityCB.Tag = parmItem;
				this.densityCB.Foreground = parmItem.FontColor;
				this.LoadEventSignalBoxContent(parmItem, this.densityCB);
				this.densityCB.SelectionChanged += this.IOOutputValueResultCombo_SelectionChanged;
			}
			path = Utils.ConvertParNameToTagName("MeasAppl/Input/USM_DensViscInput/Viscosity", "I01");
			parmItem = (InParmManager.Listofparmitems[path] as ParmItem);
			if (parmItem != null)
			{
				this.viscosityCB.IsEnabled = parmItem.Enabled;
				this.viscositylabel.Content = parmItem.Name;
				this.viscosityCB.Tag = parmItem;
				this.viscosityCB.Foreground = parmItem.FontColor;
				this.LoadEventSignalBoxContent(parmItem, this.viscosityCB);
				this.viscosityCB.SelectionChanged += this.IOOutputValueResultCombo_SelectionChanged;
			}
			path = Utils.ConvertParNameToTagName("MeasAppl/Input/USM_DensViscInput/Status", "I01");
			parmItem = (InParmManager.Listofparmitems[path] as ParmItem);
			if (parmItem != null)
			{
				this.densviscstatusCB.IsEnabled = parmItem.Enabled;
				this.densviscstatuslabel.Content = parmItem.Name;
				this.densviscstatusCB.Tag = parmItem;
				this.densviscstatusCB.Foreground = parmItem.FontColor;
				this.LoadEventSignalBoxContent(parmItem, this.densviscstatusCB);
				this.densviscstatusCB.SelectionChanged += this.IOOutputValueResultCombo_SelectionChanged;
			}
			// The geometry pressure/temperature panel is shown only when the parameter list
			// contains GeomCorr/Parameter/Pressure.
			path = Utils.ConvertParNameToTagName("GeomCorr/Parameter/Pressure", "I01");
			parmItem = (InParmManager.Listofparmitems[path] as ParmItem);
			if (parmItem != null)
			{
				this.GeomPTStackPanel.Visibility = Visibility.Visible;
			}
			else
			{
				this.GeomPTStackPanel.Visibility = Visibility.Collapsed;
			}
		}

		/// <summary>
		/// Builds the forward and reverse tables once and titles each Q column with its first row's
		/// unit, so a unit U shows as Q [U]. The mode combo is chosen from two tags:
		/// LinearizationOnOff 0 gives None; otherwise LinearizationMode 0 gives Table and 1 gives
		/// Polynomial. Any failure, such as an empty table or a missing tag, is logged and the
		/// remaining steps are skipped.
		/// </summary>
		private void InitLinearization()
		{
			try
			{
				if (this.mLinearizationTableForward == null && this.Tags.Count > 0)
				{
					this.mLinearizationTableForward = new LinearizationTable();
					this.mLinearizationTableForward.Init(this.Tags, LinearizationTable.enumDirection.eForward);
					this.listlinearizationforward.ItemsSource = this.mLinearizationTableForward;
					this.QColumnFwdName.Header = "Q [" + this.mLinearizationTableForward.Item(0).QTag.Unit + "]";
				}
				if (this.mLinearizationTableReverse == null && this.Tags.Count > 0)
				{
					this.mLinearizationTableReverse = new LinearizationTable();
					this.mLinearizationTableReverse.Init(this.Tags, LinearizationTable.enumDirection.eReverse);
					this.listlinearizationreverse.ItemsSource = this.mLinearizationTableReverse;
					this.QColumnRevName.Header = "Q [" + this.mLinearizationTableReverse.Item(0).QTag.Unit + "]";
				}
				if (this.Tags["LinearizationOnOff"].Value.ToString() == "0")
				{
					this.cmbLineariationMode.SelectedIndex = 0;
					this.cmbLineariationMode.IsEnabled = this.Tags["LinearizationOnOff"].Enabled;
				}
				else if (this.Tags["LinearizationMode"].Value.ToString() == "0")
				{
					this.cmbLineariationMode.SelectedIndex = 1;
					// The enabled state is narrowed to the tag's flag only while the combo is
					// enabled and the meter is connected.
					if (this.cmbLineariationMode.IsEnabled && this.Meter.IsConnectedToMeter)
					{
						this.cmbLineariationMode.IsEnabled = this.Tags["LinearizationMode"].Enabled;
					}
				}
				else if (this.Tags["LinearizationMode"].Value.ToString() == "1")
				{
					this.cmbLineariationMode.SelectedIndex = 2;
					if (this.cmbLineariationMode.IsEnabled && this.Meter.IsConnectedToMeter)
					{
						this.cmbLineariationMode.IsEnabled = this.Tags["LinearizationMode"].Enabled;
					}
				}
				// AdjustOnOff's value is used directly as the combo index: 0 is Off and 1 is On.
				this.cmbAdjustmentMode.SelectedIndex = Convert.ToInt32(this.Tags["AdjustOnOff"].Value.ToString());
			}
			catch (Exception tobelogged)
			{
				Utils.WriteException(tobelogged, string.Empty);
			}
		}

        /// <summary>
        /// Builds the profile rows once, then hides each column whose path kind the configuration
        /// lacks. A hidden column gets width 0, and its cell text boxes are hidden by Tag: 1 axial,
        /// 2 swirl, 3 half square, matching the XAML templates. The custom column (Tag 4) always
        /// stays.
        /// </summary>
        private void InitProfile(PathConfigurations pathconfig)
        {
            if (this.mProfileCorrection == null && this.Tags.Count > 0)
            {
                this.mProfileCorrection = new colProfileCorretion();
                this.mProfileCorrection.Init(this.Tags, KProfileStartTag);
                this.listprofile.ItemsSource = this.mProfileCorrection;
                int[] halfSquarePaths = pathconfig.GetHalfSquarePaths();
                int[] axialPaths = pathconfig.GetAxialPaths();
                int[] swirlPaths = pathconfig.GetSwirlPaths();
                if (halfSquarePaths.Length == 0)
                {
                    this.ProfileHSGrid.Width = 0.0;
                    foreach (TextBox textBox in Utils.FindVisualChildren<TextBox>(this.listprofile, false))
                    {
                        if (textBox.Tag.ToString() == "3")
                        {
                            textBox.Visibility = Visibility.Hidden;
                        }
                    }
                }
                if (axialPaths.Length == 0)
                {
                    this.ProfileAxialGrid.Width = 0.0;
                    foreach (TextBox textBox in Utils.FindVisualChildren<TextBox>(this.listprofile, false))
                    {
                        if (textBox.Tag.ToString() == "1")
                        {
                            textBox.Visibility = Visibility.Hidden;
                        }
                    }
                }
                if (swirlPaths.Length == 0)
                {
                    this.ProfileSwirlGrid.Width = 0.0;
                    foreach (Control control in Utils.FindVisualChildren<TextBox>(this.listprofile, false))
                    {
                        if (control.Tag.ToString() == "2")
                        {
                            control.Visibility = Visibility.Hidden;
                        }
                    }
                }
            }
        }

		/// <summary>
		/// Recomputes density and viscosity whenever both the pressure and temperature boxes have
		/// text, showing a wait cursor meanwhile.
		/// </summary>
		private void InputParam_GotFocus(object sender, RoutedEventArgs e)
		{
			try
			{
				if (this.txtPressure.Text != string.Empty && this.txtTemperature.Text != string.Empty)
				{
					this.Cursor = Cursors.Wait;
					this.CalculateDensityViscosity();
					this.Cursor = Cursors.Arrow;
				}
				// The snapshot is taken after the recalculation, so a value rewritten by it counts
				// as the starting point rather than as a user edit.
				this.oldValue = Utils.SaveOldValue(sender);
			}
			catch (Exception tobelogged)
			{
				Utils.WriteException(tobelogged, string.Empty);
			}
		}

		/// <summary>
		/// Validates and queues an edit from any TextBoxUnit. Invalid text turns the box red and
		/// nothing is queued. Valid text clears the red and recomputes density and viscosity. If
		/// the value changed and the box carries a WPFIssTag, that tag's entry is replaced with the
		/// value converted to meter units.
		/// </summary>
		private void InputParam_LostFocus(object sender, RoutedEventArgs e)
		{
			try
			{
				if (Utils.IsValidTextBoxNumber(((TextBoxUnit)sender).Text))
				{
					if (((TextBoxUnit)sender).Foreground == Brushes.Red)
					{
						((TextBoxUnit)sender).Foreground = Utils.defaultBrush;
					}
					if (this.txtPressure.Text != string.Empty && this.txtTemperature.Text != string.Empty)
					{
						this.Cursor = Cursors.Wait;
						this.CalculateDensityViscosity();
						this.Cursor = Cursors.Arrow;
					}
					if (Utils.CheckIfValueChanged(sender, this.oldValue) && ((TextBoxUnit)sender).WPFIssTag != null)
					{
						foreach (TagNameValue tagNameValue in this.tagNamesToSave)
						{
							if (tagNameValue.TagName == ((TextBoxUnit)sender).WPFIssTag.Name)
							{
								this.tagNamesToSave.Remove(tagNameValue);
								break;
							}
						}
						string tagValue;
						if (this.Meter.Units == "US")
						{
							// Reads e.OriginalSource, the inner TextBox where the focus change
							// started, rather than the TextBoxUnit itself.
							tagValue = ConversionFactors.ConvertFromUSValueToMeter(Convert.ToDouble(((TextBox)e.OriginalSource).Text), ((TextBoxUnit)sender).WPFIssTag.MetricUnit, this.Meter.Preferences, this.Meter.Version28, ((TextBoxUnit)sender).WPFIssTag.Ph).ToString();
						}
						else
						{
							tagValue = ConversionFactors.ConvertFromMetricValueToMeter(Convert.ToDouble(((TextBox)e.OriginalSource).Text), ((TextBoxUnit)sender).WPFIssTag.MetricUnit, this.Meter.Preferences, true, this.Meter.Version28, ((TextBoxUnit)sender).WPFIssTag.Ph).ToString();
						}
						TagNameValue item = new TagNameValue(((TextBoxUnit)sender).WPFIssTag.Name, tagValue);
						this.tagNamesToSave.Add(item);
						// Both sides are rounded to five decimals. With TrueValue 1.234561 and a
						// converted 1.234559, both give 1.23456, so the tag gets the default
						// colour although the entry stays queued. Otherwise the tag is coloured as
						// changed and the window title gets its asterisk.
						if (Math.Round(Convert.ToDouble(((TextBoxUnit)sender).WPFIssTag.TrueValue), 5) == Math.Round(Convert.ToDouble(tagValue), 5))
						{
							((TextBoxUnit)sender).WPFIssTag.FontColor = Utils.defaultBrush;
						}
						else
						{
							((TextBoxUnit)sender).WPFIssTag.FontColor = Utils.changedBrush;
							this.UpdateMeterWindow(this.Meter.Name);
						}
					}
				}
				else
				{
					((TextBoxUnit)sender).Foreground = Brushes.Red;
				}
			}
			catch (Exception tobelogged)
			{
				Utils.WriteException(tobelogged, string.Empty);
			}
		}

		/// <summary>
		/// Fills combo with the parameter's allowed values and selects the one equal to pi.Val. If
		/// Val also parses as an integer, SelectedIndex is then set to that number and takes
		/// precedence, so a Val of 2 selects the third item whatever its value. Errors are logged.
		/// </summary>
		private void LoadComboBoxContent(ParmItem pi, ComboBox combo)
		{
			try
			{
				combo.Items.Clear();
				foreach (ParmValue parmValue in this.parmmanager.GetParmValueItems(pi))
				{
					combo.Items.Add(parmValue);
					if (parmValue.Value == pi.Val)
					{
						combo.SelectedItem = parmValue;
					}
				}
				int index = -1;
				if (int.TryParse(pi.Val, out index))
				{
					combo.SelectedIndex = index;
				}
				combo.IsEnabled = pi.Enabled;
			}
			catch (Exception tobelogged)
			{
				Utils.WriteException(tobelogged, string.Empty);
			}
		}

		/// <summary>
		/// Lists the result items a parameter can be linked to and selects the one its Dr names.
		/// Results are looked up by the linked parameter's Val when LinkXPath is set, otherwise by
		/// the parameter's own Ph, otherwise by "None".
		/// </summary>
		private void LoadEventSignalBoxContent(ParmItem pi, ComboBox combo)
		{
			combo.Items.Clear();
			combo.Tag = pi;
			combo.IsEnabled = pi.Enabled;
			List<ResultItem> list;
			if (pi.LinkXPath != string.Empty)
			{
				ParmItem parmItem = this.parmmanager.GetParmItemByXPath(pi.LinkXPath, false, true, "I01");
				list = this.parmmanager.GetResultsByPh(parmItem.Val, true, string.Empty, false);
			}
			else if (pi.Ph != null)
			{
				list = this.parmmanager.GetResultsByPh(pi.Ph, true, string.Empty, false);
			}
			else
			{
				list = this.parmmanager.GetResultsByPh("None", true, string.Empty, false);
			}
			foreach (ResultItem resultItem in list)
			{
				combo.Items.Add(resultItem);
				// PathName is normalised to the dotted Dr form: A/B/C becomes A.B.C and then
				// A.I01.B.C, with .I01 inserted before the first dot unless I01 already appears.
				// Either this form or the raw PathName may match Dr.
				string dottedPath = resultItem.PathName.Replace("/", ".");
				int firstDot = dottedPath.IndexOf(".");
				if (firstDot != -1 && !dottedPath.Contains("I01"))
				{
					dottedPath = dottedPath.Insert(firstDot, ".I01");
				}
				if (pi.Dr == dottedPath || pi.Dr == resultItem.PathName)
				{
					combo.SelectedItem = resultItem;
				}
			}
		}

		private void DenViscMode_Checked(object sender, RoutedEventArgs e)
		{
			// Shared by all three radio buttons. UpdateUI rebinds the boxes, and recalculates in
			// table mode, before SaveDVMode queues the mode.
			this.UpdateUI();
			this.SaveDVMode();
		}

		private void RaisePropertyChanged(string propertyname)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyname));
			}
		}

		/// <summary>
		/// Removes the first entry whose TagName equals the tag's Name. It enumerates the given
		/// sequence but removes from tagNamesToSave, so callers pass tagNamesToSave itself. The
		/// break right after Remove keeps the enumerator from advancing over a changed list, which
		/// would throw.
		/// </summary>
		private void RemoveTagNameValueFromList(WPFIssTag s, IEnumerable<TagNameValue> tagnamevaluelist)
		{
			using (IEnumerator<TagNameValue> enumerator = tagnamevaluelist.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					TagNameValue item = enumerator.Current;
					if (item.TagName == s.Name)
					{
						this.tagNamesToSave.Remove(item);
						break;
					}
				}
			}
		}

		private void SaveDVMode()
		{
			string[] tagenums = new string[]
			{
				"MODE_T_STATIC_LR",
				"MODE_T_LIVE_LR"
			};
			// Only Live maps to index 1. Static and the calculated mode both queue
			// MODE_T_STATIC_LR, consistent with table mode writing its results into the static
			// tags.
			int comboboxindex = (this.radGCInputLive.IsChecked == new bool?(true)) ? 1 : 0;
			this.ComboBoxSelectionChanged("DensityViscosity_Mode", tagenums, comboboxindex);
		}

		private void USMGeomCorrOnOffCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Index 0 is Off and 1 is On, matching the usmgeomcorroff and usmgeomcorron item
			// order.
			string[] tagenums = new string[]
			{
				"MODE_T_OFF_LR",
				"MODE_T_ON_LR"
			};
			this.ComboBoxSelectionChanged("GeomertyCorrectionOnOff", tagenums, this.USMGeomCorrOnOff.SelectedIndex);
		}

		/// <summary>
		/// Central refresh: ConfigDVMode first rewires the density and viscosity boxes, and then
		/// pressure and temperature are bound for the PT mode. Static binds the static tags,
		/// editable according to their Enabled flags. Live shows the measured tags disabled, with
		/// no WPFIssTag, so nothing is queued. Live with error values edits the static tags under
		/// an ErrorValues header.
		/// </summary>
		private void UpdateUI()
		{
			try
			{
				this.ConfigDVMode();
				// The cast relies on the combo order Static, Live, Live with error values matching
				// EPTInputTypes. An index of -1 matches no case, leaving the pressure and
				// temperature bindings as they were.
				TabCorrection.EPTInputTypes eptinputTypes = (TabCorrection.EPTInputTypes)this.cmbPTMode.SelectedIndex;
				if (eptinputTypes != TabCorrection.EPTInputTypes.eStatic)
				{
					if (eptinputTypes != TabCorrection.EPTInputTypes.eLive)
					{
						if (eptinputTypes == TabCorrection.EPTInputTypes.eLiveWithErrorVal)
						{
							Binding binding = new Binding("[DensViscStaticTemperature].UserValue")
							{
								StringFormat = "F4"
							};
							this.txtTemperature.SetBinding(TextBoxUnit.TextBoxTextProperty, binding);
							this.txtTemperature.Text = string.Format("{0:0.0000}", Convert.ToDouble(this.Tags["DensViscStaticTemperature"].UserValue));
							this.txtTemperature.WPFIssTag = this.Tags["DensViscStaticTemperature"];
							Binding binding2 = new Binding("[DensViscStaticTemperature].Unit");
							this.txtTemperature.SetBinding(TextBoxUnit.LabelTextProperty, binding2);
							this.txtTemperature.LabelText = this.Tags["DensViscStaticTemperature"].Unit;
							binding = new Binding("[DensViscStaticPressure].UserValue")
							{
								StringFormat = "F4"
							};
							this.txtPressure.SetBinding(TextBoxUnit.TextBoxTextProperty, binding);
							this.txtPressure.Text = string.Format("{0:0.0000}", Convert.ToDouble(this.Tags["DensViscStaticPressure"].UserValue));
							this.txtPressure.WPFIssTag = this.Tags["DensViscStaticPressure"];
							binding2 = new Binding("[DensViscStaticPressure].Unit");
							this.txtPressure.SetBinding(TextBoxUnit.LabelTextProperty, binding2);
							// The pressure caption comes from PressureUnit, which ConfigDVLabel
							// sets, rather than from the tag's own unit, so the gauge or absolute
							// suffix shows.
							this.txtPressure.LabelText = this.PressureUnit;
							this.grpPTValues.Header = this.mLanguage.GetText("ErrorValues", new object[0]);
							this.txtPressure.IsEnabled = this.Tags["DensViscStaticPressure"].Enabled;
							this.txtTemperature.IsEnabled = this.Tags["DensViscStaticTemperature"].Enabled;
						}
					}
					else
					{
						Binding binding = new Binding("[MeasTemperature].UserValue")
						{
							StringFormat = "F4"
						};
						this.txtTemperature.SetBinding(TextBoxUnit.TextBoxTextProperty, binding);
						if (this.Tags["MeasTemperature"] != null)
						{
							this.txtTemperature.Text = string.Format("{0:0.0000}", Convert.ToDouble(this.Tags["MeasTemperature"].UserValue));
						}
						this.txtTemperature.TextBoxForeground = Utils.defaultBrush;
						this.txtTemperature.WPFIssTag = null;
						Binding binding3 = new Binding("[MeasTemperature].Unit");
						this.txtTemperature.SetBinding(TextBoxUnit.LabelTextProperty, binding3);
						if (this.Tags["MeasTemperature"] != null)
						{
							this.txtTemperature.LabelText = this.Tags["MeasTemperature"].Unit;
						}
						binding = new Binding("[MeasPressure].UserValue")
						{
							StringFormat = "F4"
						};
						this.txtPressure.SetBinding(TextBoxUnit.TextBoxTextProperty, binding);
						if (this.Tags["MeasPressure"] != null)
						{
							this.txtPressure.Text = string.Format("{0:0.0000}", Convert.ToDouble(this.Tags["MeasPressure"].UserValue));
						}
						this.txtPressure.TextBoxForeground = Utils.defaultBrush;
						this.txtPressure.WPFIssTag = null;
						binding3 = new Binding("[MeasPressure].Unit");
						this.txtPressure.SetBinding(TextBoxUnit.LabelTextProperty, binding3);
						this.txtPressure.LabelText = this.PressureUnit;
						this.grpPTValues.Header = this.mLanguage.GetText("LiveValues", new object[0]);
						this.txtPressure.IsEnabled = false;
						this.txtTemperature.IsEnabled = false;
					}
				}
				else
				{
					Binding binding = new Binding("[DensViscStaticTemperature].UserValue")
					{
						StringFormat = "F4"
					};
					this.txtTemperature.SetBinding(TextBoxUnit.TextBoxTextProperty, binding);
					this.txtTemperature.Text = string.Format("{0:0.0000}", Convert.ToDouble(this.Tags["DensViscStaticTemperature"].UserValue));
					Binding binding2 = new Binding("[DensViscStaticTemperature].FontColor");
					this.txtTemperature.SetBinding(TextBoxUnit.TextBoxForegroundProperty, binding2);
					this.txtTemperature.TextBoxForeground = this.Tags["DensViscStaticTemperature"].FontColor;
					this.txtTemperature.WPFIssTag = this.Tags["DensViscStaticTemperature"];
					Binding binding3 = new Binding("[DensViscStaticTemperature].Unit");
					this.txtTemperature.SetBinding(TextBoxUnit.LabelTextProperty, binding3);
					this.txtTemperature.LabelText = this.Tags["DensViscStaticTemperature"].Unit;
					binding = new Binding("[DensViscStaticPressure].UserValue")
					{
						StringFormat = "F4"
					};
					this.txtPressure.SetBinding(TextBoxUnit.TextBoxTextProperty, binding);
					this.txtPressure.Text = string.Format("{0:0.0000}", Convert.ToDouble(this.Tags["DensViscStaticPressure"].UserValue));
					binding2 = new Binding("[DensViscStaticPressure].FontColor");
					this.txtPressure.SetBinding(TextBoxUnit.TextBoxForegroundProperty, binding2);
					this.txtPressure.TextBoxForeground = this.Tags["DensViscStaticPressure"].FontColor;
					this.txtPressure.WPFIssTag = this.Tags["DensViscStaticPressure"];
					binding3 = new Binding("[DensViscStaticPressure].Unit");
					this.txtPressure.SetBinding(TextBoxUnit.LabelTextProperty, binding3);
					this.txtPressure.LabelText = this.PressureUnit;
					this.txtPressure.IsEnabled = true;
					this.txtTemperature.IsEnabled = true;
					this.txtPressure.IsEnabled = this.Tags["DensViscStaticPressure"].Enabled;
					this.txtTemperature.IsEnabled = this.Tags["DensViscStaticTemperature"].Enabled;
					this.grpPTValues.Header = this.mLanguage.GetText("StaticValues", new object[0]);
				}
				// The recalculation comes last so it reads the freshly formatted pressure and
				// temperature text.
				if (this.radGCInputTable.IsChecked == new bool?(true))
				{
					this.CalculateDensityViscosity();
				}
			}
			catch (Exception tobelogged)
			{
				Utils.WriteException(tobelogged, string.Empty);
			}
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			// Rewires the boxes each time the control is loaded; ConfigDVMode runs twice, once
			// here and once inside UpdateUI. Errors are logged.
			try
			{
				this.ConfigDVMode();
				this.UpdateUI();
			}
			catch (Exception tobelogged)
			{
				Utils.WriteException(tobelogged, string.Empty);
			}
		}

		/// <summary>
		/// Checks each change to a weighting factor cell. Valid text from the Tag 1 column replaces
		/// the row's queued entry through Utils.SaveTagChanged and takes the changed colour, while
		/// invalid text turns red. The DontSave flag does not gate this handler.
		/// </summary>
		private void CompFactorsTextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			try
			{
				if (Utils.IsValidTextBoxNumber(((TextBox)sender).Text))
				{
					if (((TextBox)sender).Foreground == Brushes.Red)
					{
						((TextBox)sender).Foreground = Utils.defaultBrush;
					}
					string tagValue = ((TextBox)sender).Text;
					int column = Convert.ToInt32(((TextBox)sender).Tag);
					clsWeightingFactor clsWeightingFactor = (clsWeightingFactor)((TextBox)sender).DataContext;
					if (clsWeightingFactor != null && column == 1)
					{
						this.RemoveTagNameValueFromList(clsWeightingFactor.WeightingFactorTag, this.tagNamesToSave);
						this.tagNamesToSave.Add(Utils.SaveTagChanged(tagValue, clsWeightingFactor.WeightingFactorTag, this.Meter.Preferences, this.Meter.Units));
					}
					((TextBox)sender).Foreground = Utils.changedBrush;
				}
				else
				{
					((TextBox)sender).Foreground = Brushes.Red;
				}
			}
			catch (Exception tobelogged)
			{
				Utils.WriteException(tobelogged, string.Empty);
			}
		}

        /// <summary>
        /// Same pattern as the weighting factors. The cell's Tag picks the column, and with it the
        /// row tag to requeue: 1 axial, 2 swirl, 3 half square, 4 custom; Tag 0 queues nothing.
        /// </summary>
        private void ProfileTextBox_Changed(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (Utils.IsValidTextBoxNumber(((TextBox)sender).Text))
                {
                    if (((TextBox)sender).Foreground == Brushes.Red)
                    {
                        ((TextBox)sender).Foreground = Utils.defaultBrush;
                    }
                    string tagValue = ((TextBox)sender).Text;
                    int column = Convert.ToInt32(((TextBox)sender).Tag);
                    clsProfileCorrection dataContext = (clsProfileCorrection)((TextBox)sender).DataContext;
                    if (dataContext != null && column != 0)
                    {
                        if (column == 1)
                        {
                            this.RemoveTagNameValueFromList(dataContext.ProfileAxialTag, this.tagNamesToSave);
                            this.tagNamesToSave.Add(Utils.SaveTagChanged(tagValue, dataContext.ProfileAxialTag, this.Meter.Preferences, this.Meter.Units));
                        }
                        else if (column == 2)
                        {
                            this.RemoveTagNameValueFromList(dataContext.ProfileSwirlTag, this.tagNamesToSave);
                            this.tagNamesToSave.Add(Utils.SaveTagChanged(tagValue, dataContext.ProfileSwirlTag, this.Meter.Preferences, this.Meter.Units));
                        }
                        else if (column == 3)
                        {
                            this.RemoveTagNameValueFromList(dataContext.ProfileHalfSquareTag, this.tagNamesToSave);
                            this.tagNamesToSave.Add(Utils.SaveTagChanged(tagValue, dataContext.ProfileHalfSquareTag, this.Meter.Preferences, this.Meter.Units));
                        }
                        else if (column == 4)
                        {
                            this.RemoveTagNameValueFromList(dataContext.ProfileCustomTag, this.tagNamesToSave);
                            this.tagNamesToSave.Add(Utils.SaveTagChanged(tagValue, dataContext.ProfileCustomTag, this.Meter.Preferences, this.Meter.Units));
                        }
                    }
                    ((TextBox)sender).Foreground = Utils.changedBrush;
                }
                else
                {
                    ((TextBox)sender).Foreground = Brushes.Red;
                }
            }
            catch (Exception tobelogged)
            {
                Utils.WriteException(tobelogged, string.Empty);
            }
        }

		/// <summary>
		/// Same pattern as the weighting factors, for the FT factor column with Tag 1.
		/// </summary>
		private void FTFactorsTextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			try
			{
				if (Utils.IsValidTextBoxNumber(((TextBox)sender).Text))
				{
					if (((TextBox)sender).Foreground == Brushes.Red)
					{
						((TextBox)sender).Foreground = Utils.defaultBrush;
					}
					string tagValue = ((TextBox)sender).Text;
					int column = Convert.ToInt32(((TextBox)sender).Tag);
					clsFTFactor clsFTFactor = (clsFTFactor)((TextBox)sender).DataContext;
					if (clsFTFactor != null && column == 1)
					{
						this.RemoveTagNameValueFromList(clsFTFactor.FTFactorTag, this.tagNamesToSave);
						this.tagNamesToSave.Add(Utils.SaveTagChanged(tagValue, clsFTFactor.FTFactorTag, this.Meter.Preferences, this.Meter.Units));
					}
					((TextBox)sender).Foreground = Utils.changedBrush;
				}
				else
				{
					((TextBox)sender).Foreground = Brushes.Red;
				}
			}
			catch (Exception tobelogged)
			{
				Utils.WriteException(tobelogged, string.Empty);
			}
		}

		/// <summary>
		/// Tag 0 is the Q column and Tag 1 the factor column; each requeues the matching tag of the
		/// row bound to the cell.
		/// </summary>
		private void ListForwardTextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			try
			{
				if (Utils.IsValidTextBoxNumber(((TextBox)sender).Text))
				{
					if (((TextBox)sender).Foreground == Brushes.Red)
					{
						((TextBox)sender).Foreground = Utils.defaultBrush;
					}
					string tagValue = ((TextBox)sender).Text;
					int column = Convert.ToInt32(((TextBox)sender).Tag);
					clsLinearizationTableItem clsLinearizationTableItem = (clsLinearizationTableItem)((TextBox)sender).DataContext;
					if (clsLinearizationTableItem != null)
					{
						if (column == 0)
						{
							this.RemoveTagNameValueFromList(clsLinearizationTableItem.QTag, this.tagNamesToSave);
							this.tagNamesToSave.Add(Utils.SaveTagChanged(tagValue, clsLinearizationTableItem.QTag, this.Meter.Preferences, this.Meter.Units));
						}
						else if (column == 1)
						{
							this.RemoveTagNameValueFromList(clsLinearizationTableItem.FactorTag, this.tagNamesToSave);
							this.tagNamesToSave.Add(Utils.SaveTagChanged(tagValue, clsLinearizationTableItem.FactorTag, this.Meter.Preferences, this.Meter.Units));
						}
					}
					((TextBox)sender).Foreground = Utils.changedBrush;
				}
				else
				{
					((TextBox)sender).Foreground = Brushes.Red;
				}
			}
			catch (Exception tobelogged)
			{
				Utils.WriteException(tobelogged, string.Empty);
			}
		}

		/// <summary>
		/// Same as the forward handler, applied to cells of the reverse table.
		/// </summary>
		private void ListReverseTextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			try
			{
				if (Utils.IsValidTextBoxNumber(((TextBox)sender).Text))
				{
					if (((TextBox)sender).Foreground == Brushes.Red)
					{
						((TextBox)sender).Foreground = Utils.defaultBrush;
					}
					string tagValue = ((TextBox)sender).Text;
					int column = Convert.ToInt32(((TextBox)sender).Tag);
					clsLinearizationTableItem clsLinearizationTableItem = (clsLinearizationTableItem)((TextBox)sender).DataContext;
					if (clsLinearizationTableItem != null)
					{
						if (column == 0)
						{
							this.RemoveTagNameValueFromList(clsLinearizationTableItem.QTag, this.tagNamesToSave);
							this.tagNamesToSave.Add(Utils.SaveTagChanged(tagValue, clsLinearizationTableItem.QTag, this.Meter.Preferences, this.Meter.Units));
						}
						else if (column == 1)
						{
							this.RemoveTagNameValueFromList(clsLinearizationTableItem.FactorTag, this.tagNamesToSave);
							this.tagNamesToSave.Add(Utils.SaveTagChanged(tagValue, clsLinearizationTableItem.FactorTag, this.Meter.Preferences, this.Meter.Units));
						}
					}
					((TextBox)sender).Foreground = Utils.changedBrush;
				}
				else
				{
					((TextBox)sender).Foreground = Brushes.Red;
				}
			}
			catch (Exception tobelogged)
			{
				Utils.WriteException(tobelogged, string.Empty);
			}
		}

        /// <summary>
        /// Re-hides the columns the path configuration lacks, then passes the visible column count
        /// to Utils.MakeListBoxLikeGrid for key navigation. The count adds one for each path kind
        /// present plus one for the custom column that always shows, so with only axial paths it is
        /// 2.
        /// </summary>
        private void Listprofile_KeyUp(object sender, KeyEventArgs e)
        {
            int[] halfSquarePaths = this.Meter.PathConfigurations.GetHalfSquarePaths();
            int[] axialPaths = this.Meter.PathConfigurations.GetAxialPaths();
            int[] swirlPaths = this.Meter.PathConfigurations.GetSwirlPaths();
            int columns = 0;
            if (halfSquarePaths.Length != 0)
            {
                columns++;
            }
            else
            {
                foreach (TextBox textBox in Utils.FindVisualChildren3<TextBox>(this.listprofile))
                {
                    if (textBox.Tag.ToString() == "3")
                    {
                        textBox.Visibility = Visibility.Hidden;
                    }
                }
            }
            if (axialPaths.Length != 0)
            {
                columns++;
            }
            else
            {
                foreach (TextBox textBox in Utils.FindVisualChildren3<TextBox>(this.listprofile))
                {
                    if (textBox.Tag.ToString() == "1")
                    {
                        textBox.Visibility = Visibility.Hidden;
                    }
                }
            }
            if (swirlPaths.Length != 0)
            {
                columns++;
            }
            else
            {
                foreach (TextBox textBox in Utils.FindVisualChildren3<TextBox>(this.listprofile))
                {
                    if (textBox.Tag.ToString() == "2")
                    {
                        textBox.Visibility = Visibility.Hidden;
                    }
                }
            }
            columns++;
            Utils.MakeListBoxLikeGrid(this.listprofile, e.Key, columns);
        }

		private void Listlinearizationforward_KeyUp(object sender, KeyEventArgs e)
		{
			// Two columns per row, Q and factor.
			Utils.MakeListBoxLikeGrid(this.listlinearizationforward, e.Key, 2);
		}

		private void Listlinearizationreverse_KeyUp(object sender, KeyEventArgs e)
		{
			Utils.MakeListBoxLikeGrid(this.listlinearizationreverse, e.Key, 2);
		}

		private void Listcompfactor_KeyUp(object sender, KeyEventArgs e)
		{
			// One column per row, the weighting factor.
			Utils.MakeListBoxLikeGrid(this.listcompfactor, e.Key, 1);
		}

		private void Listftfactors_KeyUp(object sender, KeyEventArgs e)
		{
			Utils.MakeListBoxLikeGrid(this.listftfactors, e.Key, 1);
		}

		/// <summary>
		/// Sorts the forward table's non-zero Q rows by ascending Q, each factor moving with its Q,
		/// and keeps leading zero-Q rows at the top. Tags stay at their row positions, and each
		/// sorted pair is written into the tag Values of the row it lands on. Every row's Q and
		/// factor are then requeued and the list is rebound to the new table.
		/// </summary>
		private void fwdlinsortbtn_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				bool foundNonZeroQ = false;
				int leadingZeroRows = 0;
				List<clsLinearizationTableItem> nonZeroRows = new List<clsLinearizationTableItem>();
				for (int i = 0; i < this.mLinearizationTableForward.Count; i++)
				{
					clsLinearizationTableItem clsLinearizationTableItem = this.mLinearizationTableForward.Item(i);
					// leadingZeroRows counts zero-Q rows before the first non-zero one; non-zero rows are
					// collected in their original order.
					if (clsLinearizationTableItem.Q == 0.0 && !foundNonZeroQ)
					{
						leadingZeroRows++;
					}
					else if (clsLinearizationTableItem.Q != 0.0)
					{
						foundNonZeroQ = true;
						nonZeroRows.Add(this.mLinearizationTableForward.Item(i));
					}
				}
				// For example, Q values 0, 30, 10, 20 give one leading zero row and the sorted
				// list 10, 20, 30. Row 0 is kept, and rows 1 to 3 receive 10, 20 and 30 together
				// with their factors.
				List<clsLinearizationTableItem> sortedRows = nonZeroRows.OrderBy((clsLinearizationTableItem data) => data.Q).ToList<clsLinearizationTableItem>();
				LinearizationTable linearizationTable = new LinearizationTable();
				int sortedIndex = 0;
				for (int j = 0; j < this.mLinearizationTableForward.Count; j++)
				{
					clsLinearizationTableItem clsLinearizationTableItem = this.mLinearizationTableForward.Item(j);
					// Leading zero-Q rows are copied unchanged into the new table.
					if (leadingZeroRows != 0)
					{
						leadingZeroRows--;
						clsLinearizationTableItem clsLinearizationTableItem2 = new clsLinearizationTableItem();
						clsLinearizationTableItem2.Factor = clsLinearizationTableItem.Factor;
						clsLinearizationTableItem2.FactorTag = clsLinearizationTableItem.FactorTag;
						clsLinearizationTableItem2.Q = clsLinearizationTableItem.Q;
						clsLinearizationTableItem2.QTag = clsLinearizationTableItem.QTag;
						this.RemoveTagNameValueFromList(clsLinearizationTableItem2.QTag, this.tagNamesToSave);
						this.RemoveTagNameValueFromList(clsLinearizationTableItem2.FactorTag, this.tagNamesToSave);
						this.tagNamesToSave.Add(Utils.SaveTagChanged(clsLinearizationTableItem2.Q.ToString(), clsLinearizationTableItem2.QTag, this.Meter.Preferences, this.Meter.Units));
						this.tagNamesToSave.Add(Utils.SaveTagChanged(clsLinearizationTableItem2.Factor.ToString(), clsLinearizationTableItem2.FactorTag, this.Meter.Preferences, this.Meter.Units));
						linearizationTable.Add(clsLinearizationTableItem2);
					}
					else if (sortedIndex < sortedRows.Count)
					{
						clsLinearizationTableItem clsLinearizationTableItem2 = new clsLinearizationTableItem();
						clsLinearizationTableItem2.Factor = sortedRows[sortedIndex].Factor;
						clsLinearizationTableItem2.FactorTag = clsLinearizationTableItem.FactorTag;
						clsLinearizationTableItem2.FactorTag.Value = sortedRows[sortedIndex].Factor;
						clsLinearizationTableItem2.Q = sortedRows[sortedIndex].Q;
						clsLinearizationTableItem2.QTag = clsLinearizationTableItem.QTag;
						clsLinearizationTableItem2.QTag.Value = sortedRows[sortedIndex].Q;
						linearizationTable.Add(clsLinearizationTableItem2);
						this.RemoveTagNameValueFromList(clsLinearizationTableItem2.QTag, this.tagNamesToSave);
						this.RemoveTagNameValueFromList(clsLinearizationTableItem2.FactorTag, this.tagNamesToSave);
						this.tagNamesToSave.Add(Utils.SaveTagChanged(clsLinearizationTableItem2.Q.ToString(), clsLinearizationTableItem2.QTag, this.Meter.Preferences, this.Meter.Units));
						this.tagNamesToSave.Add(Utils.SaveTagChanged(clsLinearizationTableItem2.Factor.ToString(), clsLinearizationTableItem2.FactorTag, this.Meter.Preferences, this.Meter.Units));
						sortedIndex++;
					}
					else
					{
						// Rows past the end of the sorted values keep their own Q and factor.
						clsLinearizationTableItem clsLinearizationTableItem2 = new clsLinearizationTableItem();
						clsLinearizationTableItem2.Factor = clsLinearizationTableItem.Factor;
						clsLinearizationTableItem2.FactorTag = clsLinearizationTableItem.FactorTag;
						clsLinearizationTableItem2.Q = clsLinearizationTableItem.Q;
						clsLinearizationTableItem2.QTag = clsLinearizationTableItem.QTag;
						this.RemoveTagNameValueFromList(clsLinearizationTableItem2.QTag, this.tagNamesToSave);
						this.RemoveTagNameValueFromList(clsLinearizationTableItem2.FactorTag, this.tagNamesToSave);
						this.tagNamesToSave.Add(Utils.SaveTagChanged(clsLinearizationTableItem2.Q.ToString(), clsLinearizationTableItem2.QTag, this.Meter.Preferences, this.Meter.Units));
						this.tagNamesToSave.Add(Utils.SaveTagChanged(clsLinearizationTableItem2.Factor.ToString(), clsLinearizationTableItem2.FactorTag, this.Meter.Preferences, this.Meter.Units));
						linearizationTable.Add(clsLinearizationTableItem2);
					}
				}
				this.mLinearizationTableForward = linearizationTable;
				// Setting ItemsSource to null first makes the list drop its old items before it
				// binds to the new table.
				this.listlinearizationforward.ItemsSource = null;
				this.listlinearizationforward.ItemsSource = this.mLinearizationTableForward;
				this.listlinearizationforward.InvalidateVisual();
			}
			catch (Exception tobelogged)
			{
				Utils.WriteException(tobelogged, string.Empty);
			}
		}

		/// <summary>
		/// Same algorithm as the forward Sort, applied to the reverse table; here each row is added
		/// to the new table before its values are queued.
		/// </summary>
		private void revlinsortbtn_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				bool foundNonZeroQ = false;
				int leadingZeroRows = 0;
				List<clsLinearizationTableItem> nonZeroRows = new List<clsLinearizationTableItem>();
				for (int i = 0; i < this.mLinearizationTableReverse.Count; i++)
				{
					clsLinearizationTableItem clsLinearizationTableItem = this.mLinearizationTableReverse.Item(i);
					if (clsLinearizationTableItem.Q == 0.0 && !foundNonZeroQ)
					{
						leadingZeroRows++;
					}
					else if (clsLinearizationTableItem.Q != 0.0)
					{
						foundNonZeroQ = true;
						nonZeroRows.Add(this.mLinearizationTableReverse.Item(i));
					}
				}
				List<clsLinearizationTableItem> sortedRows = nonZeroRows.OrderBy((clsLinearizationTableItem data) => data.Q).ToList<clsLinearizationTableItem>();
				LinearizationTable linearizationTable = new LinearizationTable();
				int sortedIndex = 0;
				for (int j = 0; j < this.mLinearizationTableReverse.Count; j++)
				{
					clsLinearizationTableItem clsLinearizationTableItem = this.mLinearizationTableReverse.Item(j);
					if (leadingZeroRows != 0)
					{
						leadingZeroRows--;
						clsLinearizationTableItem clsLinearizationTableItem2 = new clsLinearizationTableItem();
						clsLinearizationTableItem2.Factor = clsLinearizationTableItem.Factor;
						clsLinearizationTableItem2.FactorTag = clsLinearizationTableItem.FactorTag;
						clsLinearizationTableItem2.Q = clsLinearizationTableItem.Q;
						clsLinearizationTableItem2.QTag = clsLinearizationTableItem.QTag;
						linearizationTable.Add(clsLinearizationTableItem2);
						this.RemoveTagNameValueFromList(clsLinearizationTableItem2.QTag, this.tagNamesToSave);
						this.RemoveTagNameValueFromList(clsLinearizationTableItem2.FactorTag, this.tagNamesToSave);
						this.tagNamesToSave.Add(Utils.SaveTagChanged(clsLinearizationTableItem2.Q.ToString(), clsLinearizationTableItem2.QTag, this.Meter.Preferences, this.Meter.Units));
						this.tagNamesToSave.Add(Utils.SaveTagChanged(clsLinearizationTableItem2.Factor.ToString(), clsLinearizationTableItem2.FactorTag, this.Meter.Preferences, this.Meter.Units));
					}
					else if (sortedIndex < sortedRows.Count)
					{
						clsLinearizationTableItem clsLinearizationTableItem2 = new clsLinearizationTableItem();
						clsLinearizationTableItem2.Factor = sortedRows[sortedIndex].Factor;
						clsLinearizationTableItem2.FactorTag = clsLinearizationTableItem.FactorTag;
						clsLinearizationTableItem2.FactorTag.Value = sortedRows[sortedIndex].Factor;
						clsLinearizationTableItem2.Q = sortedRows[sortedIndex].Q;
						clsLinearizationTableItem2.QTag = clsLinearizationTableItem.QTag;
						clsLinearizationTableItem2.QTag.Value = sortedRows[sortedIndex].Q;
						linearizationTable.Add(clsLinearizationTableItem2);
						this.RemoveTagNameValueFromList(clsLinearizationTableItem2.QTag, this.tagNamesToSave);
						this.RemoveTagNameValueFromList(clsLinearizationTableItem2.FactorTag, this.tagNamesToSave);
						this.tagNamesToSave.Add(Utils.SaveTagChanged(clsLinearizationTableItem2.Q.ToString(), clsLinearizationTableItem2.QTag, this.Meter.Preferences, this.Meter.Units));
						this.tagNamesToSave.Add(Utils.SaveTagChanged(clsLinearizationTableItem2.Factor.ToString(), clsLinearizationTableItem2.FactorTag, this.Meter.Preferences, this.Meter.Units));
						sortedIndex++;
					}
					else
					{
						clsLinearizationTableItem clsLinearizationTableItem2 = new clsLinearizationTableItem();
						clsLinearizationTableItem2.Factor = clsLinearizationTableItem.Factor;
						clsLinearizationTableItem2.FactorTag = clsLinearizationTableItem.FactorTag;
						clsLinearizationTableItem2.Q = clsLinearizationTableItem.Q;
						clsLinearizationTableItem2.QTag = clsLinearizationTableItem.QTag;
						linearizationTable.Add(clsLinearizationTableItem2);
						this.RemoveTagNameValueFromList(clsLinearizationTableItem2.QTag, this.tagNamesToSave);
						this.RemoveTagNameValueFromList(clsLinearizationTableItem2.FactorTag, this.tagNamesToSave);
						this.tagNamesToSave.Add(Utils.SaveTagChanged(clsLinearizationTableItem2.Q.ToString(), clsLinearizationTableItem2.QTag, this.Meter.Preferences, this.Meter.Units));
						this.tagNamesToSave.Add(Utils.SaveTagChanged(clsLinearizationTableItem2.Factor.ToString(), clsLinearizationTableItem2.FactorTag, this.Meter.Preferences, this.Meter.Units));
					}
				}
				this.mLinearizationTableReverse = linearizationTable;
				this.listlinearizationreverse.ItemsSource = null;
				this.listlinearizationreverse.ItemsSource = this.mLinearizationTableReverse;
				this.listlinearizationreverse.InvalidateVisual();
			}
			catch (Exception tobelogged)
			{
				Utils.WriteException(tobelogged, string.Empty);
			}
		}

		private void cmbVoffset_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Index 0 is Off and 1 is On for VOffsetOnOff.
			string[] tagenums = new string[]
			{
				"MODE_T_OFF_LR",
				"MODE_T_ON_LR"
			};
			this.ComboBoxSelectionChanged("VOffsetOnOff", tagenums, this.cmbVoffset.SelectedIndex);
		}

		/// <summary>
		/// Order matches the items of cmbPTMode, so its SelectedIndex can be cast directly.
		/// </summary>
		private enum EPTInputTypes
		{
			eStatic,
			eLive,
			eLiveWithErrorVal
		}

		/// <summary>
		/// Order matches the items of cmbLineariationMode, so its SelectedIndex can be cast
		/// directly.
		/// </summary>
		private enum ELinearizationModes
		{
			eNone,
			eTable,
			ePolynomial
		}
	}
}
