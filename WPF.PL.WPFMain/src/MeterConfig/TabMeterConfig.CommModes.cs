/*
 * Handles the meter configuration tab's combo box events for units, physical classes, serial port
 * modes, choice items and output values, and writes each change into the shared parameter editor.
 * Most edits follow one pattern: the affected ParmItem is taken out of parmEditor.Items and its
 * file path out of FilesEdited, changed, then added back and passed to Parms so it is saved. A
 * comm mode change first clears every parameter that points at the chosen COM port through
 * TurnOffCommChanges. It then points the new mode's parameters at that port, picking the port's
 * path from the results of each parameter's physical class. The DontSave flag is lowered while
 * InitIO rebuilds the controls, so Event_SelectionChanged skips any unit selections raised during
 * the rebuild.
 */
using PrireRia.Parm;
using PrireRia.Utils;
using Microsoft.Win32;
using SonicExplorerUtils;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Collections;
using System.Windows.Markup;
using WPF.PL.WPFMain.Windows.Main.MeterConfig.Parm;
using Utils = PrireRia.Utils;

namespace WPF.PL.WPFMain.Windows.Main.MeterConfig
{
    /// <summary>
    /// Interaction logic for TabMeterConfig
    /// </summary>
    public partial class TabMeterConfig : UserControl
    {
        // UNITS ###################################################################################################
        private void Event_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Acts only while DontSave is true, which is false during InitIO, so selection
                // changes made while the controls are rebuilt fall through. An empty combo also
                // passes this test; in that case the item is only taken out of Items and
                // FilesEdited and is not put back.
                if (DontSave && (((ComboBox)sender).Items.Count == 0 || ((ComboBox)sender).SelectedItem != null))
                {
                    // Taking the item and its path out first means the later Add calls leave one
                    // entry each instead of a second copy.
                    parmEditor.Items.Remove(((ParmItem)((ComboBox)sender).Tag));
                    parmEditor.FilesEdited.Remove(((ParmItem)((ComboBox)sender).Tag).ParPath);
                    // The Value of the selected UnitType, not its display name, becomes the new
                    // Val of the ParmItem held in the combo's Tag.
                    if (((ComboBox)sender).Items.Count > 0)
                    {
                        ((ParmItem)((ComboBox)sender).Tag).Val = ((UnitType)((ComboBox)sender).SelectedItem).Value;
                        parmEditor.FilesEdited.Add(((ParmItem)((ComboBox)sender).Tag).ParPath);
                        var tstv = new TagNameValue(Utils.Utils.ConvertParNameToTagName(((ParmItem)((ComboBox)sender).Tag).ParXPath, ((ParmItem)((ComboBox)sender).Tag).ParPath) + "$Val", ((ParmItem)((ComboBox)sender).Tag).Val);
                        ((ParmItem)((ComboBox)sender).Tag).FontColor = Utils.Utils.changedBrush;
                        parmEditor.Parms.AddToParmItems(((ParmItem)((ComboBox)sender).Tag));
                        ((ComboBox)sender).Foreground = Utils.Utils.changedBrush;
                        this.UpdateMeterWindow(Meter.Name);
                        parmEditor.Items.Add(((ParmItem)((ComboBox)sender).Tag));
                        // DontSave is false only while InitIO runs, so this handler skips the
                        // selection events raised by that rebuild.
                        DontSave = false;
                        InitIO();
                        DontSave = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and the change is dropped, possibly after the item was
                // already removed from the edit lists. This includes a Tag that is not a ParmItem
                // or a selected item that is not a UnitType, since both casts throw.
                Utils.Utils.WriteException(ex);
            }
        }

        /// <summary>
        /// Applies a physical class change whose value the caller has already stored in sender.
        /// Unlike Event_SelectionChanged, it neither reads the combo nor checks DontSave. It
        /// re-lists the item unconditionally and also queues its tag name and Val in
        /// tagNamesToSave.
        /// </summary>
        private void PhyClassChanged(ParmItem sender, ComboBox combo)
        {
            try
            {
                parmEditor.Items.Remove(sender);
                // Removing the path before adding it keeps one FilesEdited entry per file even
                // when the item was already listed.
                parmEditor.FilesEdited.Remove(sender.ParPath);
                parmEditor.FilesEdited.Add(sender.ParPath);
                parmEditor.Items.Add(sender);
                // The tag key is built from the item's XPath and parameter path with "$Val"
                // appended, and is paired with the value to be saved.
                var tstv = new TagNameValue(Utils.Utils.ConvertParNameToTagName(sender.ParXPath, sender.ParPath) + "$Val", sender.Val);
                sender.FontColor = Utils.Utils.changedBrush;
                parmEditor.Parms.AddToParmItems(sender);
                combo.Foreground = Utils.Utils.changedBrush;
                this.UpdateMeterWindow(Meter.Name);
                // Queued last, so a failure in any earlier step leaves tagNamesToSave untouched.
                Utils.Utils.AddToTagNamesToSave(tstv, tagNamesToSave);
            }

            catch (Exception X)
            {
                Utils.Utils.WriteException(X);
            }
        }

