/*
 * Fills the second frequency output channel's controls on the meter configuration tab from the
 * parameter tree, and also sets up the instrument type combo and the internal sensor headers.
 * Every lookup turns a parameter path plus "I01" into a tag with Utils.ConvertParNameToTagName and
 * indexes parmEditor.Parms. The channel's mode value picks one of three layouts: all grids hidden,
 * only the linked-output panel shown, or the full output, adjustment, range and test-mode controls
 * filled in. Each filled control keeps its backing ParmItem or ParmTreeItem in Tag and takes its
 * colour from FontColor. Editable items are passed to AddParmToItemsEdited.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using PrireRia;
using PrireRia.Meters;
using PrireRia.Parm;
using PrireRia.Utils;
using System.Windows.Forms;
using Path = PrireRia.Meters.Path;

namespace WPF.PL.WPFMain.Windows.Main.MeterConfig
{
	/// <summary>
	/// Interaction logic for TabMeterConfig.xaml
	/// </summary>
	public partial class TabMeterConfig
	{
		/// <summary>
		/// Reads the channel mode item first, because its DefaultValue decides which of the three
		/// branches below runs and which child items get loaded at all.
		/// </summary>
		private void InitIOFreq2()
		{
			// The Name, RestartParm and FontColor of this tree item are read with no null check,
			// unlike several ParmItem lookups further down. The mode combo is filled with an empty
			// path argument, while the later LoadIOComboBox calls pass their own parameter path.
			var newFreqOut2 =
				(ParmTreeItem)parmEditor.Parms.Listofparmtreeitems[Utils.ConvertParNameToTagName("NGQIO/IOC/FreqOutCh2", "I01")];
			IOOnOffLabel2.Content = newFreqOut2.Name;
			IOOnOffLabel2.FontWeight = newFreqOut2.RestartParm;
			LoadIOComboBox(newFreqOut2, IOOnOffCombo2, "");
			IOOnOffCombo2.Tag = newFreqOut2;
			IOOnOffCombo2.Foreground = newFreqOut2.FontColor;
			IOOnOffCombo2.FontWeight = newFreqOut2.RestartParm;

			// "OFF", "LS_Off", "Unused" and the empty string all count as a switched-off channel.
			// The same four-value test is reused below for the connection and adjustment items.
			// Hidden keeps the grids' layout space, while FreqLinkedPanel is Collapsed and frees
			// its space.
			if (newFreqOut2.DefaultValue == "OFF" || newFreqOut2.DefaultValue == "LS_Off" ||
			    newFreqOut2.DefaultValue == "Unused" || newFreqOut2.DefaultValue == string.Empty)
			{
				IOGrid2.IsEnabled = false;
				IOGrid2.Visibility = Visibility.Hidden;
				OutputGrid2.IsEnabled = false;
				OutputGrid2.Visibility = Visibility.Hidden;
				AdjustmentGrid2.IsEnabled = false;
				AdjustmentGrid2.Visibility = Visibility.Hidden;
				FreqLinkedPanel.Visibility = Visibility.Collapsed;
			}
			else if (newFreqOut2.DefaultValue == "Linked frequency output channel" ||
			         newFreqOut2.DefaultValue == "LS_LinkedFreqOut")
			{
				IOGrid2.IsEnabled = false;
				IOGrid2.Visibility = Visibility.Collapsed;
				OutputGrid2.IsEnabled = false;
				OutputGrid2.Visibility = Visibility.Collapsed;
				AdjustmentGrid2.IsEnabled = false;
				AdjustmentGrid2.Visibility = Visibility.Collapsed;
				FreqLinkedPanel.Visibility = Visibility.Visible;
				var newParmItem =
					(ParmTreeItem)parmEditor.Parms.Listofparmtreeitems[Utils.ConvertParNameToTagName("NGQIO/IOC/FreqOutCh2/LinkFOut", "I01")];

				// Only non-"Choice" children of the LinkFOut node are registered as edited. Choice
				// items are left out here and in every similar loop in this file.
				foreach (ParmItem pi in newParmItem.ParmItems)
					if (pi.Type != "Choice")
						AddParmToItemsEdited(pi);

				var pI = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/FreqOutCh2/LinkFOut/PhaseAngle", "I01")];

				// The phase label and text box are loaded before the null check. F2LinkedPhase
				// only takes the item's value when the lookup returned an item.
				LoadPITextBox(pI, F2LinkedPhaseLabel, F2LinkedPhaseTextBox);
				if (pI != null)
				{
					F2LinkedPhase = pI.Val;
				}

				ParmItem pPhaseShift =
					(ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/FreqOutCh2/LinkFOut/PhaseShift", "I01")];
				LoadPIComboBox(pPhaseShift, F2LinkPhaseShiftLabel, F2LinkPhaseShiftComboBox, PIComboType.Combo);
			}
			else
			{
				// Any mode value not matched above, such as a direct frequency output, gets the
				// full set of grids enabled and visible.
				IOGrid2.IsEnabled = true;
				IOGrid2.Visibility = Visibility.Visible;
				OutputGrid2.IsEnabled = true;
				OutputGrid2.Visibility = Visibility.Visible;
				AdjustmentGrid2.IsEnabled = true;
				AdjustmentGrid2.Visibility = Visibility.Visible;
				FreqLinkedPanel.Visibility = Visibility.Collapsed;

				var newTreeItem =
					(ParmTreeItem)parmEditor.Parms.Listofparmtreeitems[Utils.ConvertParNameToTagName("NGQIO/IOC/FreqOutCh2/FOut", "I01")];

				// In this branch the FOut children are registered only while DontSave is set. The
				// linked branch and the later ConOn and AdjOn loops register their items without
				// that condition.
				if (DontSave)
					foreach (ParmItem item in newTreeItem.ParmItems)
					{
						if (item.Type != "Choice")
						{
							AddParmToItemsEdited(item);
						}
					}

				// Prefers the Con sub-node. If the lookup yields an item named "NOTFOUND", it
				// falls back to the parent FOut node, so the label and combo then show FOut
				// instead.
				var newParmTreeItem = (ParmTreeItem)parmEditor.Parms.Listofparmtreeitems[Utils.ConvertParNameToTagName("NGQIO/IOC/FreqOutCh2/FOut/Con", "I01")];
				if (newParmTreeItem.Name == "NOTFOUND")
					newParmTreeItem = (ParmTreeItem)parmEditor.Parms.Listofparmtreeitems[Utils.ConvertParNameToTagName("NGQIO/IOC/FreqOutCh2/FOut", "I01")];
				IOOutputOnOffLabel2.Content = newParmTreeItem.Name;
				IOOutputOnOffLabel2.FontWeight = newParmTreeItem.RestartParm;
				LoadIOComboBox(newParmTreeItem, IOOutputOnOffCB2, "NGQIO/IOC/FreqOutCh2/FOut/Con");
				IOOutputOnOffCB2.Tag = newParmTreeItem;
				IOOutputOnOffCB2.Foreground = newParmTreeItem.FontColor;

				// A switched-off connection collapses the value and invert combos along with their
				// labels. An active one restores them. Their Enabled state may still be overridden
				// below from the MesgImp and Inv items.
				if (newParmTreeItem.DefaultValue == "OFF" || newParmTreeItem.DefaultValue == "LS_Off" ||
					newParmTreeItem.DefaultValue == string.Empty || newParmTreeItem.DefaultValue == "Unused")
				{
					IOOutputValueCombo2.IsEnabled = false;
					IOOutputInvertCombo2.IsEnabled = false;
					IOOutputValueCombo2.Visibility = Visibility.Collapsed;
					IOOutputInvertCombo2.Visibility = Visibility.Collapsed;
					IOOutputValueLabel2.Visibility = Visibility.Collapsed;
					IOOutputInvertLabel2.Visibility = Visibility.Collapsed;
				}
				else
				{
					IOOutputValueCombo2.IsEnabled = true;
					IOOutputInvertCombo2.IsEnabled = true;
					IOOutputValueCombo2.Visibility = Visibility.Visible;
					IOOutputInvertCombo2.Visibility = Visibility.Visible;
					IOOutputValueLabel2.Visibility = Visibility.Visible;
					IOOutputInvertLabel2.Visibility = Visibility.Visible;
				}

				var newTreeItemP =
					(ParmTreeItem)parmEditor.Parms.Listofparmtreeitems[Utils.ConvertParNameToTagName("NGQIO/IOC/FreqOutCh2/FOut/Adj", "I01")];

				// When adjustment is off, the two measured and two adjusted boxes and their labels
				// are disabled and Hidden, which keeps their grid cells reserved.
				if (newTreeItemP.DefaultValue == "OFF" || newTreeItemP.DefaultValue == "LS_Off" ||
					newTreeItemP.DefaultValue == string.Empty || newTreeItemP.DefaultValue == "Unused")
				{
					IOMeasuredValueBox21.IsEnabled = false;
					IOMeasuredValueBox22.IsEnabled = false;
					IOAdjustedValueBox21.IsEnabled = false;
					IOAdjustedValueBox22.IsEnabled = false;
					IOMeasuredValueBox21.Visibility = Visibility.Hidden;
					IOMeasuredValueBox22.Visibility = Visibility.Hidden;
					IOAdjustedValueBox21.Visibility = Visibility.Hidden;
					IOAdjustedValueBox22.Visibility = Visibility.Hidden;
					IOMeasuredValueLabel21.Visibility = Visibility.Hidden;
					IOMeasuredValueLabel22.Visibility = Visibility.Hidden;
					IOAdjustedValueLabel21.Visibility = Visibility.Hidden;
					IOAdjustedValueLabel22.Visibility = Visibility.Hidden;
				}
				else
				{
					IOMeasuredValueBox21.IsEnabled = true;
					IOMeasuredValueBox22.IsEnabled = true;
					IOAdjustedValueBox21.IsEnabled = true;
					IOAdjustedValueBox22.IsEnabled = true;
					IOMeasuredValueBox21.Visibility = Visibility.Visible;
					IOMeasuredValueBox22.Visibility = Visibility.Visible;
					IOAdjustedValueBox21.Visibility = Visibility.Visible;
					IOAdjustedValueBox22.Visibility = Visibility.Visible;
					IOMeasuredValueLabel21.Visibility = Visibility.Visible;
					IOMeasuredValueLabel22.Visibility = Visibility.Visible;
					IOAdjustedValueLabel21.Visibility = Visibility.Visible;
					IOAdjustedValueLabel22.Visibility = Visibility.Visible;
				}

				IOAdjOnOffLabel2.Content = newTreeItemP.Name;
				IOAdjOnOffLabel2.FontWeight = newTreeItemP.RestartParm;
				LoadIOComboBox(newTreeItemP, IOAdjOffCB2, "NGQIO/IOC/FreqOutCh2/FOut/Adj");
				IOAdjOffCB2.Tag = newTreeItemP;
				IOAdjOffCB2.Foreground = newTreeItemP.FontColor;

				var newTreeItemPOn =
					(ParmTreeItem)parmEditor.Parms.Listofparmtreeitems[Utils.ConvertParNameToTagName("NGQIO/IOC/FreqOutCh2/FOut/Adj/AdjOn", "I01")];

				// This is the negation of the test above, so the AdjOn items are registered and
				// loaded only when the adjustment boxes were just made visible.
				if (newTreeItemP.DefaultValue != "OFF" && newTreeItemP.DefaultValue != "LS_Off" &&
					newTreeItemP.DefaultValue != string.Empty && newTreeItemP.DefaultValue != "Unused")
				{
					foreach (ParmItem pi in newTreeItemPOn.ParmItems)
						if (pi.Type != "Choice")
							AddParmToItemsEdited(pi);

					// The four adjustment points follow one pattern. When the item exists, its
					// value goes both to the bound property (MeasuredVal21/22, AdjustedVal21/22)
					// and to TextBoxText, the item goes into Tag, and the unit label comes from
					// GetUnitName. A missing item leaves that box untouched.
					var newParmItemP =
						(ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/FreqOutCh2/FOut/Adj/AdjOn/Adj1Meas", "I01")];

					if (newParmItemP != null)
					{
						IOMeasuredValueBox21.DataContext = this;
						MeasuredVal21 = newParmItemP.Val;
						IOMeasuredValueBox21.TextBoxText = newParmItemP.Val;
						IOMeasuredValueBox21.Tag = newParmItemP;
						IOMeasuredValueBox21.TextBoxForeground = newParmItemP.FontColor;
						IOMeasuredValueBox21.LabelText = GetUnitName(newParmItemP, true);
						IOMeasuredValueLabel21.Content = newParmItemP.Name;
					}

					var newParmItemP2 =
						(ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/FreqOutCh2/FOut/Adj/AdjOn/Adj2Meas", "I01")];

					if (newParmItemP2 != null)
					{
						IOMeasuredValueBox22.DataContext = this;
						MeasuredVal22 = newParmItemP2.Val;
						IOMeasuredValueBox22.TextBoxText = newParmItemP2.Val;
						IOMeasuredValueBox22.Tag = newParmItemP2;
						IOMeasuredValueBox22.TextBoxForeground = newParmItemP2.FontColor;
						IOMeasuredValueBox22.LabelText = GetUnitName(newParmItemP2, true);
						IOMeasuredValueLabel22.Content = newParmItemP2.Name;
					}

					var newParmItemAdjRes =
						(ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/FreqOutCh2/FOut/Adj/AdjOn/Adj1Res", "I01")];

					if (newParmItemAdjRes != null)
					{
						IOAdjustedValueBox21.DataContext = this;
						AdjustedVal21 = newParmItemAdjRes.Val;
						IOAdjustedValueBox21.TextBoxText = newParmItemAdjRes.Val;
						IOAdjustedValueBox21.Tag = newParmItemAdjRes;
						IOAdjustedValueBox21.TextBoxForeground = newParmItemAdjRes.FontColor;
						IOAdjustedValueBox21.LabelText = GetUnitName(newParmItemAdjRes, true);
						IOAdjustedValueLabel21.Content = newParmItemAdjRes.Name;
					}

					var newParmItemAdj2Res =
						(ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/FreqOutCh2/FOut/Adj/AdjOn/Adj2Res", "I01")];

					if (newParmItemAdj2Res != null)
					{
						IOAdjustedValueBox22.DataContext = this;
						AdjustedVal22 = newParmItemAdj2Res.Val;
						IOAdjustedValueBox22.TextBoxText = newParmItemAdj2Res.Val;
						IOAdjustedValueBox22.Tag = newParmItemAdj2Res;
						IOAdjustedValueBox22.TextBoxForeground = newParmItemAdj2Res.FontColor;
						IOAdjustedValueBox22.LabelText = GetUnitName(newParmItemAdj2Res, true);
						IOAdjustedValueLabel22.Content = newParmItemAdj2Res.Name;
					}
				}

				// The ConOn node is null-checked here. When it is missing, no connection items are
				// registered, but the combos below are still loaded.
				var newTreeItemFOutOn =
					(ParmTreeItem)parmEditor.Parms.Listofparmtreeitems[Utils.ConvertParNameToTagName("NGQIO/IOC/FreqOutCh2/FOut/Con/ConOn", "I01")];

				if (newTreeItemFOutOn != null)
					foreach (ParmItem pi in newTreeItemFOutOn.ParmItems)
						if (pi.Type != "Choice")
							AddParmToItemsEdited(pi);

				// The physical assignment combo is filled as a PhyClass list, and the output
				// assignment below as an IOEventR list. Both use LoadPIComboBox, which pairs a
				// label with a combo.
				var cPhysicalFOut =
					(ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/FreqOutCh2/FOut/PhP", "I01")];
				LoadPIComboBox(cPhysicalFOut, Freq2PhysicalAssignLabel, Freq2PhysicalAssignCombo, PIComboType.PhyClass);

				var cOutputAssing =
					(ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/FreqOutCh2/FOut/MImp", "I01")];

				LoadPIComboBox(cOutputAssing, IOOutputAssignLabel2, IOOutputAssignBox2, PIComboType.IOEventR);

				var newParmItem =
					(ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/FreqOutCh2/FOut/Con/ConOn/MesgImp", "I01")];
				// Tag, colour and Enabled are copied only from an existing item. LoadIOEvent is
				// called either way and receives the item even when it is null.
				if (newParmItem != null)
				{
					IOOutputValueCombo2.Tag = newParmItem;
					IOOutputValueCombo2.Foreground = newParmItem.FontColor;
					IOOutputValueCombo2.IsEnabled = newParmItem.Enabled;
				}
				LoadIOEvent(IOOutputValueCombo2, newParmItem);

				var newParmItem1 =
					(ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/FreqOutCh2/FOut/Con/ConOn/Inv", "I01")];
				if (newParmItem1 != null)
				{
					// The invert combo's label, Tag and Enabled come from the Inv item when it
					// exists. LoadBoolComboBoxContent is then called with the item either way.
					IOOutputInvertLabel2.Content = newParmItem1.Name;
					IOOutputInvertCombo2.Tag = newParmItem1;
					IOOutputInvertCombo2.Foreground = newParmItem1.FontColor;
					IOOutputInvertCombo2.IsEnabled = newParmItem1.Enabled;
				}
				LoadBoolComboBoxContent(newParmItem1, IOOutputInvertCombo2);

				var newParmItem2 =
					(ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/FreqOutCh2/FOut/FOutMin", "I01")];
				// Range and flow limits go through the Meter preferences.
				// ConvertParItemsFromPreference supplies both the bound property and the displayed
				// text, and ConvertParItemsLabelFromPreference supplies the unit label, so stored
				// values are shown in the user's chosen units. SaveRefreshedParItems runs first
				// for each of these items.
				LoadPITextBox(newParmItem2, IOFreqRangeLabelMin2, IOFreqRangeMinBox2, Meter);
				if (newParmItem2 != null)
				{
					SaveRefreshedParItems(newParmItem2);
					IOFreqRangeMinBox2.DataContext = this;
					RangeMin2 = ConvertParItemsFromPreference(newParmItem2, Meter);
					IOFreqRangeMinBox2.TextBoxText = ConvertParItemsFromPreference(newParmItem2, Meter);
					IOFreqRangeMinBox2.Tag = newParmItem2;
					IOFreqRangeMinBox2.TextBoxForeground = newParmItem2.FontColor;
					IOFreqRangeMinBox2.LabelText = ConvertParItemsLabelFromPreference(newParmItem2, Meter);
				}

				var newParmItem3 =
					(ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/FreqOutCh2/FOut/FOutMax", "I01")];
				LoadPITextBox(newParmItem3, IOFreqRangeLabelMax2, IOFreqRangeMaxBox2, Meter);
				if (newParmItem3 != null)
				{
					SaveRefreshedParItems(newParmItem3);
					IOFreqRangeMaxBox2.DataContext = this;
					RangeMax2 = ConvertParItemsFromPreference(newParmItem3, Meter);
					IOFreqRangeMaxBox2.TextBoxText = ConvertParItemsFromPreference(newParmItem3, Meter);
					IOFreqRangeMaxBox2.Tag = newParmItem3;
					IOFreqRangeMaxBox2.TextBoxForeground = newParmItem3.FontColor;
					IOFreqRangeMaxBox2.LabelText = ConvertParItemsLabelFromPreference(newParmItem3, Meter);
				}

				// The flow limits matching the frequency range are loaded the same way, into
				// FlowMin2 and FlowMax2.
				var newPI =
					(ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/FreqOutCh2/FOut/OutAssignFMin", "I01")];
				LoadPITextBox(newPI, IOVolFlowLabelMin2, IOVolFlowMinBox2, Meter);
				if (newPI != null)
				{
					SaveRefreshedParItems(newPI);
					IOVolFlowMinBox2.DataContext = this;
					FlowMin2 = ConvertParItemsFromPreference(newPI, Meter);
					IOVolFlowMinBox2.TextBoxText = ConvertParItemsFromPreference(newPI, Meter);
					IOVolFlowMinBox2.Tag = newPI;
					IOVolFlowMinBox2.TextBoxForeground = newPI.FontColor;
					IOVolFlowMinBox2.LabelText = ConvertParItemsLabelFromPreference(newPI, Meter);
				}

				var newParmItem4 =
					(ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/FreqOutCh2/FOut/OutAssignFMax", "I01")];
				LoadPITextBox(newParmItem4, IOVolFlowLabelMax2, IOVolFlowMaxBox2, Meter);
				if (newParmItem4 != null)
				{
					SaveRefreshedParItems(newParmItem4);
					IOVolFlowMaxBox2.DataContext = this;
					FlowMax2 = ConvertParItemsFromPreference(newParmItem4, Meter);
					IOVolFlowMaxBox2.TextBoxText = ConvertParItemsFromPreference(newParmItem4, Meter);
					IOVolFlowMaxBox2.Tag = newParmItem4;
					IOVolFlowMaxBox2.TextBoxForeground = newParmItem4.FontColor;
					IOVolFlowMaxBox2.LabelText = ConvertParItemsLabelFromPreference(newParmItem4, Meter);
				}

				// The error-output value is optional. Without the item, the box and its label are
				// Collapsed instead of being filled.
				var newParmItem5 =
					(ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/FreqOutCh2/FOut/OutAssignFErr", "I01")];
				LoadPITextBox(newParmItem5, IOFreq2OutAssignErrorLabel, IOFreq2OutAssignError, Meter);
				if (newParmItem5 != null)
				{
					SaveRefreshedParItems(newParmItem5);
					IOFreq2OutAssignError.DataContext = this;
					Freq2OutError = ConvertParItemsFromPreference(newParmItem5, Meter);
					IOFreq2OutAssignError.TextBoxText = ConvertParItemsFromPreference(newParmItem5, Meter);
					IOFreq2OutAssignError.Tag = newParmItem5;
					IOFreq2OutAssignError.TextBoxForeground = newParmItem5.FontColor;
					IOFreq2OutAssignError.LabelText = ConvertParItemsLabelFromPreference(newParmItem5, Meter);
				}
				else
				{
					IOFreq2OutAssignError.Visibility = Visibility.Collapsed;
					IOFreq2OutAssignErrorLabel.Visibility = Visibility.Collapsed;
				}
				
				var newParmItem6 =
					(ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/FreqOutCh2/FOut/OutAssignFTest", "I01")];
				// The test-mode panels appear only when the OutAssignFTest item exists. The On
				// radio button's Tag holds a list containing the test text box, while the Off
				// button's Tag holds the text box itself.
				if (newParmItem6 != null)
				{
					F2TestModeRadioButtonsPanel.Visibility = Visibility.Visible;
					F2TestModeTestOutPanel.Visibility = Visibility.Visible;
					var parmTestRelation = new List<object> {IOFreq2OutAssignFTest};
					Freq2TestOnRB.Tag = parmTestRelation;
					Freq2TestOffRB.Tag = IOFreq2OutAssignFTest;
					IOFreq2OutAssignFTest.DataContext = this;
					Freq2OutFTest = newParmItem6.Val;
					IOFreq2OutAssignFTestLabel.Content = newParmItem6.Name;
					IOFreq2OutAssignFTest.TextBoxText = newParmItem6.Val;
					IOFreq2OutAssignFTest.Tag = newParmItem6;
					IOFreq2OutAssignFTest.TextBoxForeground = newParmItem6.FontColor;
					IOFreq2OutAssignFTest.LabelText = GetUnitName(newParmItem6, true);
					IOFreq2OutAssignFTestLabel.Content = newParmItem6.Name;
					// The test box and both radio buttons first follow the item's Enabled flag.
					// The connection check after it runs later and turns the radio buttons off
					// when no meter is connected, so this order must be kept.
					IOFreq2OutAssignFTest.IsEnabled = newParmItem6.Enabled;
					Freq2TestOnRB.IsEnabled = newParmItem6.Enabled;
					Freq2TestOffRB.IsEnabled = newParmItem6.Enabled;
					AddParmToItemsEdited(newParmItem6);
					if (!Meter.IsConnectedToMeter)
					{
						Freq2TestOnRB.IsEnabled = false;
						Freq2TestOffRB.IsEnabled = false;
					}
				}
				else if (newParmItem6 == null)
				{
						// Without the test item, both test-mode panels collapse, leaving the radio
						// buttons and the test box out of the layout.
						F2TestModeRadioButtonsPanel.Visibility = Visibility.Collapsed;
						F2TestModeTestOutPanel.Visibility = Visibility.Collapsed;
				}

				
				// CalcMeterFactor runs last, after RangeMin2, RangeMax2, FlowMin2 and FlowMax2
				// have all been assigned in this branch. It is not called in the off or linked
				// branches.
				IOVolFlowMaxBox2.InvalidateVisual();
				CalcMeterFactor();
			}
		}

#region Meter Configuration

		/// <summary>
		/// Lists every meter path configuration by its MeterTypeName. SelectedItem is set to
		/// mPathConfigurations only after ItemsSource, so it is matched against the loaded list.
		/// </summary>
		private void InitInstrumentTypeCombo()
		{
			cmbInstrumentType.DisplayMemberPath = "MeterTypeName";
			cmbInstrumentType.ItemsSource = MeterPathTypeConfigurations.GetAllConfigurations();
			cmbInstrumentType.SelectedItem = mPathConfigurations;
		}
		#endregion

		/// <summary>
		/// Each of the three sensor groups takes its header text from the matching tree item's Name
		/// and then runs its own init method, in the order body temperature, internal temperature,
		/// body pressure.
		/// </summary>
		private void InitInternalSensors()
		{
			var parmTreeItem =
				(ParmTreeItem)parmEditor.Parms.Listofparmtreeitems[Utils.ConvertParNameToTagName("NGQIO/IOC/BTempIn", "I01")];
			bodytempheader.Header = parmTreeItem.Name;
			InitBodyTemp();

			var parmTreeItem2 =
				(ParmTreeItem)parmEditor.Parms.Listofparmtreeitems[Utils.ConvertParNameToTagName("NGQIO/IOC/ITempIn", "I01")];
			internaltempheader.Header = parmTreeItem2.Name;
			InitInternalTemp();

			var parmTreeItem3 =
				(ParmTreeItem)parmEditor.Parms.Listofparmtreeitems[Utils.ConvertParNameToTagName("NGQIO/IOC/BPresIn", "I01")];
			bodypressureheader.Header = parmTreeItem3.Name;
			InitBodyPressure();
		}
	}
}
