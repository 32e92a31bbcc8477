/*
 * Fills this meter configuration tab's combo boxes and test-mode radio buttons from the parameter
 * editor's item table, then drives that setup when the control loads. Each combo loader works the
 * same way: it detaches its SelectionChanged handler, clears and refills the items, and selects
 * the entry matching the current parameter's Dr or Val. It then reattaches the handler, so
 * selections made in code never run the user-change logic. Shared state is parmEditor (its Parms
 * lookup table and its Items collection), tagNamesToSave and the DontSave flag. UserControl_Loaded
 * picks one of four start-up paths from the connection and import state, and runs InitIO with
 * DontSave switched off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Midafen.Languages;
using PrireRia;
using PrireRia.ISS;
using PrireRia.Meters;
using PrireRia.Parm;
using PrireRia.Utils;

namespace WPF.PL.WPFMain.Windows.Main.MeterConfig
{
	/// <summary>
	///     Interaction logic for TabMeterConfig.xaml
	/// </summary>
	public partial class TabMeterConfig : UserControl
	{
		/// <summary>
		/// Communication roles a COM port can take; each combo item stores one as the key of a
		/// DictionaryEntry in its Tag, whose value is the port number or a (port, instance) tuple.
		/// </summary>
		private enum ECommModes
		{
			Unassigned,
			CPU3Link,
			UDataEngineering,
			UDataS4Emulation,
			UDataExtended,
			ModbusMaster,
			ModbusSlave,
			MenuDisplay,
            Optical
		}

		#region Comm Port Control

		/// <summary>
		/// Builds the port's role list: Unassigned, the U_DATA modes offered by the parameter, a
		/// master/slave pair per Modbus instance and, with one MeasAppl, CPU3Link. Several matches
		/// can assign SelectedItem, and the last assignment wins.
		/// </summary>
		private void TwinSonicComComboBox(ComboBox cb, int comnumber = 1)
		{
			try
			{
				//Adding to the Comm Modes Combo box
				cb.SelectionChanged -= TwinCommCombo_SelectionChanged;
				cb.Items.Clear();
				var found = false;
				// The handler reads the port number from the entry's value, so even Unassigned
				// carries comnumber.
				var notassigned = new DictionaryEntry(ECommModes.Unassigned, comnumber);
				var unassigned = new ComboBoxItem {Tag = notassigned, Content = mLanguage.GetText("Unassigned")};
				cb.Items.Add(unassigned);
				
				// U_DATA combobox items.
                const string pathToU_Data = "MeasAppl/Parameter/U_DATA/ComPort";
                // match is true when the U_DATA ComPort reference mentions this port; for
                // comnumber 2 the Dr must contain "COM2".
                var match = false;
                var currentU_Data = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName(pathToU_Data)];
                if (currentU_Data != null && currentU_Data.Dr != string.Empty && currentU_Data.Dr.Contains("COM" + comnumber))
                {
                    match = true;
                }

				var uDataModeCombo = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName(
					"MeasAppl/Parameter/U_DATA/U_DATAMode")];
				if (uDataModeCombo != null)
				{
					var options = parmEditor.Parms.GetParmValueItems(uDataModeCombo);
					if (options != null)
						foreach (var item in options)
						{
							// Options other than the three known mode values are still listed but
							// get no Tag.
							var newitem = new ComboBoxItem {Content = item.Name};
							switch (item.Value)
							{
								case "U_DATA_MODE_T_U_XDATA_LR":
									newitem.Tag = new DictionaryEntry(ECommModes.UDataExtended, comnumber);
									break;
								case "U_DATA_MODE_T_U_DATA_EMU_LR":
									newitem.Tag = new DictionaryEntry(ECommModes.UDataS4Emulation, comnumber);
									break;
								case "U_DATA_MODE_T_U_DATA_ENG_LR":
									newitem.Tag = new DictionaryEntry(ECommModes.UDataEngineering, comnumber);
									break;
							}
							cb.Items.Add(newitem);
							// A U_DATA mode is preselected only if U_DATA uses this port and the
							// parameter's current value is this option.
							if (match && uDataModeCombo.Val == item.Value)
							{
								cb.SelectedItem = newitem;
								found = true;
							}
						}
				}
				
				// Modbus combobox items
				var numModbusMasters = parmEditor.Parms.AFBCountByName("Modbus");		// Modbus Masters
			    // One master and one slave entry per Modbus instance i from 1 to the count; a
			    // count of zero adds no Modbus entries.
			    for (var i = 1; i <= numModbusMasters; ++i)
                {
                    var item = new ComboBoxItem();
                    // The value is a (port, instance) tuple, so the handler knows which Modbus
                    // instance the entry belongs to; e.g. comnumber 1, i 2 gives (1, 2).
                    item.Tag = new DictionaryEntry(ECommModes.ModbusMaster, new Tuple<int, int>(comnumber, i));
                    item.Content = mLanguage.GetText("ModbusMasterMultiple", i);
                    cb.Items.Add(item);
                   
				    // Modbus Slaves
                    var item2 = new ComboBoxItem();
                    item2.Tag = new DictionaryEntry(ECommModes.ModbusSlave, new Tuple<int,int>(comnumber,i));
                    item2.Content = mLanguage.FormatText("ModbusSlaveMultiple", i);
                    cb.Items.Add(item2);

                    // The tag key is built with "I0" plus i; for i = 3 it is
                    // "Modbus$I03$cmode$ACT$mode$SERM$port". The master is selected when its Dr
                    // equals "NGQIO.I01.COM" + comnumber + ".COM.ComPort" exactly, a stricter test
                    // than the Contains used for U_DATA.
                    if (parmEditor.Parms.Listofparmitems.ContainsKey($"Modbus$I0{i}$cmode$ACT$mode$SERM$port") &&
                        ((ParmItem)parmEditor.Parms.Listofparmitems[$"Modbus$I0{i}$cmode$ACT$mode$SERM$port"]).Dr == $"NGQIO.I01.COM{comnumber}.COM.ComPort")
				    {
				        cb.SelectedItem = item;
				        found = true;
				    }

				    // Checked after the master, so if both of an instance's ports point here the
				    // slave entry ends up selected.
				    if (parmEditor.Parms.Listofparmitems.ContainsKey($"Modbus$I0{i}$cmode$PSV$mode$SERS$port") &&
				        ((ParmItem)parmEditor.Parms.Listofparmitems[$"Modbus$I0{i}$cmode$PSV$mode$SERS$port"]).Dr == $"NGQIO.I01.COM{comnumber}.COM.ComPort")
				    {
				        cb.SelectedItem = item2;
				        found = true;
				    }
				}

                // Twinsonic
                if (parmEditor.Parms.AFBCountByName("MeasAppl") == 1)
                {
                    // CPU3LINK
                    const string pathToCpu3 = "MeasAppl/Parameter/TwinSonic/ComPort";
                    var match2 = false;
                    // Same port test as for U_DATA, on the TwinSonic ComPort reference; this block
                    // runs only when exactly one MeasAppl instance exists.
                    var currentTwinSonic = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName(pathToCpu3)];
                    if (currentTwinSonic != null && currentTwinSonic.Dr != string.Empty && currentTwinSonic.Dr.Contains("COM" + comnumber))
                    {
                        match2 = true;
                    }

                    var twinsonicModeCombo = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("MeasAppl/Parameter/TwinSonic/Mode")];
                    if (twinsonicModeCombo != null)
                    {
                        var options = parmEditor.Parms.GetParmValueItems(twinsonicModeCombo);
                        if (options != null)
                            foreach (var item in options)
                            {
                                // Only the RS232 TwinSonic mode produces an entry; other TwinSonic
                                // modes add nothing to this list.
                                if (item.Value == "TWINSONIC_MODE_T_TWINSONIC_RS232_LR")
                                {
                                    var CPU3Mode = new DictionaryEntry(ECommModes.CPU3Link, comnumber);
                                    var CPU3Combo = new ComboBoxItem { Tag = CPU3Mode, Content = mLanguage.GetText("CPU3Link") };
                                    cb.Items.Add(CPU3Combo);
                                    if (match2 && twinsonicModeCombo.Val == item.Value)
                                    {
                                        cb.SelectedItem = CPU3Combo;
                                        found = true;
                                    }
                                }
                            }
                    }
                }
                
				// With no role bound to this port, Unassigned shows, so the combo never stays
				// without a selection.
				if (!found)
				{
					cb.SelectedItem = unassigned;
				}
				
				// Reattached only after the selection is set, so the loads above do not raise
				// CommCombo logic.
				cb.SelectionChanged += TwinCommCombo_SelectionChanged;
			}
			catch (Exception e) //assume that this means meter is the old generation
			{
                Utils.WriteException(e);
			}
		}

		/// <summary>
		///     Old unit
		/// </summary>
		/// <param name="cb"></param>
		/// <param name="comnumber"></param>
		private void OldLoadComComboBox(ComboBox cb, int comnumber = 1)
		{
			// Older-unit variant: one Modbus master/slave pair and a per-port MeasAppl
			// communication parameter instead of the U_DATA and TwinSonic port references.
			try
			{
				//Adding to the Comm Modes Combo box
				cb.SelectionChanged -= CommCombo_SelectionChanged;
				cb.Items.Clear();
				var found = false;
				var notassigned = new DictionaryEntry(ECommModes.Unassigned, comnumber);
				var unassigned = new ComboBoxItem {Tag = notassigned, Content = mLanguage.GetText("Unassigned")};
				cb.Items.Add(unassigned);
				// One parameter per port, e.g. comnumber 2 reads
				// "MeasAppl/Communication/ComPort2".
				var parm = "MeasAppl/Communication/ComPort" + comnumber;
				//This checks against the parameter tree for basic settings
				var match = false;
				var Com =
					(ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName(parm)];
				// Because the path is already per port, any non-empty reference counts as a match
				// here; no COM-name test is needed.
				if (Com != null && Com.Dr != string.Empty)
				{
					match = true;
				}

				var uDataModeCombo = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName(
					"MeasAppl/Parameter/U_DATA/U_DATAMode")];
				if (uDataModeCombo != null)
				{
					var options = parmEditor.Parms.GetParmValueItems(uDataModeCombo);
					if (options != null)
						foreach (var item in options)
						{
							var newitem = new ComboBoxItem {Content = item.Name};
							switch (item.Value)
							{
								case "U_DATA_MODE_T_U_XDATA_LR":
									newitem.Tag = new DictionaryEntry(ECommModes.UDataExtended, comnumber);
									break;
								case "U_DATA_MODE_T_U_DATA_EMU_LR":
									newitem.Tag = new DictionaryEntry(ECommModes.UDataS4Emulation, comnumber);
									break;
								case "U_DATA_MODE_T_U_DATA_ENG_LR":
									newitem.Tag = new DictionaryEntry(ECommModes.UDataEngineering, comnumber);
									break;
							}
							cb.Items.Add(newitem);
							if (match && uDataModeCombo.Val == item.Value)
							{
								cb.SelectedItem = newitem;
								found = true;
							}
						}
				}

				//Modbus
				var item1 = new ComboBoxItem();
				// Tag values here are plain port numbers, with no instance tuple, since only one
				// Modbus block is handled.
				var mbmaster = new DictionaryEntry(ECommModes.ModbusMaster, comnumber);
				item1.Tag = mbmaster;
				item1.Content = mLanguage.GetText("ModbusMaster");
				cb.Items.Add(item1);

				var item2 = new ComboBoxItem();
				var mbslave = new DictionaryEntry(ECommModes.ModbusSlave, comnumber);
				item2.Tag = mbslave;
				item2.Content = mLanguage.GetText("ModbusSlave");
				cb.Items.Add(item2);

				//This checks against the parameter tree for basic settings
                var SComs =
					(ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("Modbus/cmode/PSV/mode/SERS/port")];

				// Slave is tested before master, so when both mention this port the master
				// selection below wins, the reverse of the newer loader.
				if (SComs != null && SComs.Dr != string.Empty && SComs.Dr.Contains("COM" + comnumber))
				{
					cb.SelectedItem = item2;
					found = true;
				}

				var AComs =
					(ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("Modbus/cmode/ACT/mode/SERM/port")];

				if (AComs != null && AComs.Dr != string.Empty && AComs.Dr.Contains("COM" + comnumber))
				{
					cb.SelectedItem = item1;
					found = true;
				}

				if (!found)
				{
					cb.SelectedItem = unassigned;
				}
				
				cb.SelectionChanged += CommCombo_SelectionChanged;
			}
			catch (Exception e)
			{
                Utils.WriteException(e);
			}
		}

		#endregion

		#region IO Controls

		/// <summary>
		///     Loads the IO Options based on the path
		/// </summary>
		/// <param name="p"></param>
		/// <param name="cb"></param>
		private void LoadIOComboBox(ParmTreeItem p, ComboBox cb, string choiceName = "")
		{
			// Detached while items are rebuilt and selected, so IOOnOffCombo1_SelectionChanged
			// runs only for user changes.
			cb.SelectionChanged -= IOOnOffCombo1_SelectionChanged;
			cb.Items.Clear();
			// With choiceName set, the nested choice item whose XPath equals it supplies the list;
			// with no match the item's own choices are used.
			var cur = p;
			if (choiceName != string.Empty)
				foreach (ParmTreeItem item in p.ChoiceItems)
				{
					if (item.XPath == choiceName)
						cur = item;
				}

			foreach (ParmTreeItem pti in cur.ChoiceItems)
			{
				cb.Items.Add(pti);
				// Default value matches on Lr; when there is no default, the entry whose Usage is
				// "OFF" in any letter case is chosen. A later match overrides an earlier one.
				if (p.DefaultValue == pti.Lr)  //Setting to the default value
				{
					cb.SelectedItem = pti;
				}
				if (p.DefaultValue == string.Empty && pti.Usage.ToUpper() == "OFF") //Freq outs and AO w/ Digital outs
				{
					cb.SelectedItem = pti;
				}
			}
            //check if we need to remove our tag next time parm editor runs as these ones are turned off
		    if (p.DefaultValue == "OFF" || p.DefaultValue == "LS_Off")
		    {
		        // Copies the editor's Items minus every item whose XPath contains this output's
		        // path, and swaps it in only when DontSave is true; otherwise Items is left as is.
		        var tobeadded = new List<ParmItem>();
		        foreach (ParmItem pti in parmEditor.Items)
		        {
                        tobeadded.Add(pti);
		        }
				foreach (ParmItem pti in parmEditor.Items)
				{
					if (pti.XPath.Contains(p.XPath))
						tobeadded.Remove(pti);
				}
                if(DontSave)
                {
                    parmEditor.Items.Clear();
                    foreach (ParmItem pti in tobeadded)
                    {
                        parmEditor.Items.Add(pti);
                    }
                }
            }

			// RestartParm is used directly as the font weight, so parameters flagged that way look
			// different from the rest.
			cb.FontWeight = p.RestartParm;
			// The combo mirrors the tree item's enabled state.
			cb.IsEnabled = p.Enabled;
			cb.SelectionChanged += IOOnOffCombo1_SelectionChanged;
		}

		/// <summary>
		/// Lists every event signal and selects the one whose PathName equals the parameter's Dr;
		/// without a parameter nothing is selected and IsEnabled is left unchanged.
		/// </summary>
		private void LoadIOSignal(ComboBox cb, ParmItem value = null)
		{
			cb.SelectionChanged -= IOOutputValueCombo_SelectionChanged;
			cb.Items.Clear();
			if (value != null)
				cb.IsEnabled = value.Enabled;
			foreach (EventItem signal in parmEditor.Parms.EventSignals)
			{
				cb.Items.Add(signal);
				if (value != null && signal.PathName == value.Dr) //Setting to the default value
				{
					cb.SelectedItem = signal;
				}
			}
			cb.SelectionChanged += IOOutputValueCombo_SelectionChanged;
		}

		/// <summary>
		/// Same as LoadIOSignal but over event messages, sharing the same change handler.
		/// </summary>
		private void LoadIOEvent(ComboBox cb, ParmItem value = null)
		{
			cb.SelectionChanged -= IOOutputValueCombo_SelectionChanged;
			cb.Items.Clear();
			if (value != null)
				cb.IsEnabled = value.Enabled;
			foreach (EventItem mes in parmEditor.Parms.EventMessages)
			{
				cb.Items.Add(mes);
				if (value != null && mes.PathName == value.Dr) //Setting to the default value
				{
					cb.SelectedItem = mes;
				}
			}
			cb.SelectionChanged += IOOutputValueCombo_SelectionChanged;
		}

		/// <summary>
		/// Offers the results for a physical type taken from, in order, the linked parameter's
		/// current value, the item's own Ph, or "None".
		/// </summary>
		private void LoadIOEventByPH(ParmItem pi, ComboBox combo)
		{
			combo.SelectionChanged -= IOOutputValueComboPh_SelectionChanged;
			combo.Items.Clear();
			List<ResultItem> results;
			if (pi.LinkXPath != string.Empty)
			{
				var linkitem =
					(ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName(pi.LinkXPath)];
				// The linked parameter's value is used as the physical type, so the list follows
				// whatever that other parameter currently holds.
				results = parmEditor.Parms.GetResultsByPh(linkitem.Val, true);
			}
			else if (pi.Ph != null)
			{
				results = parmEditor.Parms.GetResultsByPh(pi.Ph, true);
			}
			else
			{
				results = parmEditor.Parms.GetResultsByPh("None", true);
			}

			foreach (ResultItem item in results)
			{
				combo.Items.Add(item);
				// Selected when the stored reference equals the result's path; otherwise the combo
				// has no selection.
				if (pi.Dr == item.PathName)
				{
					combo.SelectedItem = item;
				}
			}
			combo.SelectionChanged += IOOutputValueComboPh_SelectionChanged;
		}

		/// <summary>
		/// With no parameter given the combo is left empty; with neither link nor Ph set the result
		/// list is empty too.
		/// </summary>
		private void LoadIOEventR(ComboBox cb, ParmItem value = null)
		{
			cb.SelectionChanged -= IOOutputValueComboPh_SelectionChanged;
			cb.Items.Clear();
			if (value != null)
			{
				var results = new List<ResultItem>();
				if (!string.IsNullOrEmpty(value.LinkXPath))
				{
					var linkitem =
						(ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName(value.LinkXPath)];
					results = parmEditor.Parms.GetResultsByPh(linkitem.Val, true);
				}
				else if (!string.IsNullOrEmpty(value.Ph))
					results = parmEditor.Parms.GetResultsByPh(value.Ph, true);
				foreach (ResultItem mes in results)
				{
					// Builds the instance-qualified form of the path: "AFB/Out/Val" becomes
					// "AFB.Out.Val", then ".I01" goes before the first dot, giving
					// "AFB.I01.Out.Val".
					var fullname = mes.PathName.Replace("/", ".");
					var index = fullname.IndexOf(".");
					if (index != -1)
						fullname = fullname.Insert(index, ".I01");
					cb.Items.Add(mes);
					// Any of four forms selects the result: name equal to Val, or Dr equal to the
					// path, the qualified path or the full name; later tests override earlier
					// ones.
					if (value.Val == mes.Name) //Setting to the default value
					{
						cb.SelectedItem = mes;
					}
					if (value.Dr == mes.PathName)
					{
						cb.SelectedItem = mes;
					}
					if (value.Dr == fullname)
					{
						cb.SelectedItem = mes;
					}
					if (value.Dr == mes.FullName)
					{
						cb.SelectedItem = mes;
					}
				}
			}
			cb.SelectionChanged += IOOutputValueComboPh_SelectionChanged;
		}
		#endregion

		#region Parameter configuration

        /// <summary>
        /// Choosing the "Unused" entry drops from the editor's Items every item whose XPath
        /// contains the parent's path, so nothing under that disabled parent is saved.
        /// </summary>
        private void ValidateTagsToSave(ParmTreeItem pti)
        {
            if (pti.Name == "Unused")
            {
                var todelete = new List<ParmItem>();
                // The list is copied first and rebuilt, because items cannot be removed from the
                // collection while it is being enumerated.
                foreach (var pi in parmEditor.Items)
                {
                    todelete.Add(pi);
                }
                foreach (var pi in parmEditor.Items)
                {
                    if (pi.XPath.Contains(pti.Parent.XPath))
                    {
                        todelete.Remove(pi);
                    }
                }
                parmEditor.Items.Clear();
                foreach (var pi in todelete)
                {
                    parmEditor.Items.Add(pi);
                }
            }
        }

		#endregion

        #region tagNameValue List
		//Removes the value from the list safely
		private void RemoveTagNameValueFromList(WPFIssTag s, IEnumerable<TagNameValue> tagnamevaluelist)
		{
			// Searches the given list but removes from tagNamesToSave, and only the first item
			// with the tag's name.
			foreach (var tnv in tagnamevaluelist)
			{
				if (tnv.TagName == s.Name)
				{
					tagNamesToSave.Remove(tnv);
					// Returning right after removal stops the loop from continuing over a
					// collection that may just have changed when the two lists are the same.
					return;
				}
			}
		}

		private void RemoveOldTagsToSave(ParmTreeItem parmRemoved, ParmTreeItem parmAdded)
		{
			// Only when the choice really changed are pending items under the old choice's path
			// dropped, so values for an abandoned option are not saved.
			if (parmRemoved.XPath != parmAdded.XPath)
			{
				var todelete = new List<ParmItem>();
				foreach (var pi in parmEditor.Items)
				{
					todelete.Add(pi);
				}
				foreach (var pi in parmEditor.Items)
				{
					if (pi.XPath.Contains(parmRemoved.XPath))
					{
						todelete.Remove(pi);
					}
				}
				parmEditor.Items.Clear();
				foreach (var pi in todelete)
				{
					parmEditor.Items.Add(pi);
				}                                
			}
		}

		#endregion

		#region Radio buttons
		/// <summary>
		/// Raises PropertyChanged for the given property name when anything is subscribed.
		/// </summary>
		private void NotifyPropertyChanged(string property)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(property));
			}
		}
		/// <summary>
		/// Sets the on/off test buttons for two frequency, two analog and four digital outputs.
		/// Frequency and analog tests count as on for any non-zero value; digital tests compare
		/// against the enum text.
		/// </summary>
		private void SetupTestModes()
		{
			try
			{
				// Each call has its own exception handler, so one unreadable parameter leaves the
				// remaining buttons still set.
				SetupTestMode("NGQIO/IOC/FreqOutCh1/FOut/OutAssignFTest", Freq1TestOnRB, Freq1TestOffRB);
				SetupTestMode("NGQIO/IOC/FreqOutCh2/FOut/OutAssignFTest", Freq2TestOnRB, Freq2TestOffRB);
				SetupTestMode("NGQIO/IOC/AnDiOutCh1/AOut/COut/TestVal", Analog1TestOnRB, Analog1TestOffRB);
				SetupTestMode("NGQIO/IOC/AnDiOutCh2/AOut/COut/TestVal", Analog2TestOnRB, Analog2TestOffRB);
				SetupTestMode("NGQIO/IOC/AnDiOutCh1/DOut/MesgOut/TestOutMode", A1D1TestOnRB,
					A1D1TestOffRB, "TestOutMode_E_Digital_test_on_LR");
				SetupTestMode("NGQIO/IOC/AnDiOutCh2/DOut/MesgOut/TestOutMode", A2D1TestOnRB,
					A2D1TestOffRB, "TestOutMode_E_Digital_test_on_LR");
				SetupTestMode("NGQIO/IOC/AnDiOutCh1/DOut/IOut/TestOutMode", A1D2TestOnRB, A1D2TestOffRB,
					"TestOutMode_E_Digital_test_on_LR");
				SetupTestMode("NGQIO/IOC/AnDiOutCh2/DOut/IOut/TestOutMode", A2D2TestOnRB, A2D2TestOffRB,
					"TestOutMode_E_Digital_test_on_LR");
			}
			catch (Exception e)
			{
                Utils.WriteException(e);
			}
		}

		private void SetupTestMode(string parpath, RadioButton on, RadioButton off, string onstring = "")
		{
			try
			{
				var test =
					(ParmItem)
						parmEditor.Parms.Listofparmitems[
							Utils.ConvertParNameToTagName(parpath)];
				if (test != null)
				{
					if (onstring == string.Empty)
					{
						// Numeric test: "0" checks off, "12.5" checks on; text that is not a
						// number throws and is logged below, leaving both buttons untouched.
						if (Convert.ToDouble(test.Val) != 0)
						{
							on.IsChecked = true;
						}
						else
						{
							off.IsChecked = true;
						}
					}
					else
					{
						// Enum test: only the exact on-value checks the on button; any other value
						// checks off.
						if (test.Val == onstring)
						{
							on.IsChecked = true;
						}
						else
						{
							off.IsChecked = true;
						}
					}
				}
			}
			catch (Exception e)
			{
                Utils.WriteException(e);
			}
		}
		#endregion
		
		#region Events
		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			//ensuring factor is accessible only with user control
			IOMeterFactorBox1.DataContext = this;
			// Both factor boxes bind to this control itself rather than an inherited DataContext.
			IOMeterFactorBox2.DataContext = this;

			try
			{
				PathConfigurations tabViewPathConfigurations = null;
				var window = Application.Current.MainWindow as FrmMain;
				// Nothing is set up in the designer, when the main window is not an FrmMain, or
				// without a meter.
				if (window != null && !DesignerProperties.GetIsInDesignMode(window) && Meter != null)
				{
					if (Meter.Preferences.ParameterTree)
					{
						parmtabitem.Visibility = Visibility.Visible;
					}
					else
					{
						parmtabitem.Visibility = Visibility.Collapsed;
					}

					int meterTypeInteger;
					// The meter type comes from the METERTYPE_T tag, parsed as an integer and cast
					// to eMeterType; an unparsable value leaves the configuration null.
					if (Tags?.Count > 0 && int.TryParse(Tags["METERTYPE_T"].Value.ToString(), out meterTypeInteger))
					{
						tabViewPathConfigurations =
							MeterPathTypeConfigurations.GetMeterPathTypeConfigurations(
								(eMeterType)meterTypeInteger);
					}

					// A TabViewParameters DataContext overrides the configuration found from the
					// meter type.
					var tabViewSettings = this.DataContext as TabViewParameters;
					if (tabViewSettings != null)
					{
						tabViewPathConfigurations = tabViewSettings.PathConfigurations;
					}
					// We are connected and Imported
					if (Meter.IsConnectedToMeter)
					{
						// Four paths follow: connected or not, imported or not. Non-imported paths
						// first load the editor from the meter's AFB folder and validate it.
						if (Imported)
						{
							metercorrection.meterconfigdispatcher = Dispatcher;

							SetupTestModes();
							
							UpdateReadEnableUsers();
							// DontSave is false only while InitIO runs and true afterwards, so
							// later IO loaders in LoadIOComboBox rewrite the editor's Items.
							DontSave = false;
							InitIO();
							DontSave = true;
							// Connected paths clear the pending items and tag names, so nothing
							// collected during initialisation is queued for saving.
							parmEditor.Items.Clear();
							tagNamesToSave.Clear();
							// Uploading is switched on only when connected and imported; the
							// non-imported connected path turns it off.
							parmEditor.DoUpload = true;
							parmEditor.Meter = Meter;
							// InitControl runs only when tags exist and a path configuration was
							// found.
							if (Tags?.Count > 0 && tabViewPathConfigurations != null)
							{
								InitControl(tabViewPathConfigurations);
							}
						}
						else //We are connected but not Imported
						{
							metercorrection.meterconfigdispatcher = Dispatcher;
							// The editor reads its definitions from the AFB subfolder of the
							// meter's configuration folder.
							parmEditor.InitParmEditor(Meter, Utils.GetDevicesMeterConfigurationFolder(Meter.Name) + @"\AFB"); 
							parmEditor.Parms.VerifyValidInputs(null);
							parmEditor.ValidateParameters();	  
							SetupTestModes();
							UpdateReadEnableUsers();
							DontSave = false;
							InitIO();
							DontSave = true;
							parmEditor.Items.Clear();
							tagNamesToSave.Clear();
							parmEditor.DoUpload = false;
							if (Tags?.Count > 0 && tabViewPathConfigurations != null)
							{
								InitControl(tabViewPathConfigurations);
							}
						}
					}
					else // We are not connected
					{
						if (Imported)
						{
							UpdateReadEnableUsers();
							Meter.InitAFBManager();
							SetupTestModes();
							DontSave = false;
							InitIO();
							DontSave = true;
							if (Tags?.Count > 0 && tabViewPathConfigurations != null)
							{
								InitControl(tabViewPathConfigurations);
							}
						}
						else
						{
							// Offline, the AFB manager is initialised before the editor loads its
							// files.
							Meter.InitAFBManager();
							var path = Utils.GetDevicesMeterConfigurationFolder(Meter.Name) + @"\AFB";
							parmEditor.InitParmEditor(Meter, path);		
							parmEditor.Parms.VerifyValidInputs(null);
							parmEditor.ValidateParameters();
							SetupTestModes();	  
							UpdateReadEnableUsers();
							DontSave = false;
							InitIO();
							DontSave = true;
							if (Tags?.Count > 0 && tabViewPathConfigurations != null)
							{
								InitControl(tabViewPathConfigurations);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
                Utils.WriteException(ex);
			}
		}
		#endregion
	}
}