        /// <summary>
        /// Returns the display name of the unit whose Value equals pi.Un within the unit list of
        /// physical class pi.Ph. The raw pi.Un is returned when Ph is empty, when no unit matches,
        /// or when loading the units fails.
        /// </summary>
        private String GetUnitName(ParmItem pi, Boolean showstar = true)
        {
            string unitname = pi.Un;
            try
            {
                if (pi.Ph != String.Empty)
                {
                    // The unit list is loaded from Parms on every call; nothing here keeps it
                    // between calls.
                    UnitTypes unims = parmEditor.Parms.LoadUnitTypes(pi.Ph);
                    foreach (var un in unims.Units)
                    {
                        if (pi.Un == un.Value)
                        {
                            unitname = un.Name;
                            if (!showstar)
                            {
                                // With showstar false, the marker "(*)" is cut out and the ends
                                // trimmed, so a name of "m3/h (*)" comes back as "m3/h".
                                unitname = unitname.Replace("(*)", string.Empty).Trim();
                            }
                            // The first matching unit wins; later entries with the same Value are
                            // not looked at.
                            break;
                        }
                    }
                }
            }
            catch (Exception X)
            {
                Utils.Utils.WriteException(X);
            }
            return unitname;
        }

        /// <summary>
        /// Resolves pi.Un to a unit value of physical class pi.Ph. The placeholder "UnPhDefault" is
        /// replaced by the class's DefaultUnit, but only when the list itself contains an entry
        /// with that value. Any other matched value is returned as it is, so the result only
        /// differs from pi.Un for the placeholder.
        /// </summary>
        private String GetUnitType(ParmItem pi)
        {
            string unitname = pi.Un;
            try
            {
                // With an empty Ph there is no unit list to consult, so pi.Un is returned
                // unchanged.
                if (pi.Ph != String.Empty)
                {
                    UnitTypes unims = parmEditor.Parms.LoadUnitTypes(pi.Ph);
                    foreach (var un in unims.Units)
                    {
                        if (pi.Un == un.Value)
                        {
                            if (pi.Un == "UnPhDefault")
                            {
                                unitname = unims.DefaultUnit;
                            }
                            else
                            {
                                unitname = un.Value;
                            }
                            break;
                        }
                    }
                }
            }
            catch (Exception X)
            {
                Utils.Utils.WriteException(X);
            }
            return unitname;
        }

        // END UNITS //////////////////////////////////////////////////////////////////////////////////////////////

        // COMM ###################################################################################################
        private void TwinCommCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Each combo item's Tag holds a DictionaryEntry. Its Key is the ECommModes value,
                // and its Value is either the port number as an int or, for Modbus modes, a
                // Tuple<int, int> of port and Modbus instance number.
                DictionaryEntry de = new DictionaryEntry();
                if (e.AddedItems.Count > 0)
                {
                    de = ((DictionaryEntry)((ComboBoxItem)e.AddedItems[0]).Tag);
                }
                // The previously selected mode is switched off first. Only CPU3Link and the three
                // U_DATA modes have a mode parameter that is set to its off value here; other
                // modes are not reset in this step.
                if (e.RemovedItems.Count > 0)
                {
                    DictionaryEntry oldde = new DictionaryEntry();
                    oldde = (DictionaryEntry)((ComboBoxItem)e.RemovedItems[0]).Tag;
                    switch ((ECommModes)(oldde.Key))
                    {
                        case ECommModes.CPU3Link:
                            TurnOfMode("MeasAppl/Parameter/TwinSonic/Mode", "TWINSONIC_MODE_T_TWINSONIC_OFF_LR");
                            break;

                        // All three U_DATA modes share one U_DATAMode parameter, so leaving any of
                        // them writes the same off value.
                        case ECommModes.UDataEngineering:
                            TurnOfMode("MeasAppl/Parameter/U_DATA/U_DATAMode", "U_DATA_MODE_T_U_DATA_OFF_LR");
                            break;

                        case ECommModes.UDataExtended:
                            TurnOfMode("MeasAppl/Parameter/U_DATA/U_DATAMode", "U_DATA_MODE_T_U_DATA_OFF_LR");
                            break;

                        case ECommModes.UDataS4Emulation:
                            TurnOfMode("MeasAppl/Parameter/U_DATA/U_DATAMode", "U_DATA_MODE_T_U_DATA_OFF_LR");
                            break;
                    }
                }

