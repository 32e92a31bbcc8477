/*
 * Backs a WPF tab that edits a meter's parameters. Many string properties raise PropertyChanged
 * for bound fields, and selection-change handlers write the chosen value into the ParmItem stored
 * in each combo box's Tag. Each handler then re-queues that item in parmEditor's Items and its
 * file path in FilesEdited, paints the control in the changed brush, adds a star to the parent
 * window's titles and records a tag-name/value pair in tagNamesToSave. InitControl must run after
 * Meter is set; it picks the path configuration, runs the init steps and only then sets
 * mInitialized, which the instrument-type handler reads to decide whether to prompt.
 * Configurations are read and written as XML through Meter's own load and save methods, either
 * through file dialogs or from a fixed MeterConfig.xml in the meter's configuration folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Midafen.Languages;
using WPF.PL.WPFMain.CustomControls;
using PrireRia.Meters;
using PrireRia.Parm;
using PrireRia.Utils;
using PrireRia.ISS;
using PrireRia;
using WPF.PL.WPFMain.Windows.Main.MeterConfig.IO;


namespace WPF.PL.WPFMain.Windows.Main.MeterConfig
{
	/// <summary>
	/// Interaction logic for TabMeterConfig.xaml
	/// </summary>
	public partial class TabMeterConfig : UserControl
	{
        /// <summary>
        /// Tag-name/value pairs for edited parameters, filled through Utils.AddToTagNamesToSave by
        /// the change handlers below; names carry a "$Val" or "$Dr" suffix that tells which part of
        /// the parameter changed.
        /// </summary>
        public List<TagNameValue> tagNamesToSave = new List<TagNameValue>();

        bool gainfirstload = true;

        #region Constructor
		/// <summary>
		/// Default C'tor
		/// </summary>
		public TabMeterConfig()
		{
			// Must come first, because the resource lookup and the named controls used below only
			// exist after the XAML is loaded.
			this.InitializeComponent();

			// Get Language Manager Instance
			mLanguage = this.FindResource("LangNew") as LanguageManagerEx;
            // Replaces the list made by the field initializer, so each new tab starts with no
            // recorded changes.
            tagNamesToSave = new List<TagNameValue>();

            TSTCPAddressTextbox.SetValidationValues(0, 0, "String", "US");

			// Translation
			if (mLanguage != null)
			{
				// Fetched once here so CmbInstrumentType_SelectionChanged can show it; without a
				// language manager the prompt text is not set here.
				mPromptForRestartOnChange = ((LanguageManager)mLanguage).GetText("ThisactionwillrequirearestartofSonicExplorerDoyouwishtocontinue");
			}
            resetbuttonclicked = false;
		}

        #endregion

        #region Local Members

		/// <summary>
		/// Raised by NotifyPropertyChanged with the property's name so that bound controls refresh.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Like the properties below, stores the value in its backing field and then raises
        /// PropertyChanged; the name string must match the property name exactly, or bindings will
        /// not see the change.
        /// </summary>
        public string IOMeterFactorBox1Value
        {
            get { return _iometerfactorbox1value; }
            set { _iometerfactorbox1value = value; NotifyPropertyChanged("IOMeterFactorBox1Value"); }
        }

        /// <summary>
        /// The network and time settings from here on are plain auto-properties that raise no
        /// notification, so bindings to them do not pick up later assignments.
        /// </summary>
        public string MeterIPAddress
        { get; set; }

        public string NetMask
        { get; set; }

        public string DefaultGateway
        { get; set; }

        public string DHCP
        { get; set; }

        public string SNTPServer
        { get; set; }

        public string SNTPTimeZone
        { get; set; }

        public string SNTPPollInterval
        { get; set; }

        public string IOMeterFactorBox2Value
        {
            get { return _iometerfactorbox2value; }
            set { _iometerfactorbox2value = value; NotifyPropertyChanged("IOMeterFactorBox2Value"); }
        }

        public string A1AV1
        {
            get { return _a1av1; }
            set { _a1av1 = value; NotifyPropertyChanged("A1AV1"); }
        }

        public string A1AV2
        {
            get { return _a1av2; }
            set { _a1av2 = value; NotifyPropertyChanged("A1AV2"); }
        }

        public string A1D1Holding
        {
            get { return _a1d1holding; }
            set { _a1d1holding = value; NotifyPropertyChanged("A1D1Holding"); }
        }

        public string A1D2PulseValue
        {
            get { return _a1d2pulsevalue; }
            set { _a1d2pulsevalue = value; NotifyPropertyChanged("A1D2PulseValue"); }
        }

        public string A1OV1
        {
            get { return _a1ov1; }
            set { _a1ov1 = value; NotifyPropertyChanged("A1OV1"); }
        }

        public string A1OV2
        {
            get { return _a1ov2; }
            set { _a1ov2 = value; NotifyPropertyChanged("A1OV2"); }
        }

        public string A1PhysicalError
        {
            get { return _a1physicalerror; }
            set { _a1physicalerror = value; NotifyPropertyChanged("A1PhysicalError"); }
        }

        public string F2LinkedPhase
        {
            get { return _f2linkedphase; }
            set { _f2linkedphase = value; NotifyPropertyChanged("F2LinkedPhase"); }
        }


        public string A1SetPoint04
        {
            get { return _a1setpoint04; }
            set { _a1setpoint04 = value; NotifyPropertyChanged("A1SetPoint04"); }
        }

        public string A1SetPoint20
        {
            get { return _a1setpoint20; }
            set { _a1setpoint20 = value; NotifyPropertyChanged("A1SetPoint20"); }
        }

        public string A2AV1
        {
            get { return _a2av1; }
            set { _a2av1 = value; NotifyPropertyChanged("A2AV1"); }
        }

        public string A2AV2
        {
            get { return _a2av2; }
            set { _a2av2 = value; NotifyPropertyChanged("A2AV2"); }
        }

        public string A2D1Holding
        {
            get { return _a2d1holding; }
            set { _a2d1holding = value; NotifyPropertyChanged("A2D1Holding"); }
        }

        public string A2D2PulseValue
        {
            get { return _a2d2pulsevalue; }
            set { _a2d2pulsevalue = value; NotifyPropertyChanged("A2D2PulseValue"); }
        }

        public string A2OV1
        {
            get { return _a2ov1; }
            set { _a2ov1 = value; NotifyPropertyChanged("A2OV1"); }
        }

        public string A2OV2
        {
            get { return _a2ov2; }
            set { _a2ov2 = value; NotifyPropertyChanged("A2OV2"); }
        }

        public string A2PhysicalError
        {
            get { return _a2physicalerror; }
            set { _a2physicalerror = value; NotifyPropertyChanged("A2PhysicalError"); }
        }

        public string A2SetPoint04
        {
            get { return _a2setpoint04; }
            set { _a2setpoint04 = value; NotifyPropertyChanged("A2SetPoint04"); }
        }

        public string A2SetPoint20
        {
            get { return _a2setpoint20; }
            set { _a2setpoint20 = value; NotifyPropertyChanged("A2SetPoint20"); }
        }

        public string Analog1Test
        {
            get { return _analog1test; }
            set { _analog1test = value; NotifyPropertyChanged("Analog1Test"); }
        }

        public string Analog2Test
        {
            get { return _analog2test; }
            set { _analog2test = value; NotifyPropertyChanged("Analog2Test"); }
        }
        
        /// <summary>
        /// Plain auto-property with no change notification.
        /// </summary>
        public AFBManager AFBs
        { get;  set; }

        public string AdjustedVal11
        {
            get { return _adjustedval11; }
            set { _adjustedval11 = value; NotifyPropertyChanged("AdjustedVal11"); }
        }

        public string AdjustedVal12
        {
            get { return _adjustedval12; }
            set { _adjustedval12 = value; NotifyPropertyChanged("AdjustedVal12"); }
        }

        public string AdjustedVal21
        {
            get { return _adjustedval21; }
            set { _adjustedval21 = value; NotifyPropertyChanged("AdjustedVal21"); }
        }

        public string AdjustedVal22
        {
            get { return _adjustedval22; }
            set { _adjustedval22 = value; NotifyPropertyChanged("AdjustedVal22"); }
        }

        public string BPAV1
        {
            get { return _bpav1; }
            set { _bpav1 = value; NotifyPropertyChanged("BPAV1"); }
        }

        public string BPAV2
        {
            get { return _bpav2; }
            set { _bpav2 = value; NotifyPropertyChanged("BPAV2"); }
        }

        public string BPLLMV
        {
            get { return _bpllmv; }
            set { _bpllmv = value; NotifyPropertyChanged("BPLLMV"); }
        }

        public string BPMV1
        {
            get { return _bpmv1; }
            set { _bpmv1 = value; NotifyPropertyChanged("BPMV1"); }
        }

        public string BPMV2
        {
            get { return _bpmv2; }
            set { _bpmv2 = value; NotifyPropertyChanged("BPMV2"); }
        }

        public string BPSMaxV
        {
            get { return _bpsmaxv; }
            set { _bpsmaxv = value; NotifyPropertyChanged("BPSMaxV"); }
        }

        public string BPSMinV
        {
            get { return _bpsminv; }
            set { _bpsminv = value; NotifyPropertyChanged("BPSMinV"); }
        }

        public string BPSPVMaxV
        {
            get { return _bpspvmaxv; }
            set { _bpspvmaxv = value; NotifyPropertyChanged("BPSPVMaxV"); }
        }

        public string BPSPVMinV
        {
            get { return _bpspvminv; }
            set { _bpspvminv = value; NotifyPropertyChanged("BPSPVMinV"); }
        }

        public string BPULMV
        {
            get { return _bpulmv; }
            set { _bpulmv = value; NotifyPropertyChanged("BPULMV"); }
        }

        public string BTAV1
        {
            get { return _btav1; }
            set { _btav1 = value; NotifyPropertyChanged("BTAV1"); }
        }

        public string BTAV2
        {
            get { return _btav2; }
            set { _btav2 = value; NotifyPropertyChanged("BTAV2"); }
        }

        public string BTMV1
        {
            get { return _btmv1; }
            set { _btmv1 = value; NotifyPropertyChanged("BTMV1"); }
        }

        public string BTMV2
        {
            get { return _btmv2; }
            set { _btmv2 = value; NotifyPropertyChanged("BTMV2"); }
        }

        public string FlowMax1
        {
            get { return _flowmax1; }
            set { _flowmax1 = value; NotifyPropertyChanged("FlowMax1"); }
        }

        public string FlowMax2
        {
            get { return _flowmax2; }
            set { _flowmax2 = value; NotifyPropertyChanged("FlowMax2"); }
        }

        public string FlowMin1
        {
            get { return _flowmin1; }
            set { _flowmin1 = value; NotifyPropertyChanged("FlowMin1"); }
        }

        public string FlowMin2
        {
            get { return _flowmin2; }
            set { _flowmin2 = value; NotifyPropertyChanged("FlowMin2"); }
        }

        public string ITAV1
        {
            get { return _itav1; }
            set { _itav1 = value; NotifyPropertyChanged("ITAV1"); }
        }

        public string ITAV2
        {
            get { return _itav2; }
            set { _itav2 = value; NotifyPropertyChanged("ITAV2"); }
        }

        public string ITMV1
        {
            get { return _itmv1; }
            set { _itmv1 = value; NotifyPropertyChanged("ITMV1"); }
        }

        public string ITMV2
        {
            get { return _itmv2; }
            set { _itmv2 = value; NotifyPropertyChanged("ITMV2"); }
        }
        /// <summary>
        /// Plain flag with no change notification; nothing in this code reads it.
        /// </summary>
        public Boolean Imported
        { get;  set; }

        /// <summary>
        /// Reads and writes mNumPaths, the path count that InitControl and
        /// CmbInstrumentType_SelectionChanged also set; assigning it raises no notification.
        /// </summary>
        public int InstrumentType
        {
            get { return mNumPaths; }
            set { mNumPaths = value; }
        }

        public string MeasuredVal11
        {
            get { return _measuredval11; }
            set { _measuredval11 = value; NotifyPropertyChanged("MeasuredVal11"); }
        }

        public string MeasuredVal12
        {
            get { return _measuredval12; }
            set { _measuredval12 = value; NotifyPropertyChanged("MeasuredVal12"); }
        }

        public string MeasuredVal21
        {
            get { return _measuredval21; }
            set { _measuredval21 = value; NotifyPropertyChanged("MeasuredVal21"); }
        }

        public string MeasuredVal22
        {
            get { return _measuredval22; }
            set { _measuredval22 = value; NotifyPropertyChanged("MeasuredVal22"); }
        }

        /// <summary>
        /// Must be set before InitControl, the load and save methods or any change handler runs,
        /// since all of them dereference it.
        /// </summary>
        public SonicMeter Meter
        { get; set; }

        public string RangeMax1
        {
            get { return _rangemax1; }
            set { _rangemax1 = value; NotifyPropertyChanged("RangeMax1"); }
        }

        public string RangeMax2
        {
            get { return _rangemax2; }
            set { _rangemax2 = value; NotifyPropertyChanged("RangeMax2"); }
        }

        public string RangeMin1
        {
            get { return _rangemin1; }
            set { _rangemin1 = value; NotifyPropertyChanged("RangeMin1"); }
        }

        public string RangeMin2
        {
            get { return _rangemin2; }
            set { _rangemin2 = value; NotifyPropertyChanged("RangeMin2"); }
        }

        public string Freq1OutError
        {
            get { return _freq1outerror; }
            set { _freq1outerror = value; NotifyPropertyChanged("Freq1OutError"); }
        }

        public string Freq1OutFTest
        {
            get { return _freq1outftest; }
            set { _freq1outftest = value; NotifyPropertyChanged("Freq1OutFTest"); }
        }

        public string Freq2OutError
        {
            get { return _freq2outerror; }
            set { _freq2outerror = value; NotifyPropertyChanged("Freq2OutError"); }
        }

        public string Freq2OutFTest
        {
            get { return _freq2outftest; }
            set { _freq2outftest = value; NotifyPropertyChanged("Freq2OutFTest"); }
        }

        public string A1TriggerHoldTi
        {
            get { return _a1triggerholdti; }
            set { _a1triggerholdti = value; NotifyPropertyChanged("A1TriggerHoldTi"); }
        }

        public string A2TriggerHoldTi
        {
            get { return _a2triggerholdti; }
            set { _a2triggerholdti = value; NotifyPropertyChanged("A2TriggerHoldTi"); }
        }

        public string TwinSonicTCPPort
        {
            get { return _tstcpport; }
            set { _tstcpport = value; NotifyPropertyChanged("TwinSonicTCPPort"); }
        }

        public string TwinSonicTCPAddress
        {
            get { return _tstcpaddress; }
            set { _tstcpaddress = value; NotifyPropertyChanged("TwinSonicTCPAddress"); }
        }

        public string TwinSonicMeasPerCycle
        {
            get { return _tsmeaspercycle; }
            set { _tsmeaspercycle = value; NotifyPropertyChanged("TwinSonicMeasPerCycle"); }
        }

        public string TwinSonicTokenTimeout
        {
            get { return _tstokentimeout; }
            set { _tstokentimeout = value; NotifyPropertyChanged("TwinSonicTokenTimeout"); }
        }
        /// <summary>
        /// The tags whose Enabled flags UpdateReadEnableUsers sets; it must be assigned before that
        /// method is called.
        /// </summary>
        public  WPFIssTagList Tags
        {
            get; set;
        }   


        /// <summary>
        /// Command handler for loading: the list returned by LoadConfiguration is discarded here,
        /// and any exception is logged through Utils.WriteException rather than rethrown.
        /// </summary>
        public void CmdLoadConfiguration_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                LoadConfiguration();
            }
            catch (Exception exp)
            {
                Utils.WriteException(exp, "");
            }
        }

        /// <summary>
        /// Command handler for saving; failures, including dialog errors, are logged and not
        /// rethrown.
        /// </summary>
        public void CmdSaveConfiguration_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                SaveConfiguration();
            }
            catch (Exception exp)
            {
                Utils.WriteException(exp, "");
            }
        }

        /// <summary>
        /// The combo's Tag holds the ParmItem it edits. Removing the item and its ParPath before
        /// adding them back keeps a single entry of each. Because the removal happens even when
        /// nothing is selected, clearing the selection drops the item from the pending edits.
        /// </summary>
        public void IOOutputValueResultCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                parmEditor.Items.Remove((ParmItem)((System.Windows.Controls.ComboBox)sender).Tag);
                parmEditor.FilesEdited.Remove(((ParmItem)((System.Windows.Controls.ComboBox)sender).Tag).ParPath);
                if (((ComboBox)sender).SelectedItem != null)
                {
                    // Turns the result's XPath into a dotted name and inserts ".I01" before the
                    // first dot, so "A/B/C" becomes "A.I01.B.C". A name without a dot, or one that
                    // already contains "I01", is left as it is.
                    string temp = ((ResultItem)((ComboBox)sender).SelectedItem).XPath.Replace(@"/", ".");
                    int index = temp.IndexOf(".");
                    if (index != -1 && !temp.Contains("I01"))
                    {
                        temp = temp.Insert(index, ".I01");
                    }
                    ((ParmItem)((ComboBox)sender).Tag).Dr = temp;
                    parmEditor.FilesEdited.Add(((ParmItem)((ComboBox)sender).Tag).ParPath);
                    parmEditor.Items.Add((ParmItem)((ComboBox)sender).Tag);
                    // Flags the editor that it has something to upload.
                    parmEditor.DoUpload = true;
                    // Records the new Dr value under the parameter's tag name with a "$Dr" suffix,
                    // so a save can tell it apart from "$Val" changes.
                    Utils.AddToTagNamesToSave(new TagNameValue(Utils.ConvertParNameToTagName(((ParmItem)((ComboBox)sender).Tag).ParXPath, ((ParmItem)((ComboBox)sender).Tag).ParPath) + "$Dr", ((ParmItem)((ComboBox)sender).Tag).Dr),tagNamesToSave);
                }
            }
            catch (Exception exp)
            {
                Utils.WriteException(exp, "");
            }
        }

        /// <summary>
        /// With no argument, looks up the path configuration for Meter.MeterType, so Meter must be
        /// set first. The order matters: the path count is set before the init steps, and
        /// mInitialized becomes true only after InitInstrumentTypeCombo, so selection changes
        /// raised while that combo is filled do not prompt for a restart.
        /// </summary>
        public void InitControl(PathConfigurations pathconfig = null)
		{
            if (pathconfig == null)
            {
                mPathConfigurations = MeterPathTypeConfigurations
                    .GetMeterPathTypeConfigurations(Meter.MeterType);
            }
            else
            {
                mPathConfigurations = pathconfig;
            }
			// Keeps the path count in mNumPaths and shows it in a box that cannot be edited; the
			// user changes it only by choosing another instrument type.
			mNumPaths = mPathConfigurations.Paths.Count();
			txtNumPaths.Text = mPathConfigurations.Paths.Count().ToString();
			txtNumPaths.IsReadOnly = true;
			txtNumPaths.IsEnabled = false;
            // Software revisions are loaded only on the first call, while softwareversions is
            // still null.
            if (softwareversions == null)
            {
                InitSWRevs();
            }

			InitDateTime();
            // The IP address fields are not initialized while the meter reports Restarting, so
            // they keep their previous contents.
            if (Meter.Status != PrireRia.Meters.Meter.MeterStatus.Restarting)
                InitIpAddress();
			InitMeterBody();
			InitVModule();
			InitInstrumentTypeCombo();
			mInitialized = true;
			InitVisualCodeBehind();
			tabVModule.tagNamesToSave = tabSignals.tagNamesToSave = tabCorrection.tagNamesToSave = tagNamesToSave;
			tabSignals.InitSignals(Tags, mNumPaths);
			tabCorrection.InitCorrection(Meter, Tags, mPathConfigurations, parmEditor.Parms, parmEditor);
		}

		/// <summary>
		/// Requires DataContext to be a TabViewParameters with at least one path parameter; the
		/// cast or the index throws otherwise. The unit in Item3 of the first entry is converted to
		/// its display name and formatted into the "PathLengthHeader" text.
		/// </summary>
		private void InitVisualCodeBehind()
		{
			string txtUnit = Utils.GetRealUnitName(((TabViewParameters)this.DataContext).PathParameters[0].Item3, false);
			PathLengthHeader.Content = mLanguage.FormatText("PathLengthHeader", new object[] { txtUnit });
		}

        #region Reset

        /// <summary>
        /// Each tag is disabled first and then takes the Enabled flag of the parm item stored under
        /// its name with the end tag removed; a tag whose lookup yields null stays disabled.
        /// </summary>
        public void UpdateReadEnableUsers()
        {


            foreach (WPFIssTag x in Tags)
            {
                ParmItem parm = (ParmItem) parmEditor.Parms.Listofparmitems[Utils.RemoveEndTag(x.Name)];
                x.Enabled = false;
                if (parm != null)
                {
                    x.Enabled = parm.Enabled;
                }
            }
        }
        #endregion

        #region InitControls

        /// <summary>
        /// Initializes frequency output 1, then frequency output 2, then the COM port settings, in
        /// that order.
        /// </summary>
        public void InitIO()
        {
            InitIOFreq1();
            InitIOFreq2();
            InitComPorts();
        }

		/// <summary>
		/// Responds only to tags whose GenericName is "MeterType", passing the change on as a
		/// "MeterType" property change; any other tag is ignored, and errors are logged.
		/// </summary>
		public void InstrumentTypeTag_TagValueChanged(object sender, object data)
		{
			try
			{
				string genericName = ((WPFIssTag) sender).GenericName;
				switch (genericName)
				{
					case "MeterType":
						{
							NotifyPropertyChanged("MeterType");
							break;
						}

				}
			}
			catch (Exception exp)
			{
				Utils.WriteException(exp, "");
			}
		}

		/// <summary>
		/// If the dialog is cancelled, returns an empty list named after the meter. Otherwise
		/// returns whatever Meter.LoadConfiguration2 reads from the chosen file; unlike
		/// LoadConfigurationConfig, it does not set MeterName on that list or reset its font
		/// colors.
		/// </summary>
		public WPFIssTagList LoadConfiguration()
		{
			WPFIssTagList combotagvalues = new WPFIssTagList((LanguageManager)mLanguage)
			{
				MeterName = Meter.Name
			};

			var dialog = new OpenFileDialog
            {
                DefaultExt = ".xml",
                Filter = "XML Files (*.xml)|*.xml|All Files (*.*)|*.*||",
                FilterIndex = 0         
            };

			// ShowDialog returns a nullable bool; .Value is true only when a file was chosen.
			if (dialog.ShowDialog().Value)
			{
                combotagvalues = Meter.LoadConfiguration2(dialog.FileName);
			}

			return combotagvalues;
		}

        /// <summary>
        /// Reads the fixed MeterConfig.xml in the meter's devices configuration folder, the same
        /// file that SaveConfigurationConfig writes.
        /// </summary>
        public WPFIssTagList LoadConfigurationConfig()
        {
            string filepath = Utils.GetDevicesMeterConfigurationFolder(Meter.Name) + "\\MeterConfig.xml";

            WPFIssTagList tlist = Meter.LoadConfiguration2(filepath);

            tlist.MeterName = Meter.Name;

            // Resets every tag's font color to the default brush, so freshly loaded values never
            // show as changed.
            foreach(var t in tlist)
            {
                t.FontColor = (Brush)Utils.defaultBrush;
            }

            return tlist;
        }

        /// <summary>
        /// Writes all of Meter.Tags, not only the edited ones, to the chosen file; the dialog opens
        /// in the meter's parameter folder, and cancelling writes nothing.
        /// </summary>
        public void SaveConfiguration()
        {
            var dialog = new SaveFileDialog
            {
                DefaultExt = ".xml",
                Filter = "XML Files (*.xml)|*.xml|All Files (*.*)|*.*||",
                FilterIndex = 0,
                InitialDirectory = Utils.GetParameterFolderPath((PrireRia.Meters.Meter)Meter)
            };

            if (dialog.ShowDialog().Value)
            {
                Meter.SaveConfiguration(dialog.FileName, Meter.Tags);
            }
        }

        /// <summary>
        /// Writes the given list to the same fixed path that LoadConfigurationConfig reads, so the
        /// two methods round-trip.
        /// </summary>
        public void SaveConfigurationConfig(WPFIssTagList tagstosave)
        {
            string filepath = Utils.GetDevicesMeterConfigurationFolder(Meter.Name) + "\\MeterConfig.xml";

            Meter.SaveConfiguration(filepath,tagstosave);
        }

        /// <summary>
        /// Acts only while DontSave is true. It makes p replace any queued item for the same
        /// parameter, matched by XPath and ParXPath, and re-queues p's ParPath so that FilesEdited
        /// holds it once.
        /// </summary>
        private void AddParmToItemsEdited(ParmItem p)
        {
            if (DontSave)
            {
                foreach (ParmItem item in parmEditor.Items)
                {
                    if (p.XPath == item.XPath && p.ParXPath == item.ParXPath)
                    {
                        parmEditor.Items.Remove(item);
                        // Stops right after the removal, so enumeration does not continue over a
                        // collection that has just been changed.
                        break;
                    }
                }
                // Also removes p itself, in case it is already queued under the same reference,
                // before it is added again at the end.
                parmEditor.Items.Remove(p);
                parmEditor.FilesEdited.Remove(p.ParPath);
                parmEditor.FilesEdited.Add(p.ParPath);
                parmEditor.Items.Add(p);
            }
        }

        /// <summary>
        /// Runs only while DontSave is true. The selected item is a TagNameValue whose TagValue
        /// becomes the parameter's Val; the item is re-queued, painted in the changed brush on both
        /// the item and the combo, and its "$Val" pair is recorded.
        /// </summary>
        private void Bool_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (DontSave && ((ComboBox)sender).SelectedItem != null)
                {
                    parmEditor.Items.Remove((ParmItem)((ComboBox)sender).Tag);
                    parmEditor.FilesEdited.Remove(((ParmItem)((ComboBox)sender).Tag).ParPath);
                    ((ParmItem)((ComboBox)sender).Tag).Val = ((TagNameValue)((ComboBox)sender).SelectedItem).TagValue;
                    parmEditor.FilesEdited.Add(((ParmItem)((ComboBox)sender).Tag).ParPath);
                    parmEditor.Items.Add((ParmItem)((ComboBox)sender).Tag);
                    TagNameValue var = new TagNameValue(Utils.ConvertParNameToTagName(
                        ((ParmItem)((ComboBox)sender).Tag).ParXPath, ((ParmItem)((ComboBox)sender).Tag).ParPath) + "$Val", ((ParmItem)((ComboBox)sender).Tag).Val);
                    ((ParmItem)((ComboBox)sender).Tag).FontColor = (Brush)Utils.changedBrush;
                    ((ComboBox)sender).Foreground = (Brush)Utils.changedBrush;
                    // Adds the unsaved-changes star to the parent window's titles.
                    UpdateMeterWindow(Meter.Name);
                    Utils.AddToTagNamesToSave(var, tagNamesToSave);
                }

            }
            catch (Exception exp)
            {
                Utils.WriteException(exp, "");
            }
        }

        /// <summary>
        /// Finds the enclosing MeterConfiguration window and appends "*" to its Title and to its
        /// WindowTitle. The Contains checks make repeated calls harmless: "Meter A" becomes "Meter
        /// A*" once and then stays that way. Without such a parent, nothing happens.
        /// </summary>
        public void UpdateMeterWindow(string name)
        {
            MeterConfiguration p = Utils.FindVisualParent<MeterConfiguration>(this) as MeterConfiguration;
            if (p != null)
            {
                if (!p.Title.Contains("*"))
                {
                    p.Title = p.Title + "*";
                }
                if (!p.WindowTitle.Contains("*"))
                {
                    p.SetWindowTitle(p.WindowTitle + "*");
                }
            }
        }

        /// <summary>
        /// For each frequency output channel, reads the PhP parameter and computes a meter factor
        /// from that channel's volume-flow maximum and frequency-range maximum boxes. The result
        /// goes to both the bound property and the text box; a channel whose parameter lookup
        /// yields null is left unchanged.
        /// </summary>
        private void CalcMeterFactor()
        {
            ParmItem p = (ParmItem)parmEditor.Parms.Listofparmitems["NGQIO$I01$IOC$FreqOutCh1$FOut$PhP"];
            if (p != null)
            {
                string mf = Calculations.CalcMeterFactor(IOVolFlowMaxBox1.Text, IOFreqRangeMaxBox1.Text, p.Val, "");
                IOMeterFactorBox1Value = mf;
                IOMeterFactorBox1.Text = mf;
            }
            p = (ParmItem)parmEditor.Parms.Listofparmitems["NGQIO$I01$IOC$FreqOutCh2$FOut$PhP"];
            if (p != null)
            {
                string mf = Calculations.CalcMeterFactor(IOVolFlowMaxBox2.Text, IOFreqRangeMaxBox2.Text, p.Val, "");
                IOMeterFactorBox2Value = mf;
                IOMeterFactorBox2.Text = mf;
            }
        }

        /// <summary>
        /// Returns "0" when the channel's PhP parameter is null or either text fails to parse. For
        /// PhVolFlowrate and PhVolNormFlowrate the volume maximum is divided by 3600 before use;
        /// PhSpeed and any other value use it unchanged. The result is the frequency maximum
        /// divided by the volume maximum, formatted with the current culture.
        /// </summary>
        private string CalcMeterFactor(string volumemax, string freqmax, int channel, ParmTreeManager ptm)
        {
            double retval = 0;
            // Channel 1 gives the key "NGQIO$I01$IOC$FreqOutCh1$FOut$PhP"; this matches the keys
            // used in the parameterless CalcMeterFactor.
            ParmItem p = (ParmItem)ptm.Listofparmitems[string.Format("NGQIO$I01$IOC$FreqOutCh{0}$FOut$PhP", channel)];
            double tvolmax;
            double tfreqmax;
            if (p != null)
            {
                if (double.TryParse(volumemax, out tvolmax) && double.TryParse(freqmax, out tfreqmax))
                {

                    switch (p.Val)
                    {
                        case "PhVolFlowrate":
                        case "PhVolNormFlowrate":
                            {
                                tvolmax = tvolmax / 60 / 60;
                            }
                            break;
                        case "PhSpeed":
                            break;
                        default:
                            break;
                    }
                    // Example: volume maximum 3600 with PhVolFlowrate becomes 1, and a frequency
                    // maximum of 1000 gives "1000". A volume maximum of 0 does not throw with
                    // double division; it yields Infinity, or NaN when the frequency maximum is
                    // also 0.
                    retval = tfreqmax / tvolmax;
                }

            }
            return (retval.ToString());
        }

        /// <summary>
        /// Before initialization, the selection is applied without a prompt. Afterwards, the user
        /// must confirm with OK. On OK, the selected configuration and its path count are adopted,
        /// and a restart notice is shown whose result is ignored. On cancel, the combo is refilled
        /// with mInitialized cleared, so the selection change caused by the refill does not prompt
        /// again, and the flag is then restored.
        /// </summary>
        private void CmbInstrumentType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                bool dochange = true;
                if (mInitialized)
                    dochange = MidafenMessageBox.ShowDialog(mPromptForRestartOnChange, ((LanguageManager)mLanguage).GetText("SonicExplorerSpace"), MessageBoxButton.OKCancel) == MessageBoxResult.OK;
                if (dochange)
                {
                    ComboBox cmbInstType = (ComboBox)sender;
                    mPathConfigurations = (PathConfigurations)cmbInstType.SelectedItem;
                    mNumPaths = mPathConfigurations.Paths.Count();
                    if (mInitialized)
                        MidafenMessageBox.ShowDialog(((LanguageManager)mLanguage).GetText("PleaserestartSonicExplorer"), ((LanguageManager)mLanguage).GetText("SonicExplorerSpace"), MessageBoxButton.OKCancel);
                }
                else
                {
                    mInitialized = false;
                    InitInstrumentTypeCombo();
                    mInitialized = true;
                }
            }
            catch (Exception exp)
            {
                Utils.WriteException(exp, "");
            }
        }

        /// <summary>
        /// Same flow as Bool_SelectionChanged, except that the selected item is a ParmValue whose
        /// Value becomes Val. The parameter is removed from the pending edits before the item count
        /// is checked, so an empty combo leaves it out of the queue.
        /// </summary>
        private void Comm_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (DontSave && (((ComboBox)sender).Items.Count == 0 || ((ComboBox)sender).SelectedItem != null))
                {
                    parmEditor.Items.Remove((ParmItem)((ComboBox)sender).Tag);
                    parmEditor.FilesEdited.Remove(((ParmItem)((ComboBox)sender).Tag).ParPath);
                    if (((ComboBox)sender).Items.Count > 0)
                    {
                        ((ParmItem)((ComboBox)sender).Tag).Val = ((ParmValue)((ComboBox)sender).SelectedItem).Value;
                        parmEditor.FilesEdited.Add(((ParmItem)((ComboBox)sender).Tag).ParPath);
                        parmEditor.Items.Add((ParmItem)((ComboBox)sender).Tag);
                        TagNameValue var = new TagNameValue(Utils.ConvertParNameToTagName(
                            ((ParmItem)((ComboBox)sender).Tag).ParXPath, ((ParmItem)((ComboBox)sender).Tag).ParPath) + "$Val", ((ParmItem)((ComboBox)sender).Tag).Val);
                        ((ParmItem)((ComboBox)sender).Tag).FontColor = (Brush)Utils.changedBrush;
                        ((ComboBox)sender).Foreground = (Brush)Utils.changedBrush;
                        UpdateMeterWindow(Meter.Name);
                        Utils.AddToTagNamesToSave(var, tagNamesToSave);
                    }
                }
            }
            catch (Exception exp)
            {

                // Errors are logged and swallowed, so a failing cast leaves the queue in whatever
                // state the earlier steps left it.
                Utils.WriteException(exp, "");
            }
        }

        #endregion
        #endregion
	}
}
