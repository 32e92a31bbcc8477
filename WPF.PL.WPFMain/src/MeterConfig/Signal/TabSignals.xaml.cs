/*
 * Shows and edits a meter's burst, gain and signal detection tags, and queues each user change in
 * tagNamesToSave without writing anything to the meter itself. InitSignals must run first: it
 * stores the tag list, works out the burst mode from the start and stop frequencies, and builds
 * the per-path gain and signal detection lists once. After that, focus, text, selection and
 * checkbox handlers check the input. Each one removes any queued entry for the same tag and adds a
 * fresh TagNameValue, so a tag keeps only its latest pending value. Changed tags are recolored,
 * and UpdateMeterWindow marks the parent window's title with an asterisk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using PrireRia.ISS;
using PrireRia.Parm;
using PrireRia.Utils;
using WPF.PL.WPFMain.Windows.Main.MeterConfig.Gain;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;

using WPF.PL.WPFMain.Windows.Main.MeterConfig.Gain;
using PrireRia.ISS;
using PrireRia.Parm;
using PrireRia.Utils;
using UserControls = PrireRia.UserControls;

namespace WPF.PL.WPFMain.Windows.Main.MeterConfig.Signal
{
	/// <summary>
	/// Interaction logic for TabSignals.xaml
	/// </summary>
	public partial class TabSignals : UserControl, INotifyPropertyChanged
	{
		/// <summary>
		/// Built once by InitGain and kept across later InitSignals calls, so the gain list stays
		/// bound to the first tag list it was given.
		/// </summary>
		public ColGainParams mGainParams;
		/// <summary>
		/// Built on the first InitSignals call only; later calls keep this collection even if they
		/// pass another tag list or path count.
		/// </summary>
		public ColSignalParams mSignalParams;

		/// <summary>
		/// Cast to and from int by BurstMode, so eSingleBurst is 0 and eCMB is 1.
		/// </summary>
		enum EBurstModes
		{
			eSingleBurst,
			eCMB
		}

		private EBurstModes mBurstMode;
		/// <summary>
		/// Starts true to match the default mBurstMode of eSingleBurst until InitSignals calls
		/// SetBurstMode.
		/// </summary>
		private bool mSingleBurstMode = true;
		private bool mCMBMode;
		/// <summary>
		/// Set at the end of InitSignals; UpdateSingleBurstEndFrequency checks it before queuing a
		/// stop frequency.
		/// </summary>
		private bool mInitialized = false;

		private PrireRia.ISS.WPFIssTagList mTags;

		/// <summary>
		/// Pending tag writes, keyed in practice by TagName, because every handler removes the
		/// earlier entry for a tag before adding a new one.
		/// </summary>
		public List<TagNameValue> tagNamesToSave = new List<TagNameValue>();

		/// <summary>
		/// Captured by InputParam_GotFocus and compared in InputParam_LostFocus; one field serves
		/// every input box, so it holds the value of whichever box last got focus.
		/// </summary>
		public object oldValue;

		/// <summary>
		/// Setting this raises its own change notice and then sets both flag properties, so exactly
		/// one flag is true; for example, value 1 sets CMBMode true and SingleBurstMode false.
		/// </summary>
		public int BurstMode
		{
			get { return (int) mBurstMode; }
			set
			{
				mBurstMode = (EBurstModes) value;
				NotifyPropertyChanged("BurstMode");

				SingleBurstMode = mBurstMode == EBurstModes.eSingleBurst;
				CMBMode = mBurstMode == EBurstModes.eCMB;
			}
		}

		public bool SingleBurstMode
		{
			get { return mSingleBurstMode; }
			set
			{
				mSingleBurstMode = value;
				NotifyPropertyChanged("SingleBurstMode");
			}
		}

		public bool CMBMode
		{
			get { return mCMBMode; }
			set
			{
				mCMBMode = value;
				NotifyPropertyChanged("CMBMode");
			}
		}

		/// <summary>
		/// These string properties read a tag's UserValue through ToString and write the raw string
		/// back; they use mTags, so they throw NullReferenceException if read before InitSignals.
		/// </summary>
		public string CMBStopFrequency
		{
			get { return mTags["CMBStopFreq"].UserValue.ToString(); }
			set { mTags["CMBStopFreq"].UserValue = value; }
		}

		public string NumberOfTransitionFrequencies
		{
			get { return mTags["CMBNumTransFreq"].UserValue.ToString(); }
			set { mTags["CMBNumTransFreq"].UserValue = value; }
		}

		public string NumberOfFrequencies
		{
			get { return mTags["CMBNumFreq"].UserValue.ToString(); }
			set { mTags["CMBNumFreq"].UserValue = value; }
		}

		public string NumberOfSBPulses
		{
			get { return mTags["CMBNumSBPulses"].UserValue.ToString(); }
			set { mTags["CMBNumSBPulses"].UserValue = value; }
		}

		public string NumberOfCMBPulses
		{
			get { return mTags["CMBNumPulses"].UserValue.ToString(); }
			set { mTags["CMBNumPulses"].UserValue = value; }
		}

		public string NumberOfRepetitions
		{
			get { return mTags["CMBNumRepetion"].UserValue.ToString(); }
			set { mTags["CMBNumRepetion"].UserValue = value; }
		}

		public TabSignals()
		{
			InitializeComponent();
		}

		/// <summary>
		/// mTags must be set before SetBurstMode, which reads the start and stop frequency tags
		/// from it.
		/// </summary>
		public void InitSignals(WPFIssTagList tags, int numPaths)
		{
			mTags = tags;
			DataContext = mTags;

			SetBurstMode();

			if (mSignalParams == null)
			{
				mSignalParams = new ColSignalParams(mTags, numPaths);

				listSignalDetection.ItemsSource = mSignalParams;
			}

			// Set after the signal list is built so that later start-frequency edits may queue a
			// stop frequency.
			mInitialized = true;

			InitGain(mTags, numPaths);
		}

        /// <summary>
        /// Only a CMBStopFreq change re-raises CMBStopFrequency, which refreshes anything bound to
        /// that property; a sender that is not a WPFIssTag fails the cast, and the catch logs it.
        /// </summary>
        public void TabSignals_TagValueChanged(object sender, Object data)
        {
            try
            {
                switch (((WPFIssTag)sender).GenericName)
                {
                    case "CMBStopFreq":
                        {
                            NotifyPropertyChanged("CMBStopFrequency");
                            break;
                        }

                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
            }
        }

        /// <summary>
        /// The null check makes this run only once, matching how mSignalParams is built in
        /// InitSignals.
        /// </summary>
        private void InitGain(WPFIssTagList tags, int numpaths)
		{
			if (mGainParams == null)
			{
				mGainParams = new ColGainParams();
				mGainParams.Init(tags, numpaths);

				listGain.ItemsSource = mGainParams;
			}
		}

		/// <summary>
		/// Stores the box's value before editing so LostFocus can tell whether the user changed it.
		/// </summary>
		private void InputParam_GotFocus(object sender, RoutedEventArgs e)
		{
			try
			{
				oldValue = Utils.SaveOldValue(sender);
			}
			catch (Exception ex)
			{
				Utils.WriteException(ex);
			}
		}

		/// <summary>
		/// Invalid text turns the box red and queues nothing; valid text that differs from oldValue
		/// is converted to the meter's unit and queued under the tag's Name.
		/// </summary>
		private void InputParam_LostFocus(object sender, RoutedEventArgs e)
		{
			try
			{
				if (Utils.IsValidTextBoxNumber(((UserControls.TextBoxUnit)sender).Text))
				{
					if(((UserControls.TextBoxUnit)sender).Foreground == System.Windows.Media.Brushes.Red)
						( (UserControls.TextBoxUnit)sender ).Foreground = Utils.defaultBrush;
					
					
					// if value is changed by user
					if (Utils.CheckIfValueChanged(sender, oldValue))
					{
						RemoveTagNameValueFromList(((UserControls.TextBoxUnit)sender).WPFIssTag, tagNamesToSave);

						string meter = "";

						WPFIssTag selectedTag = ((UserControls.TextBoxUnit)sender).WPFIssTag;

						// A tag list whose Unit is "US" goes through the US conversion; any other
						// unit uses the metric conversion. Both read the number from
						// e.OriginalSource as a TextBox rather than from sender.
						if (mTags.Unit == "US")
						{
							meter = ConversionFactors.ConvertFromUSValueToMeter(
								Convert.ToDouble(((TextBox) e.OriginalSource).Text), 
								selectedTag.MetricUnit, 
								mTags.Preferences, 
								selectedTag.Version28, 
                                selectedTag.Ph).ToString();
						}
						else
						{
							meter = ConversionFactors.ConvertFromMetricValueToMeter(
								Convert.ToDouble(((TextBox) e.OriginalSource).Text), 
								selectedTag.MetricUnit, 
								mTags.Preferences,
								true,
								selectedTag.Version28,
								selectedTag.Ph).ToString();
						}

						// The queued value is the converted string, not the text shown in the box.
						var tagNameValueToBeSaved = new TagNameValue(((UserControls.TextBoxUnit)sender).WPFIssTag.Name, meter);

						tagNamesToSave.Add(tagNameValueToBeSaved);

						//we shouldn't always set it to red...for example if you change a value and then change it back to the same value it was before, it should not stay red
						if (Math.Round(Convert.ToDouble(((UserControls.TextBoxUnit)sender).WPFIssTag.TrueValue), 5) == Math.Round(Convert.ToDouble(meter), 5))
							((UserControls.TextBoxUnit)sender).WPFIssTag.FontColor = Utils.defaultBrush;
						else
						{
							((UserControls.TextBoxUnit)sender).WPFIssTag.FontColor = Utils.changedBrush;
							// Only a value that differs from TrueValue after rounding both to 5
							// decimals marks the window. For example, TrueValue 1.234561 and a
							// converted 1.234564 both round to 1.23456, so the tag gets the
							// default brush, though its entry stays queued.
							UpdateMeterWindow(mTags.MeterName);
						}
					}
				}
				else
				{
					( (UserControls.TextBoxUnit)sender ).Foreground = Brushes.Red;
				}
			}
			catch (Exception ex)
			{
				Utils.WriteException(ex);
			}
		}

        //this is run when the end user makes a change, so that the title of the window gets a '*'
        public void UpdateMeterWindow(String name)
        {
            // The search climbs the visual tree; if the tab is not hosted inside a
            // MeterConfiguration, the result is null and nothing changes.
            MeterConfiguration parentWindow = Utils.FindVisualParent<MeterConfiguration>(this) as MeterConfiguration;

            if (parentWindow != null)
            {
                // The Contains checks mean that repeated edits add only one asterisk to Title and
                // to WindowTitle.
                if (!parentWindow.Title.Contains("*"))
                {
                    parentWindow.Title += "*";
                }
                if (!parentWindow.WindowTitle.Contains("*"))
                {
                    parentWindow.SetWindowTitle(parentWindow.WindowTitle + "*");
                }
                if (!parentWindow.WindowTitle.Contains("*"))
                {
                    parentWindow.SetWindowTitle(parentWindow.WindowTitle + "*");
                }
            }
        }

        /// <summary>
        /// Raises PropertyChanged only when a listener is attached, so property setters are safe to
        /// call before binding.
        /// </summary>
        private void NotifyPropertyChanged(string property)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(property));
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Matches entries by TagName against the tag's Name and removes the first match. Every
		/// call passes tagNamesToSave, so returning right after Remove stops the foreach before it
		/// moves on over a changed List, which would throw InvalidOperationException.
		/// </summary>
		private void RemoveTagNameValueFromList(WPFIssTag s, IEnumerable<TagNameValue> tagnamevaluelist)
		{
			foreach (TagNameValue item in tagnamevaluelist)
			{
				if (item.TagName == s.Name)
				{
					tagNamesToSave.Remove(item);
					return;
				}
			}
		}
		
		/// <summary>
		/// Starts false and is set true by the first UpdateSingleBurstEndFrequency call. Until
		/// then, that method queues nothing and ComboBox_SelectionChanged ignores every change.
		/// </summary>
		private bool DontSave = false;

		/// <summary>
		/// Equal start and stop frequencies, compared as doubles, mean single burst. For example,
		/// 1000 and 1000 give eSingleBurst, while 1000 and 1200 give eCMB.
		/// </summary>
		private void SetBurstMode()
		{
			if (Convert.ToDouble(mTags["CMBStartFreq"].Value) == Convert.ToDouble(mTags["CMBStopFreq"].Value))
			{
				BurstMode = (int) EBurstModes.eSingleBurst;
			}
			else
			{
				BurstMode = (int) EBurstModes.eCMB;
			}
		}

		/// <summary>
		/// In single-burst mode, this queues the start frequency as CMBStopFreq so that start and
		/// stop stay equal, which SetBurstMode reads as single burst. Otherwise it queues "1" for
		/// the single-burst pulse count and the repetition count.
		/// </summary>
		private void UpdateSingleBurstEndFrequency()
		{
			if (DontSave)
			{
				if (mInitialized && SingleBurstMode)
				{
					int value;
					// TryParse accepts only whole numbers, so text such as "1000.5" queues nothing
					// for CMBStopFreq.
					if (mTags != null && Int32.TryParse(txtStartFrequency.Text, out value))
					{
						RemoveTagNameValueFromList(mTags["CMBStopFreq"], tagNamesToSave);

						var TagNameValueToBeSaved = new TagNameValue(mTags["CMBStopFreq"].Name, value.ToString());
						tagNamesToSave.Add(TagNameValueToBeSaved);
					}
				}
				else
				{
					RemoveTagNameValueFromList(mTags["CMBNumSBPulses"], tagNamesToSave);

					var TagNameValueToBeSaved = new TagNameValue(mTags["CMBNumSBPulses"].Name, "1");
					tagNamesToSave.Add(TagNameValueToBeSaved);

					RemoveTagNameValueFromList(mTags["CMBNumRepetion"], tagNamesToSave);

					var TagNameValueToBeSaved2 = new TagNameValue(mTags["CMBNumRepetion"].Name, "1");
					tagNamesToSave.Add(TagNameValueToBeSaved2);
				}
			}
			// The first call only sets the flag, so the first text change of the start frequency
			// box queues nothing.
			if (DontSave == false)
				DontSave = true;
		}

		/// <summary>
		/// Any exception from queuing is logged, so an edit never escapes this event handler.
		/// </summary>
		private void TxtStartFrequency_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
		{
			try
			{
				UpdateSingleBurstEndFrequency();
			}
			catch (Exception ex)
			{
				Utils.WriteException(ex);
			}
		}

		/// <summary>
		/// The TextBox's Tag selects the column: 2 queues the A-to-B gain setting and 3 queues the
		/// B-to-A setting through Utils.SaveTagChanged, using the tag list's preferences and unit.
		/// Tags 0 and 1 queue nothing, but any valid number still gets the changed brush.
		/// </summary>
		private void GainListViewText_TextChanged(object sender, TextChangedEventArgs e)
		{
			try
			{
				if (Utils.IsValidTextBoxNumber(((TextBox) sender).Text))
				{
					if(((TextBox)sender).Foreground == System.Windows.Media.Brushes.Red)
						((System.Windows.Controls.TextBox) sender).Foreground = Utils.defaultBrush;
					string text = ((System.Windows.Controls.TextBox)sender).Text;
					int tagToInt = Convert.ToInt32(((TextBox) sender).Tag);
					ClsGainParam param = (ClsGainParam)(((TextBox)sender).DataContext);

					switch (tagToInt)
					{
						case 0:
						break;
						case 1:
						break;
						case 2:
							RemoveTagNameValueFromList(param.GainSettingAtoBTag, tagNamesToSave);
							tagNamesToSave.Add(Utils.SaveTagChanged(text, param.GainSettingAtoBTag, mTags.Preferences, mTags.Unit));
						break;
						case 3:
							RemoveTagNameValueFromList(param.GainSettingBtoATag, tagNamesToSave);
							tagNamesToSave.Add(Utils.SaveTagChanged(text, param.GainSettingBtoATag, mTags.Preferences, mTags.Unit));
						break;
					}
					((System.Windows.Controls.TextBox)sender).Foreground = Utils.changedBrush;
				}
				else
				{
					( (System.Windows.Controls.TextBox)sender ).Foreground = Brushes.Red;
				}
			}
			catch (Exception ex)
			{
				Utils.WriteException(ex);

			}
		}

		/// <summary>
		/// An empty RemovedItems means the selection was set with nothing replaced, as in the first
		/// selection, so only real user changes are queued. Tag 1 queues the gain mode as the
		/// selected index, for example "2".
		/// </summary>
		private void GainListComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
			{
                if (e.RemovedItems.Count != 0)
				{
					int tagToInt = Convert.ToInt32(((ComboBox) sender).Tag);

					ClsGainParam param = (ClsGainParam)(((ComboBox)sender).DataContext);
					switch (tagToInt)
					{
						case 0:
						break;
						case 1:
                            if (param != null)
                            {
                                RemoveTagNameValueFromList(param.GainModeTag, tagNamesToSave);

                                var TagNameValueToBeSaved = new TagNameValue(param.GainModeTag.Name, ((ComboBox)sender).SelectedIndex.ToString());

                                tagNamesToSave.Add(TagNameValueToBeSaved);
                                if (e.RemovedItems.Count != 0)
                                {
                                    param.GainModeTag.FontColor = Utils.changedBrush;
                                    UpdateMeterWindow(mTags.MeterName);
                                }
                            }
							
						break;
						case 2:
						break;
					}
					
				}

			}
			catch (Exception ex)
			{
				Utils.WriteException(ex);
			}
		}

		/// <summary>
		/// Besides an actual change, this requires DontSave to be true, so combo changes made
		/// before the first start-frequency edit are ignored.
		/// </summary>
		private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
			{
				if (e.RemovedItems.Count != 0 && DontSave)
				{
					int tagToInt = Convert.ToInt32(((ComboBox) sender).Tag);

					ClsSignalParam param = (ClsSignalParam)((ComboBox)sender).DataContext;

					if (param != null)
					{
						switch (tagToInt)
						{
							case 0:
								break;
							case 1:
								// When DetectionMethodType equals the second entry of
								// DetectionMethodTypes, switching the peak method queues nothing.
								if(param.DetectionMethodType != param.DetectionMethodTypes[1])
								{
									RemoveTagNameValueFromList(param.DetectionThresholdTag, tagNamesToSave);

									int newValue;

									// Index 1 ("4 Peak") shifts the threshold into the upper
									// range. For example, 40 becomes 140, 250 becomes 200, a
									// negative value becomes 0, exactly 100 becomes 200, and values
									// above 100 and below 200 are kept.
									if (((ComboBox) sender).SelectedIndex == 1)
									{
										param.DetectionMethod = "4 Peak";
										if (param.DetectionThreshold < 0)
											newValue = 0;
										else if (param.DetectionThreshold < 100)
											newValue = Convert.ToInt32(param.DetectionThreshold) + 100;
										else if (param.DetectionThreshold >= 200)
											newValue = 200;
										else if (param.DetectionThreshold == 100)
											newValue = 200;
										else
											newValue = Convert.ToInt32(param.DetectionThreshold);
									}
									else // == 0
									{
										// Going back to "3 Peak", values above 100 drop by 100
										// through the modulo; for example, 140 becomes 40 and
										// exactly 200 becomes 100. Values of 100 or less are kept.
										param.DetectionMethod = "3 Peak";
										if (Convert.ToInt32(param.DetectionThreshold) > 100)
										{
											if (Convert.ToInt32(param.DetectionThreshold) - 100 == 100)
												newValue = 100;
											else if (Convert.ToInt32(param.DetectionThreshold) < 0)
												newValue = 0;
											else
												newValue = Convert.ToInt32(param.DetectionThreshold)%100;
										}
										else
											newValue = param.DetectionThreshold;
									}
									var TagNameValueToBeSaved1 = new TagNameValue(param.DetectionThresholdTag.Name, newValue.ToString());

									tagNamesToSave.Add(TagNameValueToBeSaved1);
									if (e.RemovedItems.Count != 0)
									{
										param.DetectionThresholdTag.FontColor = Utils.changedBrush;
										UpdateMeterWindow(mTags.MeterName);
									}
								}
							break;
							case 2:
							break;
							case 3:
							break;
							// Index 0 or 1 picks one of two fixed method strings; any other index
							// leaves the text empty, and the empty string is still queued.
							case 4:
								RemoveTagNameValueFromList(param.DetectionMethodTypeTag, tagNamesToSave);

								string text = string.Empty;

								switch (((ComboBox) sender).SelectedIndex)
								{
									case 0:
										text = "DSP_DETECTION_METHOD_T_Q_4_METHOD_LR";
										break;
									case 1:
										text = "DSP_DETECTION_METHOD_T_PED_METHOD_LR";
										break;
								}

								var TagNameValueToBeSaved = new TagNameValue(param.DetectionMethodTypeTag.Name, text);
								if (e.RemovedItems.Count != 0)
								{
									param.DetectionMethodTypeTag.FontColor = Utils.changedBrush;
									UpdateMeterWindow(mTags.MeterName);
								}
								tagNamesToSave.Add(TagNameValueToBeSaved);

								//update threshold value depending on detectionmethodtype and detectionthreshold
								if(((ComboBox) sender).SelectedIndex == 0)
									param.ConfigDetectionThreshold = param.ConfigDetectionThreshold;

								break;
							case 5:
							break;
							case 6:
								// Zero-cross index 0 and 1 map to fixed strings; other indexes
								// queue an empty string.
								RemoveTagNameValueFromList(param.ZeroCrossTag, tagNamesToSave);

								string zeroCrossValue = string.Empty;

								switch (((ComboBox) sender).SelectedIndex)
								{
									//first zc
									case 0:
										zeroCrossValue = "DSP_ZC_T_FIRST_ZC_LR";
										break;
									//second zc
									case 1:
										zeroCrossValue = "DSP_ZC_T_SECOND_ZC_LR";
										break;
								}

								var TagNameValueToBeSaved2 = new TagNameValue(param.ZeroCrossTag.Name, zeroCrossValue);
								tagNamesToSave.Add(TagNameValueToBeSaved2);

								if (e.RemovedItems.Count != 0)
								{
									param.ZeroCrossTag.FontColor = Utils.changedBrush;
									UpdateMeterWindow(mTags.MeterName);
								}
								break;
							default:
								break;
						}
					}
				}

			}
			catch (Exception ex)
			{
				Utils.WriteException(ex);
			}
		}

		/// <summary>
		/// The TextBox's Tag picks the field: 2 queues the detection threshold and 3 queues the
		/// detection criteria through Utils.SaveTagChanged. Other tags queue nothing, but any valid
		/// number still turns the box to the changed brush.
		/// </summary>
		private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			try
			{
				if (Utils.IsValidTextBoxNumber(((System.Windows.Controls.TextBox) sender).Text))
				{
					string text = string.Empty;
					if(((System.Windows.Controls.TextBox)sender).Foreground == System.Windows.Media.Brushes.Red)
						((System.Windows.Controls.TextBox) sender).Foreground = Utils.defaultBrush;
					text = ((System.Windows.Controls.TextBox)sender).Text;
					int tagToInt = Convert.ToInt32(((System.Windows.Controls.TextBox) sender).Tag);
					ClsSignalParam param = (ClsSignalParam)(((System.Windows.Controls.TextBox)sender).DataContext);

					if (param != null)
					{
						switch (tagToInt)
						{
							case 0:
							break;
							case 1:
							break;
							case 2:
								{
									// The earlier threshold entry is removed before parsing;
									// Convert.ToInt32 throws on text such as "12.5", the catch
									// logs it, and no new entry is added.
									RemoveTagNameValueFromList(param.DetectionThresholdTag, tagNamesToSave);
									int value = 0;
									if (param.DetectionMethodType == param.DetectionMethodTypes[1]) // 3 peak method
									{
										value = Convert.ToInt32(text);
									}
									else if (param.DetectionMethod == param.DetectionMethods[0]) // 3 peak
										value = Convert.ToInt32(text);
									else if (param.DetectionMethod == param.DetectionMethods[1]) // 4 peak
									{
										// For 4 peak, the threshold is stored 100 higher and
										// capped at 200. For example, 40 is saved as 140, 150
										// stays 150, and 250 becomes 200.
										value = Convert.ToInt32(text);
										if (value > 100)
										{
											if(value > 200)
												value = 200;
										}
										else if (value <= 100)
										{
											value += 100;
										}
									}
									// Passing the value through double keeps it whole; for
									// example, 140 is saved as "140".
									string textToSave = Convert.ToDouble(value).ToString();
									var TagNameValueToBeSaved = new TagNameValue(param.DetectionThresholdTag.Name, textToSave);
									tagNamesToSave.Add(TagNameValueToBeSaved);
									param.DetectionThresholdTag.FontColor = Utils.changedBrush;
									UpdateMeterWindow(mTags.MeterName);
								}
							break;
							case 3:

								RemoveTagNameValueFromList(param.DetectionCriteriaTag, tagNamesToSave);
								tagNamesToSave.Add(Utils.SaveTagChanged(text, param.DetectionCriteriaTag, mTags.Preferences, mTags.Unit));

							break;
							case 4:

							break;
							case 5:
							break;
							default:
							break;
						}
					}

					((System.Windows.Controls.TextBox)sender).Foreground = Utils.changedBrush;
				}
				else
				{
					( (System.Windows.Controls.TextBox)sender ).Foreground = Brushes.Red;
				}
			}
			catch (Exception ex)
			{
				Utils.WriteException(ex);
			}
		}

		/// <summary>
		/// Tag 5 queues the signal inversion: the first string when the box is unchecked or
		/// indeterminate, and the second only when IsChecked is true. It always marks the window as
		/// changed.
		/// </summary>
		private void CheckBox_Checked(object sender, RoutedEventArgs e)
		{
			try 
			{
				int tagToInt = Convert.ToInt32(((CheckBox) sender).Tag);

				ClsSignalParam param = (ClsSignalParam) (((CheckBox) sender).DataContext);

				if (param != null)
				{
					switch (tagToInt)
					{
						case 0:
						break;
						case 1:
						break;
						case 2:
						break;
						case 3:
						break;
						case 4:
						break;
						case 5:
							RemoveTagNameValueFromList(param.SignalInvertTag, tagNamesToSave);
							string signalInvertText = "DSP_INV_SIGNAL_T_P_SIGNAL_LR";
							if (((CheckBox)sender).IsChecked == true)
							{
								signalInvertText = "DSP_INV_SIGNAL_T_N_SIGNAL_LR";
							}
							var TagNameValueToBeSaved = new TagNameValue(param.SignalInvertTag.Name, signalInvertText);

							tagNamesToSave.Add(TagNameValueToBeSaved);

							param.SignalInvertTag.FontColor = Utils.changedBrush;
                            UpdateMeterWindow(mTags.MeterName);
							break;
						default:
						break;
					}
				}
				
			}
			catch (Exception ex)
			{
				Utils.WriteException(ex);

			}
		}

		/// <summary>
		/// Passes the released key, with listGain, to Utils.MakeListBoxLikeGrid.
		/// </summary>
		void ListGain_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
		{
			Utils.MakeListBoxLikeGrid(listGain, e.Key, 2);
		}

		/// <summary>
		/// Passes the released key, with listSignalDetection, to the same helper as the gain list.
		/// </summary>
		void ListSignalDetection_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
		{
			Utils.MakeListBoxLikeGrid(listSignalDetection, e.Key, 2);
		}
	}
}