                // Dispatch on the new mode. Each listed branch first clears whatever currently
                // points at the port; Unassigned stops there, while the others point their own
                // parameters at it.
                switch ((ECommModes)(de.Key))
                {
                    case ECommModes.Unassigned:
                        TurnOffCommChanges((int)(de.Value));
                        break;

                    case ECommModes.UDataExtended:
                        TurnOnUDataChanges((int)(de.Value), ECommModes.UDataExtended);
                        break;

                    case ECommModes.UDataS4Emulation:
                        TurnOnUDataChanges((int)(de.Value), ECommModes.UDataS4Emulation);
                        break;

                    case ECommModes.UDataEngineering:
                        TurnOnUDataChanges((int)(de.Value), ECommModes.UDataEngineering);
                        break;

                    case ECommModes.ModbusMaster:
                        TurnOnModBusChanges(de.Value, ECommModes.ModbusMaster);
                        break;

                    case ECommModes.ModbusSlave:
                        TurnOnModBusChanges(de.Value, ECommModes.ModbusSlave);
                        break;

                    case ECommModes.CPU3Link:
                        TurnOnCPU3Link((int)(de.Value), ECommModes.CPU3Link);
                        break;

                }
                // Modbus entries carry a Tuple, so the port is Item1 there; for example, a Modbus
                // entry of (2, 1) gives port 2.
                int portnr = de.Value is Tuple<int, int> portTuple ? portTuple.Item1 : (int)(de.Value);
                // A change on one port rebuilds the other port's controls, because a mode such as
                // U_DATA has a single ComPort parameter that may just have moved. Port 2 runs
                // InitCom1 and port 1 runs InitCom2, and InitTwinSonic runs in both cases; any
                // other port number refreshes nothing.
                if (portnr == 2)
                {
                    this.InitCom1();
                    this.InitTwinSonic();
                }
                if (portnr == 1)
                {
                    this.InitCom2();
                    this.InitTwinSonic();
                }
            }
            catch (Exception X)
            {
                Utils.Utils.WriteException(X);
            }
        }

        private void CommCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Same dispatch as TwinCommCombo_SelectionChanged, but without switching off the
                // previous mode and without a CPU3Link case. Here the port is read from de.Value
                // with a plain int cast.
                DictionaryEntry de = new DictionaryEntry();
                if (e.AddedItems.Count > 0)
                {
                    de = ((DictionaryEntry)((ComboBoxItem)e.AddedItems[0]).Tag);
                }
                switch ((ECommModes)(de.Key))
                {
                    case ECommModes.Unassigned:
                        TurnOffCommChanges((int)(de.Value));
                        break;

                    case ECommModes.UDataExtended:
                        TurnOnUDataChanges((int)(de.Value), ECommModes.UDataExtended);
                        break;

                    case ECommModes.UDataS4Emulation:
                        TurnOnUDataChanges((int)(de.Value), ECommModes.UDataS4Emulation);
                        break;

                    case ECommModes.UDataEngineering:
                        TurnOnUDataChanges((int)(de.Value), ECommModes.UDataEngineering);
                        break;

                    case ECommModes.ModbusMaster:
                        TurnOnModBusChanges(de.Value, ECommModes.ModbusMaster);
                        break;

                    case ECommModes.ModbusSlave:
                        TurnOnModBusChanges(de.Value, ECommModes.ModbusSlave);
                        break;
                }

                if ((int)(de.Value) == 2)
                {
                    this.InitCom1();
                    this.InitTwinSonic();
                }
                if ((int)(de.Value) == 1)
                {
                    this.InitCom2();
                    this.InitTwinSonic();
                }
            }
            catch (Exception X)
            {
                Utils.Utils.WriteException(X);
            }
        }

        private void TurnOnUDataChanges(int port, ECommModes currentMode)
        {
            try
            {
                // Clearing the port first ensures that no other assignment, such as a Modbus or
                // TwinSonic port, still points at the port this U_DATA mode is about to take.
                this.TurnOffCommChanges(port);

                // The port's own communication parameter, for example
                // "MeasAppl/Communication/ComPort1" for port 1, looked up for instance I01.
                string config0portPath = "MeasAppl/Communication/ComPort" + port;
                ParmItem pi = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.Utils.ConvertParNameToTagName(config0portPath, "I01")];
                if (pi != null)
                {
                    this.RemoveFromOParmEditor(pi);
                    // The first result of the parameter's physical class whose PathName contains
                    // the port number becomes its Dr. The match is a plain substring test, so for
                    // port 1 any path containing "1" qualifies and list order decides.
                    foreach (var item in this.GetResultItemsFromParmItem(pi))
                    {
                        if (item.PathName.Contains(port.ToString()))
                        {
                            pi.Dr = item.PathName;
                            break;
                        }
                    }
                    this.AddToParmEditorToSave(pi);
                }

                // The U_DATA block's own ComPort parameter is pointed at the same port in the same
                // way.
                ParmItem udataportpi = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.Utils.ConvertParNameToTagName("MeasAppl/Parameter/U_DATA/ComPort", "I01")];
                if (udataportpi != null)
                {
                    this.RemoveFromOParmEditor(udataportpi);
                    foreach (var item in this.GetResultItemsFromParmItem(udataportpi))
                    {
                        if (item.PathName.Contains(port.ToString()))
                        {
                            udataportpi.Dr = item.PathName;
                            break;
                        }
                    }
                    this.AddToParmEditorToSave(udataportpi);
                }

                ParmItem udatamodepi = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.Utils.ConvertParNameToTagName("MeasAppl/Parameter/U_DATA/U_DATAMode", "I01")];
                if (udatamodepi != null)
                {
                    this.RemoveFromOParmEditor(udatamodepi);
                    // The mode parameter gets the value string for the chosen variant; any other
                    // currentMode leaves Val as it was but still re-lists the item for saving.
                    switch (currentMode)
                    {
                        case ECommModes.UDataExtended:
                            {
                                var sa = "U_DATA_MODE_T_U_XDATA_LR";
                                udatamodepi.Val = sa;
                                break;
                            }
                        case ECommModes.UDataS4Emulation:
                            {
                                var sa = "U_DATA_MODE_T_U_DATA_EMU_LR";
                                udatamodepi.Val = sa;
                                break;
                            }
                        case ECommModes.UDataEngineering:
                            {
                                var sa = "U_DATA_MODE_T_U_DATA_ENG_LR";
                                udatamodepi.Val = sa;
                                break;
                            }
                    }

                    this.AddToParmEditorToSave(udatamodepi);
                }
            }
            catch (Exception X)
            {
                Utils.Utils.WriteException(X);
            }
        }

        /// <summary>
        /// First half of the edit pattern: takes the item and its file path out of the editor's
        /// lists before the caller changes it. Callers pair it with AddToParmEditorToSave.
        /// </summary>
        private void RemoveFromOParmEditor(ParmItem parmtoremove)
        {
            parmEditor.Items.Remove(parmtoremove);
            parmEditor.FilesEdited.Remove(parmtoremove.ParPath);
        }

        /// <summary>
        /// Second half of the edit pattern: passes the item to Parms and lists it and its file for
        /// saving. The Contains check keeps Items to one entry even when no matching remove ran.
        /// FilesEdited has no such check, so it depends on RemoveFromOParmEditor having run first.
        /// </summary>
        private void AddToParmEditorToSave(ParmItem parmtosave)
        {
            parmEditor.Parms.AddToParmItems(parmtosave);
            if (parmEditor.Items.Contains(parmtosave))
            {
                parmEditor.Items.Remove(parmtosave);
            }
            parmEditor.Items.Add(parmtosave);
            parmEditor.FilesEdited.Add(parmtosave.ParPath);
        }

        private void TurnOnCPU3Link(int port, ECommModes twinsonicmode)
        {
            try
            {
                // Same order as the U_DATA case. The port is cleared, the TwinSonic ComPort is
                // pointed at the first result containing the port number, and the TwinSonic Mode
                // is set to its RS232 value.
                this.TurnOffCommChanges(port);
                ParmItem twcompi = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.Utils.ConvertParNameToTagName("MeasAppl/Parameter/TwinSonic/ComPort", "I01")];
                if (twcompi != null)
                {
                    this.RemoveFromOParmEditor(twcompi);
                    foreach (var item in this.GetResultItemsFromParmItem(twcompi))
                    {
                        if (item.PathName.Contains(port.ToString()))
                        {
                            twcompi.Dr = item.PathName;
                            break;
                        }
                    }

                    this.AddToParmEditorToSave(twcompi);
                }
                ParmItem udatamodepi = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.Utils.ConvertParNameToTagName("MeasAppl/Parameter/TwinSonic/Mode", "I01")];
                if (udatamodepi != null)
                {
                    this.RemoveFromOParmEditor(udatamodepi);
                    var sa = "TWINSONIC_MODE_T_TWINSONIC_RS232_LR";
                    udatamodepi.Val = sa;
                    this.AddToParmEditorToSave(udatamodepi);
                }
            }
            catch (Exception X)
            {
                Utils.Utils.WriteException(X);
            }
        }

        private void TurnOnModBusChanges(Object port, ECommModes modbudmode)
        {
            try
            {
                // Only a Tuple<int, int> of port and Modbus instance is handled; any other port
                // object makes the method do nothing, not even clear the port.
                var com = port as Tuple<int, int>;
                if (com != null)
                {
                    var portnr = com.Item1;
                    var ionr = com.Item2;

                    string config0portPath;
                    string iostring;
                    // The instance number is turned into the instance string used as the io part
                    // of tag names, in place of the fixed "I01" that the other modes use.
                    iostring = PathParsing.GetI0String(com.Item2);

                    this.TurnOffCommChanges(portnr);

                    // Master uses the ACT/SERM branch of the Modbus tree and slave uses the
                    // PSV/SERS branch; any other mode falls back to the slave path.
                    switch (modbudmode)
                    {
                        case ECommModes.ModbusMaster:
                            {
                                config0portPath = "Modbus/cmode/ACT/mode/SERM/port";
                                break;
                            }
                        case ECommModes.ModbusSlave:
                            {
                                config0portPath = "Modbus/cmode/PSV/mode/SERS/port";
                                break;
                            }
                        default:
                            config0portPath = "Modbus/cmode/PSV/mode/SERS/port";
                            break;
                    }

                    var pi = parmEditor.Parms.GetParmItemByXPath(config0portPath, false, false, iostring);
                    // An existing port parameter needs no preparation. Otherwise the Modbus block
                    // is created if the tree has none, and the choice nodes along the path are
                    // switched on so the parameter comes to exist.
                    if (pi != null && pi.Name != "NOTFOUND")
                    {
                    }
                    else
                    {
                        bool hasModbus = false;
                        // Any top-level node whose XPath contains "Modbus" counts, whatever
                        // instance it belongs to, so no block is added once one exists.
                        foreach (ParmTreeItem item in parmEditor.Parms.Root.Children)
                        {
                            if (item.XPath.Contains("Modbus"))
                            {
                                hasModbus = true;
                            }
                        }

                        if (!hasModbus)
                        {
                            // A missing Modbus block is added from the meter's configuration
                            // folder as instance "1", using the .par file under I01 and the .def
                            // file beside it.
                            string modbusparfile = Utils.Utils.GetDevicesMeterConfigurationFolder(Meter.Name) + @"\AFB\Modbus\I01\Modbus.par";
                            string modbusdeffile = Utils.Utils.GetDevicesMeterConfigurationFolder(Meter.Name) + @"\AFB\Modbus\Modbus.def";
                            Utils.Utils.AddAFB("Modbus", "1", Meter.Name, parmEditor.Parms, parmEditor.FilesEdited, modbusparfile, modbusdeffile);
                        }

                        parmEditor.DoUpload = true;


                        AddPartsTillEnd(config0portPath, iostring);
                    }

                    // Looked up again by tag name, because the first lookup may have returned
                    // nothing or a NOTFOUND item before the nodes were added.
                    pi = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.Utils.ConvertParNameToTagName(config0portPath, iostring)];

                    if (pi != null)
                    {
                        RemoveFromOParmEditor(pi);
                        foreach (var item in this.GetResultItemsFromParmItem(pi))
                        {
                            // Here the match is "COM" plus the port number, so port 2 selects the
                            // first result containing "COM2".
                            if (item.PathName.Contains("COM" + portnr.ToString()))
                            {
                                pi.Dr = item.PathName;
                                break;
                            }
                        }
                        this.AddToParmEditorToSave(pi);
                    }
                }
            }
            catch (Exception X)
            {
                Utils.Utils.WriteException(X);
            }
        }

        private void AddPartsTillEnd(string modbuspath, string io = "I01")
        {
            try
            {
                // The path needs at least two segments. The first two, such as "Modbus/cmode",
                // name the starting tree item, and the last segment is the parameter itself, so
                // only the segments in between are walked.
                string[] parts = modbuspath.Split(new char[]
                             {
                    '/'
                             });
                string xpath = parts[0] + @"/" + parts[1];
                ParmTreeItem currenttreeitem = (ParmTreeItem)parmEditor.Parms.Listofparmtreeitems[Utils.Utils.ConvertParNameToTagName(xpath, io)];

                // For "Modbus/cmode/ACT/mode/SERM/port" the loop visits "Modbus/cmode/ACT", then
                // ".../ACT/mode", then ".../ACT/mode/SERM"; i = 5 is the last segment and is
                // skipped.
                for (int i = 2; i < parts.Length; i++)
                {
                    if (i != parts.Length - 1)
                    {
                        xpath += @"/" + parts[i];
                        var res = parmEditor.Parms.GetParmTreeItemByXPath(xpath, true, io);
                        // A NOTFOUND result means the node is not active yet. It is searched for
                        // among the current item's children and then its choice items, switched on
                        // through AddRemoveParmEditorNodes, and becomes the base for the next
                        // segment.
                        if (res.Name == "NOTFOUND")
                        {
                            foreach (var ch in currenttreeitem.Children)
                            {
                                if (((ParmTreeItem)ch).XPath == xpath)
                                {
                                    currenttreeitem = (ParmTreeItem)ch;
                                    AddRemoveParmEditorNodes((ParmTreeItem)ch);
                                    break;
                                }
                            }

                            // This loop runs on currenttreeitem as the children loop above may
                            // have replaced it.
                            foreach (var ch in currenttreeitem.ChoiceItems)
                            {
                                if (ch.XPath == xpath)
                                {
                                    currenttreeitem = ch;
                                    AddRemoveParmEditorNodes(ch);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // An active node is simply stepped into.
                            currenttreeitem = res;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.Utils.WriteException(ex);
            }
        }

        private void AddRemoveParmEditorNodes(ParmTreeItem pti)
        {
            this.parmEditor.FilesEdited.Remove(pti.ParPath);
            // Removing the nodes before adding them keeps the editor from holding them twice if
            // they were already present.
            this.parmEditor.RemoveTreeNodes(pti);
            this.parmEditor.AddTreeNodes(pti);
            // Records this node's Name as the parent's chosen value; the choice combo handler uses
            // Lr for the same field.
            pti.Parent.DefaultValue = pti.Name;
            this.parmEditor.FilesEdited.Add(pti.ParPath);
            this.parmEditor.AddItemsToSave(pti);
            this.parmEditor.DoUpload = true;
        }

        private void TurnOfMode(string pipath, string offstring)
        {
            try
            {
                // Sets the I01 mode parameter to the given off value and re-lists it for saving; a
                // missing parameter is skipped.
                ParmItem modepi = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.Utils.ConvertParNameToTagName(pipath, "I01")];
                if (modepi != null)
                {
                    RemoveFromOParmEditor(modepi);
                    modepi.Val = offstring;
                    AddToParmEditorToSave(modepi);
                }
            }
            catch (Exception X)
            {
                Utils.Utils.WriteException(X);
            }
        }

        private void TurnOffCommChanges(int port)
        {
            try
            {
                // Clears Dr on every known parameter that points at the port, so the port can be
                // given to a new mode. The two ComPort parameters and the U_DATA port are matched
                // on ".COMn." with dots on both sides, so port 1 does not match ".COM12.".
                ParmItem pi = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.Utils.ConvertParNameToTagName("MeasAppl/Communication/ComPort1", "I01")];
                if (pi != null && (pi.Dr.Contains(".COM" + port.ToString() + ".")))
                {
                    this.RemoveFromOParmEditor(pi);
                    pi.Dr = String.Empty;
                    this.AddToParmEditorToSave(pi);
                }

                ParmItem pi2 = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.Utils.ConvertParNameToTagName("MeasAppl/Communication/ComPort2", "I01")];
                if (pi2 != null && (pi2.Dr.Contains(".COM" + port.ToString() + ".")))
                {
                    this.RemoveFromOParmEditor(pi2);
                    pi2.Dr = String.Empty;
                    this.AddToParmEditorToSave(pi2);
                }

                ParmItem pi3 = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.Utils.ConvertParNameToTagName("MeasAppl/Parameter/U_DATA/ComPort", "I01")];
                if (pi3 != null && (pi3.Dr.Contains(".COM" + port.ToString() + ".")))
                {
                    this.RemoveFromOParmEditor(pi3);
                    pi3.Dr = String.Empty;
                    this.AddToParmEditorToSave(pi3);
                }

                // Both the slave and the master port parameter are checked for every Modbus
                // instance from 1 to the AFB count; with no Modbus block the loop does not run.
                int modbusi = parmEditor.Parms.AFBCountByName("Modbus");

                for (int i = 1; i <= modbusi; i++)
                {
                    var iost = PathParsing.GetI0String(i);
                    ParmItem pi4 = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.Utils.ConvertParNameToTagName("Modbus/cmode/PSV/mode/SERS/port", iost)];
                    // These checks and the TwinSonic check below match "COM" plus the port without
                    // dots, so port 1 also matches a path containing "COM12".
                    if (pi4 != null && pi4.Name != "NOTFOUND" && (pi4.Dr.Contains("COM" + port.ToString())))
                    {
                        this.RemoveFromOParmEditor(pi4);
                        pi4.Dr = String.Empty;
                        this.parmEditor.Parms.AddToParmItems(pi4);
                        this.AddToParmEditorToSave(pi4);
                    }

                    ParmItem pi5 = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.Utils.ConvertParNameToTagName("Modbus/cmode/ACT/mode/SERM/port", iost)];
                    if (pi5 != null && pi5.Name != "NOTFOUND" && (pi5.Dr.Contains("COM" + port.ToString())))
                    {
                        this.RemoveFromOParmEditor(pi5);
                        pi5.Dr = String.Empty;
                        this.parmEditor.Parms.AddToParmItems(pi5);
                        this.AddToParmEditorToSave(pi5);
                    }
                }

                ParmItem pi6 = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.Utils.ConvertParNameToTagName("MeasAppl/Parameter/TwinSonic/ComPort", "I01")];
                if (pi6 != null && pi6.Name != "NOTFOUND" && (pi6.Dr.Contains("COM" + port.ToString())))
                {
                    this.RemoveFromOParmEditor(pi6);
                    pi6.Dr = String.Empty;
                    this.AddToParmEditorToSave(pi6);
                }
            }
            catch (Exception X)
            {
                Utils.Utils.WriteException(X);
            }
        }

        private IEnumerable<ResultItem> GetResultItemsFromParmItem(ParmItem pi)
        {
            List<ResultItem> resultPh;
            // The physical class that selects the candidate results comes from the Val of a linked
            // I01 parameter when LinkXPath is set. Otherwise it comes from the item's own Ph, or
            // "None" when Ph is null.
            if (pi.LinkXPath != String.Empty)
            {
                ParmItem pi2 = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.Utils.ConvertParNameToTagName(pi.LinkXPath, "I01")];
                resultPh = parmEditor.Parms.GetResultsByPh(pi2.Val);
            }
            else if (pi.Ph != null)
            {
                resultPh = parmEditor.Parms.GetResultsByPh(pi.Ph);
            }
            else
            {
                resultPh = parmEditor.Parms.GetResultsByPh("None");
            }

            return resultPh;
        }

        // END COMM //////////////////////////////////////////////////////////////////////////

        // CHOICE ITEM ################################################################################################################
        private void IOOnOffCombo1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // DoUpload is set before anything else, so even a failed change leaves the editor
                // flagged for upload.
                parmEditor.DoUpload = true;
                // The nodes of the deselected choice are taken out of the editor first.
                if (e.RemovedItems.Count > 0)
                {
                    if (e.RemovedItems[0] is ParmTreeItem onchoiceitem)
                    {
                        parmEditor.RemoveTreeNodes(onchoiceitem);
                    }
                }
                if (e.AddedItems.Count > 0)
                {
                    // oldchoiceitem holds the newly selected choice. Its nodes are removed and
                    // added again so they appear once, and are then queued for saving.
                    if (e.AddedItems[0] is ParmTreeItem oldchoiceitem)
                    {
                        parmEditor.RemoveTreeNodes(oldchoiceitem);
                        parmEditor.AddTreeNodes(oldchoiceitem);
                        parmEditor.AddItemsToSave(oldchoiceitem);

                        // Each sub-choice of the new choice that has no selection yet (empty
                        // DefaultValue) gets its options with Usage "OFF" added, compared
                        // regardless of case. If the option's parent is missing from its
                        // grandparent's children, it is attached there and registered.
                        foreach (var offchoiceitem in oldchoiceitem.ChoiceItems)
                        {
                            foreach (var offparmitem in offchoiceitem.ChoiceItems)
                            {
                                if (offchoiceitem.DefaultValue == string.Empty && offparmitem != null && offparmitem.Usage != null && offparmitem.Usage.ToUpper() == "OFF")
                                {
                                    parmEditor.AddTreeNodes(offparmitem);
                                    if (!offparmitem.Parent.Parent.Children.Contains(offparmitem.Parent))
                                    {
                                        offparmitem.Parent.Parent.Children.Add(offparmitem.Parent);
                                        parmEditor.Parms.AddToParmTreeItems(offparmitem);
                                    }
                                }
                            }
                        }

                        // The parent records the selection as the Lr value of the new choice.
                        oldchoiceitem.Parent.DefaultValue = oldchoiceitem.Lr;

                        string pathname = Utils.Utils.ConvertParNameToTagName(oldchoiceitem.Parent.ParXPath, oldchoiceitem.Parent.ParPath);
                        // If Listofparmtreeitems holds an entry under the parent's tag name with a
                        // different DefaultValue, that entry is replaced by this parent so later
                        // lookups see the new selection.
                        if (parmEditor.Parms.Listofparmtreeitems.ContainsKey(pathname))
                        {
                            ParmTreeItem pti2 = (ParmTreeItem)parmEditor.Parms.Listofparmtreeitems[pathname];
                            if (pti2 != null)
                            {
                                if (oldchoiceitem.Parent.DefaultValue != pti2.DefaultValue)
                                {
                                    parmEditor.Parms.Listofparmtreeitems.Remove(pathname);
                                    parmEditor.Parms.Listofparmtreeitems.Add(pathname, oldchoiceitem.Parent);
                                }
                            }
                        }

                        if (e.RemovedItems.Count > 0)
                        {
                            if (e.RemovedItems[0] is ParmTreeItem oldchoiceitem2)
                            {
                                // The deselected and newly selected choices are passed together to
                                // RemoveOldTagsToSave.
                                this.RemoveOldTagsToSave(oldchoiceitem2, oldchoiceitem);
                            }
                        }

                        // The combo and the tree item in its Tag are coloured as changed.
                        if (sender is ComboBox cb)
                        {
                            if (cb.Tag is ParmTreeItem pti)
                            {
                                pti.FontColor = Utils.Utils.changedBrush;
                                cb.Foreground = Utils.Utils.changedBrush;
                            }
                        }

                        this.UpdateMeterWindow(Meter.Name);
                        parmEditor.FilesEdited.Remove(oldchoiceitem.ParPath);
                        parmEditor.FilesEdited.Add(oldchoiceitem.ParPath);
                        parmEditor.Parms.LoadLiveValuesFromDefFile(oldchoiceitem);

                        // InitIO runs with DontSave false so Event_SelectionChanged ignores the
                        // unit selections it causes, and ValidateTagsToSave runs only after the
                        // rebuild.
                        DontSave = false;
                        InitIO();
                        DontSave = true;

                        this.ValidateTagsToSave(oldchoiceitem);

                    }
                }
            }
            catch (Exception X)
            {
                Utils.Utils.WriteException(X);
                // DontSave is raised again here, so a failure inside InitIO does not leave
                // Event_SelectionChanged switched off.
                DontSave = true;
            }
        }

        // END CHOICE ITEM #######################################################################################################

        // OUTPUT VALUES ########################################################################################################################
        private void IOOutputValueComboPh_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // No DontSave check here. Every selection change first removes the item from Items
                // and FilesEdited, and only a non-null selection puts it back, so clearing the
                // selection leaves the item unlisted.
                parmEditor.Items.Remove(((ParmItem)((ComboBox)sender).Tag));
                parmEditor.FilesEdited.Remove(((ParmItem)((ComboBox)sender).Tag).ParPath);
                // The PathName of the chosen ResultItem becomes the item's Dr, the same field the
                // comm mode code writes.
                if (((ComboBox)sender).SelectedItem != null)
                {
                    ((ParmItem)((ComboBox)sender).Tag).Dr = ((ResultItem)((ComboBox)sender).SelectedItem).PathName;
                    parmEditor.FilesEdited.Add(((ParmItem)((ComboBox)sender).Tag).ParPath);
                    parmEditor.Items.Add(((ParmItem)((ComboBox)sender).Tag));
                    // Queued under the tag name with "$Dr" appended, unlike the "$Val" key used
                    // for physical class changes.
                    TagNameValue tstv = new TagNameValue(Utils.Utils.ConvertParNameToTagName(((ParmItem)((ComboBox)sender).Tag).ParXPath, ((ParmItem)((ComboBox)sender).Tag).ParPath) + "$Dr", ((ParmItem)((ComboBox)sender).Tag).Dr);
                    ((ParmItem)((ComboBox)sender).Tag).FontColor = Utils.Utils.changedBrush;
                    ((ComboBox)sender).Foreground = Utils.Utils.changedBrush;
                    this.UpdateMeterWindow(Meter.Name);
                    Utils.Utils.AddToTagNamesToSave(tstv, tagNamesToSave);
                }
            }
            catch (Exception X)
            {
                Utils.Utils.WriteException(X);
            }
        }

        // END OUTPUT VALUES #######################################################################
    }
}
