using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.IO;
using System.Windows;
using System.Net.Sockets;
using System.Net;
using System.Linq;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Text.RegularExpressions;
using System.Data;

using System.Xml;
using System.Text;

namespace PrireRia.Utils
{


    /// <summary>
    /// This class is full of useful functions to reference within all projects
    /// </summary>
    public class Utils
    {

        #region NewLocks
        public static object LogLock = new object();
        #endregion

        #region Brushes
        /// <summary>
        /// Brush for unchanged values
        /// </summary>
        public static Brush defaultBrush = new BrushConverter().ConvertFromString("#FF373B3E") as SolidColorBrush;

        /// <summary>
        /// Brush for changed values
        /// </summary>
        public static Brush changedBrush = new BrushConverter().ConvertFromString("#FF00B2EE") as SolidColorBrush;

        /// <summary>
        /// Brush for requiring restart after save
        /// </summary>
        public static Brush restartBrush = new BrushConverter().ConvertFromString("#7D26CD") as SolidColorBrush;

        /// <summary>
        /// Brush for removed DR boards
        /// </summary>
        public static Brush removedDRBrush = new BrushConverter().ConvertFromString("#B0171F") as SolidColorBrush;
        #endregion

        #region Properties
        


        /// <summary>
        /// Common application data folder
        /// </summary>
        public static readonly string COMMON_APPLICATION_FILES = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Midafen\\SonicExplorer");

        /// <summary>
        /// Parame static Strings for comparisons to changing values
        /// </summary>
        public static readonly string PressureAbsolute = "ABSOLUTE";
        public static readonly string PressurePhAbsolutePressure = "PhAbsPress";
        public static readonly string PressurePhGaugePressure = "PhRelPress";
        public static readonly string PressureGauge = "GAUGE";
        public static readonly string PressureBar = "BAR";
        public static readonly string PressureMPa = "MPA";
        
        public static readonly string InstrumentTypePath = "MeasAppl/Parameter/General/InstrumentType";
        public static readonly string SimulatorPath = "MeasAppl/Parameter/Simulator/SimulatorMode";
        public static readonly string PairedPathPath = "MeasAppl/Parameter/PathPairs/PathsPaired/PathsPaired_x";
        public static readonly string PairedPathParent = "MeasAppl/Parameter/PathPairs/PathsPaired";
        public static readonly string WeightingFactorPath = "MeasAppl/Parameter/CalParameter/WFactors/Wf_x";
        public static readonly string UnitsUS = "US";
        public static readonly string UnitsMetric = "METRIC";
        #endregion

        /// <summary>
        /// Culture
        /// </summary>
        public static string Culture;

        public static bool ChangedFolder = false;

        #region Logging and Time
        public static CultureInfo Info;

        public static string DecimalSeperator;

        public static string CommaSeperator;

        public static ulong IssTagDataSequence = 0;
        public static ulong MeterManagerDataSequence = 0;
        public static ulong DataLoggingDataSequence = 0;
        #endregion


        /// <summary>
        /// Makes sure that a certain directory exists.  It checks for the last slash
        /// </summary>
        /// <param name="path">path to make sure exists</param>
        public static bool EnsureDirectoryExists(string path)
        {
            bool success = true;
            try
            {

                if (!Directory.Exists(path))
                {
                    if (path[path.Length - 1] == '\\')
                    {
                        path = path.Substring(0, path.Length - 1);
                    }
                    Directory.CreateDirectory(path);
                }
            }
            catch
            {
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Appends a source file to the end of the destination file.  This works for large files
        /// </summary>
        /// <param name="stringDestPath"></param>
        /// <param name="stringSourcePath"></param>
        public static void AppendFiles(string stringDestPath, string stringSourcePath)
        {

            FileStream fsDestFile;
            fsDestFile = new FileStream(stringDestPath, FileMode.Open, FileAccess.Write);
            FileStream fsSourceFile = null;
            try
            {
                fsSourceFile = new FileStream(stringSourcePath, FileMode.Open, FileAccess.Read);

                // Append Source File to end of Dest File
                fsDestFile.Seek(0, SeekOrigin.End);

                byte[] buffer = new byte[4096];
                while (fsSourceFile.Position < fsSourceFile.Length)
                {
                    int count = fsSourceFile.Read(buffer, 0,
                    (int)Math.Min(buffer.Length, fsSourceFile.Length - fsSourceFile.Position));
                    fsDestFile.Write(buffer, 0, count);
                }
            }
            finally
            {
                fsDestFile.Close();
                if (fsSourceFile != null)
                {
                    fsSourceFile.Close();
                }
            }
        }


        public static bool SharedParameterEnabled(object value)
        {
            bool islocal = false;
            PrireRia.Parm.ParmItem pi = value as PrireRia.Parm.ParmItem;
            if (pi != null)
            {
                if (pi.Enabled)
                {
                    islocal = true;

                    if (pi.SharedParameter)
                    {
                        if ((!pi.ParPath.Contains("/I01/")) && (!pi.ParPath.Contains("\\I01\\")) && (!pi.XPath.Contains("PathLength")) && (!pi.XPath.Contains("PathAngle")) && (!pi.XPath.Contains("ReceiveDelay")))
                        {
                            islocal = false;
                        }
                    }
                    
                }
            }
            return islocal;
        }

        /// <summary>
        /// This checks to see if a file is already opened. 
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static bool WaitForFileClosed(string fileName, int waitTime)
        {
            DateTime start = DateTime.Now;
            while ((IsFileOpen(fileName)) && ((DateTime.Now - start).TotalMilliseconds <= waitTime))
            {
                System.Threading.Thread.CurrentThread.Join(250);
            }
            return !(IsFileOpen(fileName));
        }

        /// <summary>
        /// This will take the drop down combobox and look for the index of the ComboboxItem (cbi)
        /// </summary>
        /// <param name="cb">Dropdowncombobox to look in</param>
        /// <param name="cbi">combobox item to find</param>
        /// <returns>Returns index of the combobox item</returns>
        public static int GetIndexOfComboBox(ComboBox cb, ComboBoxItem cbi)
        {
            //Initialize 
            int ti = -1;
            //Loop through items and add one to the counter until combobox item matches
            for (int i = 0; i < cb.Items.Count; i++)
            {
                //When found, break and return the counter
                if (cb.Items[i] == cbi)
                {
                    ti = i;
                    break;
                }
            }
            return ti;
        }

        /// <summary>
        /// Adds the tagname to the list, replacing an existing entry with the same name
        /// </summary>
        /// <param name="tnv">tag value</param>
        /// <param name="tagstosaveto">list to add to</param>
        public static void AddToTagNamesToSave(PrireRia.Parm.TagNameValue tnv, List<PrireRia.Parm.TagNameValue> tagstosaveto)
        {
            try
            {
                foreach (PrireRia.Parm.TagNameValue t in tagstosaveto)
                {
                    if (tnv.TagName == t.TagName)
                    {
                        tagstosaveto.Remove(t);
                        break;
                    }
                }
                tagstosaveto.Add(tnv);
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
        }

        /// <summary>
        /// gets the pressure unit name specified in preferences
        /// </summary>
        /// <param name="meter">meter</param>
        /// <returns></returns>
        public static string GetPressureUnitName(PrireRia.Meters.Meter meter)
        {
            string ret = string.Empty;
            // now set the units correctly
            switch (meter.Units)
            {
                case "US":
                    if (meter.Preferences.PressureType == PrireRia.Utils.Utils.PressureGauge)
                    {
                        ret = "Psig";
                    }
                    else
                    {
                        ret = "Psia";
                    }
                    break;
                case "METRIC":
                    if (meter.Preferences.PressureType == PrireRia.Utils.Utils.PressureGauge)
                    {
                        switch (meter.Preferences.MetricPressureUnits)
                        {
                            case "BAR":
                                ret = "bar-g";
                                break;
                            case "MPA":
                                ret = "MPa-g";
                                break;
                        }
                    }
                    else
                    {
                        switch (meter.Preferences.MetricPressureUnits)
                        {
                            case "BAR":
                                ret = "bar-a";
                                break;
                            case "MPA":
                                ret = "MPa";
                                break;
                        }
                    }
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Gets the folder that contains the items for current device
        /// </summary>
        /// <param name="metername"></param>
        /// <returns></returns>
        public static string GetDevicesMeterFolder(string metername = "")
        {
            string devicesgeneralpath = COMMON_APPLICATION_FILES + "\\Devices";
            if (metername != string.Empty)
            {
                devicesgeneralpath = devicesgeneralpath + "\\" + metername;
            }
            else
            {
                devicesgeneralpath += "\\Global";
            }
            return devicesgeneralpath;
        }

        /// <summary>
        /// Gets the folder that contains the items for current device
        /// </summary>
        /// <param name="metername"></param>
        /// <returns></returns>
        public static string GetDevicesMeterConfigurationFolder(string metername = "")
        {
            string devicesgeneralpath = COMMON_APPLICATION_FILES + "\\Devices";
            if (metername != string.Empty)
            {
                devicesgeneralpath = devicesgeneralpath + "\\" + metername + "\\Configuration";
            }
            else
            {
                devicesgeneralpath += "\\Global\\Configuration";
            }
            return devicesgeneralpath;
        }

        /// <summary>
        /// get current documents folder regardless of user
        /// </summary>
        /// <returns></returns>
        public static string GetMyDocumentsLocation()
        {
            string ret = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            if (!ChangedFolder)
            {
                ///Get the user's My Documents folder from the registry
                object o = Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders", "Personal", null);
                if (o != null)
                    ret = o.ToString();
            }
            else
            {
                ///Get the user's Device folder (location depends on 32 or 64 bit system)
                object o = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Midafen", "MidafenFolderPath", null);
                if ((o != null && (string)o != string.Empty) && Directory.Exists(o.ToString()))
                    ret = o.ToString();
                else
                {
                    ///Get the user's My Documents folder from the registry
                    o = Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders", "Personal", null);
                    if (o != null)
                        ret = o.ToString();
                }
                
            }
            
            return ret;
        }

        #region AddPath
        public static bool IsPortInUse(int port)
        {
            bool ret = false;
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.IP);
            try
            {
                socket.Bind(new IPEndPoint(IPAddress.Any, port));
                socket.Close();
            }
            catch (SocketException ex)
            {
                socket.Close();
                if (ex.ErrorCode == 10048)
                {
                    ret = true;
                }
            }
            return ret;
        }

        public static bool IsPortInUse(IPAddress address, int port)
        {
            bool ret = false;
            Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                s.Bind(new IPEndPoint(address, port));
                s.Close();
            }
            catch (Exception)
            {
                s.Close();
                ret = true;
            }
            return ret;
        }

        public static bool IsPortInUse(string address, int port)
        {
            IPAddress ipaddress = IPAddress.Parse(address);
            return IsPortInUse(ipaddress, port);
        }
        #endregion

        #region SaveTag
        /// <summary>
        /// Saves the tag
        /// </summary>
        /// <param name="value">the value</param>
        /// <param name="tagtosave">tag object to save</param>
        /// <param name="pref">meter preferences</param>
        /// <param name="meterunits">meter units - US or METRIC</param>
        /// <returns>a tag name/value pair</returns>
        public static PrireRia.Parm.TagNameValue SaveTagChanged(string value, PrireRia.ISS.WPFIssTag tagtosave, Preferences pref, string meterunits)
        {
            string tempval = string.Empty;

            //convert to actual current unit and save
            if (meterunits == "US")
            {
                //does not include when with PhDefault
                double us = 0.0;
                if (double.TryParse(value, out us))
                {
                    tempval = ConversionFactors.ConvertFromUSValueToMeter(us, tagtosave.MetricUnit, pref, tagtosave.Version28, tagtosave.Ph).ToString();
                }
            }
            else
            {
                double metric = 0.0;
                if (double.TryParse(value, out metric))
                {
                    tempval = ConversionFactors.ConvertFromMetricValueToMeter(metric, tagtosave.MetricUnit, pref, true, tagtosave.Version28, tagtosave.Ph).ToString();
                }
            }

            double tval = 0.0;
            double.TryParse(tagtosave.TrueValue.ToString(), out tval);
            double tcval = 0.0;
            double.TryParse(tempval, out tcval);
            if (Math.Round(tval, 5) == Math.Round(tcval, 5))
            {
                tagtosave.FontColor = PrireRia.Utils.Utils.defaultBrush;
            }
            else
            {
                tagtosave.FontColor = PrireRia.Utils.Utils.changedBrush;
            }

            return new PrireRia.Parm.TagNameValue(tagtosave.Name, tempval);
        }

        /// <summary>
        /// Checks whether the new defined value actually differs from the old...
        /// </summary>
        /// <param name="tagtosave">tag to save value to</param>
        /// <param name="tempvalue">current value</param>
        public static void CheckIfUpdateIsNew(PrireRia.ISS.WPFIssTag tagtosave, string tempvalue)
        {
            //save the values off if there is a change
            if ((string)tagtosave.TrueValue == tempvalue)
            {
                tagtosave.FontColor = defaultBrush;
            }
            else
            {
                tagtosave.FontColor = changedBrush;
            }
        }

        #endregion

        /// <summary>
        /// Method to check if given file is still opened.
        /// In our case, we will await for it to be fully created before continuing..
        /// </summary>
        /// <param name="fileName">Filename to check for</param>
        /// <returns></returns>
        public static bool IsFileOpen(string fileName)
        {
            //Assume closed by default and skip through rest
            bool ret = false;

            try
            {
                File.Open(fileName, FileMode.Open, FileAccess.Write).Close();
                //Set it to closed if we can write which means we are good to go
            }
            catch (IOException)
            {
                //File is in use so set to open
                ret = true;
            }

            //Output
            return ret;
        }

        /// <summary>
        /// Builds the path label strings for the path diagram based on number of paths on the meter
        /// </summary>
        /// <param name="numPaths"></param>
        /// <returns></returns>
        public static string[] BuildPathLables(int numPaths, string pathName)
        {
            string[] t = new string[numPaths];
            for (int i = 1; i <= numPaths; i++)
            {
                t[i - 1] = pathName + i.ToString();
            }
            return t;
        }

        /// <summary>
        /// Builds the path labels including transducers used by the path for the peak position
        /// This will add extra labels not in ref case
        /// </summary>
        /// <param name="paths"></param>
        /// <returns></returns>
        public static string[] BuildPathTransducerLabels(int[] paths)
        {
            string[] t = new string[(paths.Length) * 2];
            for (int i = 0; i < paths.Length; i++)
            {
                t[i * 2] = (paths[i]).ToString() + "/A";
                t[i * 2 + 1] = (paths[i]).ToString() + "/B";
            }
            return t;
        }

        /// <summary>
        /// Builds the path labels including transducers used by the path for the peak position
        /// This will add extra labels not in ref case
        /// </summary>
        /// <param name="numPaths"></param>
        /// <returns></returns>
        public static string[] BuildPathTransducerLabels(int numPaths)
        {
            string[] t = new string[(numPaths) * 2];
            for (int i = 0; i < numPaths; i++)
            {
                t[i * 2] = (i + 1).ToString() + "/A";
                t[i * 2 + 1] = (i + 1).ToString() + "/B";
            }
            return t;
        }

        /// <summary>
        /// Method to parse out each path from partial tag name
        /// Adds paths from difference to be added to the PathsTagname list
        /// </summary>
        public static void AddPathTag(string partialtagname, List<string> lst, int numpaths)
        {
            for (int i = 0; i < numpaths; i++)
            {
                lst.Add(string.Format("{0}{1}", partialtagname, i));
            }
        }

        /// <summary>
        /// adds the data tags
        /// </summary>
        /// <param name="tagaddress"></param>
        /// <param name="valtag"></param>
        /// <param name="taglist"></param>
        /// <param name="numpaths"></param>
        public static void AddPathTag(string tagaddress, string valtag, List<string> taglist, int numpaths)
        {
            for (int i = 0; i < numpaths; i++)
            {
                taglist.Add(string.Format("{0}{1}{2}", tagaddress, i, valtag));
            }
        }

        /// <summary>
        /// Method to parse out each path A and B from partial tag name
        /// Adds paths from difference to be added to the PathsTagname list
        /// </summary>
        public static void AddPathTransducerTag(string partialtagname, List<string> lst, int numpaths)
        {
            for (int i = 0; i < numpaths; i++)
            {
                lst.Add(string.Format("{0}{1}_A", partialtagname, i));
                lst.Add(string.Format("{0}{1}_B", partialtagname, i));
            }
        }

        /// <summary>
        /// Checks that the last char of the string is equal to character specified
        /// </summary>
        /// <param name="stringtocheck">string to check</param>
        /// <param name="chartocheck">character to check if exists</param>
        public static void EnsureLastChar(ref string stringtocheck, char chartocheck)
        {
            //Add the character at the end of it if it doesn't exist
            if (stringtocheck[stringtocheck.Length - 1] != chartocheck)
            {
                stringtocheck = stringtocheck + chartocheck.ToString();
            }
        }

        /// <summary>
        /// Method to get all Framework elements in some parent object
        /// </summary>
        /// <typeparam name="childItem">Element to check for</typeparam>
        /// <param name="obj">Some parent item</param>
        /// <returns>Array of child elements</returns>
        public static DependencyObject[] FindVisualChildren<childItem>(DependencyObject obj, bool includeParent = false)
        {
            DependencyObject[] ret = null;
            // look for children of input object...
            List<DependencyObject> children = new List<DependencyObject>();
            if (obj != null)
            {
                if (obj is Visual || obj is System.Windows.Media.Media3D.Visual3D)
                {
                    if (includeParent && obj is childItem)
                    {
                        children.Add(obj);
                    }
                    // load count of items...
                    for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
                    {
                        DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                        // if item is child, add to collection...
                        if (child != null && child is childItem)
                        {
                            children.Add(child);
                            // recursively call method to continue walking visual tree...
                            children.AddRange(FindVisualChildren<childItem>(child));
                        }
                        else
                        {
                            ContentPresenter cp = child as ContentPresenter;
                            if (cp != null)
                            {
                                DependencyObject dp = cp.Content as DependencyObject;
                                if (dp != null)
                                {
                                    children.AddRange(FindVisualChildren<childItem>(dp, true));
                                }
                            }
                            else
                            {
                                // recursively call method to continue walking visual tree...
                                children.AddRange(FindVisualChildren<childItem>(child));
                            }
                        }
                    }
                }
                else
                {
                    foreach (DependencyObject c in LogicalTreeHelper.GetChildren(obj))
                    {
                        children.AddRange(FindVisualChildren<childItem>(c, true));
                    }
                }
                ret = children.ToArray();
            }
            return ret;
        }

        /// <summary>
        /// Finds a FrameworkElement child by name
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static FrameworkElement FindVisualChild(DependencyObject obj, string name)
        {
            DependencyObject[] objs = FindVisualChildren<UIElement>(obj);
            FrameworkElement ret = null;
            foreach (DependencyObject o in objs)
            {
                if (o is FrameworkElement && ((FrameworkElement)o).Name == name)
                {
                    ret = o as FrameworkElement;
                }
            }
            return ret;
        }

        /// <summary>
        /// Used to find a child by a certain type on some framework item
        /// </summary>
        /// <typeparam name="childItem">type to look for</typeparam>
        /// <param name="obj">Some framework item</param>
        /// <returns></returns>
        public static DependencyObject FindVisualChild<childItem>(DependencyObject obj)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is childItem)
                    return child;
                else
                {
                    DependencyObject childOfChild = FindVisualChild<childItem>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }

        /// <summary>
        /// this function locates all visual children by name on a framework element
        /// </summary>
        /// <param name="obj">Some framework element</param>
        /// <param name="name">string name to look for</param>
        /// <returns></returns>
        public static FrameworkElement[] FindVisualChildrenByName(FrameworkElement obj, string name)
        {
            List<FrameworkElement> children = new List<FrameworkElement>();
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                FrameworkElement child = VisualTreeHelper.GetChild(obj, i) as FrameworkElement;
                if (child != null && child.Name == name)
                {
                    children.Add(child);
                }
                else if (child != null)
                {
                    FrameworkElement[] list = FindVisualChildrenByName(child, name);
                    if (list.Count() > 0)
                    {
                        children.AddRange(list);
                    }
                }
            }
            return children.ToArray();
        }

        /// <summary>
        /// Another child search type...
        /// </summary>
        /// <typeparam name="childItem">type to serach for</typeparam>
        /// <param name="obj">framework element to search</param>
        /// <returns></returns>
        public static DependencyObject[] FindVisualChildren2<childItem>(DependencyObject obj)
        {
            List<DependencyObject> children = new List<DependencyObject>();
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is childItem)
                    children.Add(child);
                children.AddRange(FindVisualChildren2<childItem>(child));
            }
            return children.ToArray();
        }

        /// <summary>
        /// another childsearch method...
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="depObj"></param>
        /// <returns></returns>
        public static IEnumerable<T> FindVisualChildren3<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    foreach (T childOfChild in FindVisualChildren3<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }

        /// <summary>
        /// This function will take a listview (where itemspanel is stackpanel) and will make it behave like grid where user can use arrow keys to 
        /// move around
        /// </summary>
        /// <param name="mainview">listview item</param>
        /// <param name="pressedkey">pressed key from key event</param>
        /// <param name="columns">number of cells for each datatemplate</param>
        public static void MakeListBoxLikeGrid(ListView mainview, Key pressedkey, int columns)
        {
            if (pressedkey == Key.Up || pressedkey == Key.Down || pressedkey == Key.Return)
            {
                int i = 0;
                int selectedindex = -1;
                foreach (TextBox t in PrireRia.Utils.Utils.FindVisualChildren3<TextBox>(mainview))
                {
                    if (t.Visibility == Visibility.Visible)
                    {
                        if (t.IsFocused)
                        {
                            selectedindex = i;
                            break;
                        }
                        i++;
                    }
                }
                switch (pressedkey)
                {
                    case Key.Up:
                        selectedindex -= columns;
                        break;
                    case Key.Down:
                        selectedindex += columns;
                        break;
                    case Key.Return:
                        selectedindex += columns;
                        break;
                    case Key.Left:
                        selectedindex--;
                        break;
                    case Key.Right:
                        selectedindex++;
                        break;
                }
                i = 0;
                if (selectedindex >= 0)
                {
                    foreach (TextBox t2 in PrireRia.Utils.Utils.FindVisualChildren3<TextBox>(mainview))
                    {
                        if (t2.Visibility == Visibility.Visible)
                        {
                            if (i == selectedindex)
                            {
                                t2.Focus();
                                t2.SelectAll();
                                break;
                            }
                            i++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds children of a frameworkelement by name
        /// </summary>
        /// <param name="obj">framework elelment to look in</param>
        /// <param name="name">name of item</param>
        /// <returns></returns>
        public static FrameworkElement FindVisualChildByName(FrameworkElement obj, string name)
        {
            FrameworkElement ret = null;
            if (obj != null)
            {
                if (obj is ContentControl && ((ContentControl)obj).Content is FrameworkElement)
                {
                    FrameworkElement fe = (FrameworkElement)((ContentControl)obj).Content;
                    if (fe.Name == name)
                    {
                        ret = fe;
                    }
                    else
                    {
                        ret = FindVisualChildByName((FrameworkElement)((ContentControl)obj).Content, name);
                    }
                }
                else
                {
                    for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
                    {
                        FrameworkElement child = VisualTreeHelper.GetChild(obj, i) as FrameworkElement;
                        if (child != null && child.Name == name)
                        {
                            ret = child;
                            break;
                        }
                        ///Recursive call to look deeper...
                        FrameworkElement childfe = FindVisualChildByName(child, name);
                        if (childfe != null)
                        {
                            ret = childfe;
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Finds logical children of a framework element in relation to some name
        /// </summary>
        /// <param name="obj">framework element</param>
        /// <param name="name">name of item</param>
        /// <returns></returns>
        public static FrameworkElement FindLogicalChildByName(FrameworkElement obj, string name)
        {
            FrameworkElement ret = null;
            if (obj.Name == name)
            {
                ret = obj;
            }
            else
            {
                foreach (object child in LogicalTreeHelper.GetChildren(obj))
                {
                    if (child is DependencyObject)
                    {
                        FrameworkElement fe = child as FrameworkElement;
                        if (fe != null)
                        {
                            //Check if is in child of child
                            if (fe.Name == name)
                            {
                                ret = fe;
                                break;
                            }
                            /// Recursion to go deeper into tree
                            FrameworkElement fe2 = FindLogicalChildByName(fe, name);
                            if (fe2 != null)
                            {
                                ret = fe2;
                                break;
                            }
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Used to find a control's parent by its name...
        /// </summary>
        /// <param name="obj">the object to check</param>
        /// <param name="parentname">name of the parent</param>
        /// <returns></returns>
        public static FrameworkElement FindFrameworkElementParentByName(FrameworkElement obj, string parentname)
        {
            FrameworkElement ret = null;
            while (obj != null)
            {
                obj = VisualTreeHelper.GetParent(obj) as FrameworkElement;
                if (obj != null)
                {
                    if (obj.Name == parentname)
                    {
                        ret = obj;
                        break;
                    }
                }
            }
            return ret;
        }
        public static DependencyObject FindLogicalParent<parentType>(DependencyObject obj)
        {
            DependencyObject ret = null;
            while (obj != null)
            {
                obj = LogicalTreeHelper.GetParent(obj);
                if (obj is parentType)
                {
                    ret = obj;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Finds the visual parent by name...
        /// </summary>
        /// <typeparam name="parentType">controller</typeparam>
        /// <param name="obj">the object to check</param>
        /// <returns></returns>
        public static FrameworkElement FindVisualParentByName<parentType>(FrameworkElement obj, string name)
        {
            FrameworkElement ret = null;
            DependencyObject t = obj;
            do
            {
                t = FindVisualParent<parentType>(t);
                if (t != null)
                {
                    if (t is FrameworkElement && ((FrameworkElement)t).Name == name)
                    {
                        ret = (FrameworkElement)t;
                        break;
                    }
                }
            }
            while (t != null);
            return ret;
        }

        /// <summary>
        /// Method to find a control's parent in relation to control type to find...
        /// </summary>
        /// <typeparam name="parentType">controller</typeparam>
        /// <param name="obj">the object to check</param>
        /// <returns></returns>
        public static DependencyObject FindVisualParent<parentType>(DependencyObject obj)
        {
            DependencyObject ret = null;
            do
            {
                obj = GetParentObject(obj);
                if (obj is parentType)
                {
                    ret = obj;
                    break;
                }
            }
            while (obj != null);
            return ret;
        }

        /// <summary>
        /// Common operation to get the parent of some dependency object...
        /// </summary>
        /// <param name="child">the object</param>
        /// <returns></returns>
        public static DependencyObject GetParentObject(DependencyObject child)
        {
            if (child == null)
            {
                return null;
            }

            //handle content elements separately but only in tree sync style...
            ContentElement ce = child as ContentElement;
            if (ce != null)
            {
                DependencyObject parent = ContentOperations.GetParent(ce);
                if (parent != null)
                {
                    return parent;
                }
            }
            return VisualTreeHelper.GetParent(child);
        }

        /// <summary>
        /// Returns a given tree view item in relation to its data...
        /// </summary>
        /// <param name="tv">tree view item</param>
        /// <param name="data">data for the item</param>
        /// <returns></returns>
        public static TreeViewItem GetTreeViewItemFromData(TreeView tv, object data)
        {
            TreeViewItem ret = null;
            foreach (DependencyObject o in Utils.FindVisualChildren<TreeViewItem>(tv))
            {
                ret = SearchTreeViewItemForData((TreeViewItem)o, data);
                if (ret != null)
                {
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Used to search a tree view item for some data...
        /// </summary>
        /// <param name="tvi">tree view to search in</param>
        /// <param name="data">the data</param>
        /// <returns></returns>
        public static TreeViewItem SearchTreeViewItemForData(TreeViewItem tvi, object data)
        {
            TreeViewItem ret = null;
            if (tvi.Header == data)
            {
                ret = tvi;
            }
            else
            {
                foreach (DependencyObject o in Utils.FindVisualChildren<TreeViewItem>(tvi))
                {
                    ret = SearchTreeViewItemForData((TreeViewItem)o, data);
                    if (ret != null)
                    {
                        break;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Clears the attributes of the files in a folder and allows copying..
        /// </summary>
        /// <param name="currentdir"></param>
        public static void ClearAttributes(string currentdir)
        {
            try
            {
                if (Directory.Exists(currentdir))
                {
                    foreach (string f in Directory.GetFiles(currentdir))
                    {
                        try
                        {
                            File.SetAttributes(f, FileAttributes.Normal);
                        }
                        catch (Exception ex)
                        {
                            WriteException(ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
        }

        /// <summary>
        /// Delete a folder
        /// </summary>
        /// <param name="source"></param>
        public static void DeleteAll(DirectoryInfo source)
        {
            try
            {
                if (Directory.Exists(source.FullName))
                {
                    foreach (string dir in Directory.GetDirectories(source.FullName))
                    {
                        DeleteAll(new DirectoryInfo(dir));
                    }

                    foreach (string file in Directory.GetFiles(source.FullName))
                    {
                        try
                        {
                            //sometimes other files are read-only and thus will still throw an error when trying to delete.  set the file attributes and then try
                            SetFileAttributesNormal(new FileInfo(file));

                            File.Delete(file);
                        }
                        catch (Exception ex)
                        {
                            WriteException(ex);
                        }
                    }
                    SetAttributesNormal(new DirectoryInfo(source.FullName));
                    Directory.Delete(source.FullName);
                }
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
        }


        /// <summary>
        /// Executed when a directory needs to be copied (either the source or destination)
        /// </summary>
        /// <param name="source">original directory</param>
        /// <param name="target">destination directory</param>
        public static void CopyAll(DirectoryInfo source, DirectoryInfo target, bool copyall = false, List<string> dontcopyfolders = null, List<string> filestocopy = null)
        {
            try
            {
                if (!Directory.Exists(target.FullName))
                {
                    Directory.CreateDirectory(target.FullName);
                    ///Multiple threads require this, otherwise the parameters are then set to weird values
                    DirectoryInfo d = new DirectoryInfo(target.FullName);
                    d.Attributes = FileAttributes.Normal;
                }

                foreach (FileInfo fi in source.GetFiles())
                {
                    try
                    {
                        string t = target.FullName + @"\" + fi.Name;
                        if (!File.Exists(t) || copyall)
                        {
                            bool copy = true;
                            if (filestocopy != null)
                            {
                                copy = false;
                                foreach (string fnames in filestocopy)
                                {
                                    if (fi.Name.Contains(fnames))
                                    {
                                        copy = true;
                                        break;
                                    }
                                }
                            }

                            if (copy)
                            {
                                fi.CopyTo(t, true);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        WriteException(ex);
                    }
                }
                // Copy each subdirectory using recursion.
                foreach (DirectoryInfo diSourceSubDir in source.GetDirectories())
                {
                    bool copy = false;
                    if (dontcopyfolders != null)
                    {
                        foreach (string dironoff in dontcopyfolders)
                        {
                            if (diSourceSubDir.Name == dironoff || diSourceSubDir.Name == ".svn")
                            {
                                copy = true;
                            }
                        }
                    }

                    if (!copy)
                    {
                        DirectoryInfo nextTargetSubDir =
                        target.CreateSubdirectory(diSourceSubDir.Name);
                        CopyAll(diSourceSubDir, nextTargetSubDir, copyall, dontcopyfolders, filestocopy);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
        }
        #region DeviceFolderPaths
        /// <summary>
        /// Getters for the path specifiations for items in the devices folder
        /// </summary>
        /// <param name="metername"></param>
        /// <returns></returns>
        public static string GetMeterFolderPath(string metername)
        {
            return GetMyDocumentsLocation() + "\\Midafen\\SonicExplorer\\Devices\\" + metername;
        }

        public static string GetDataLogFolderPath(PrireRia.Meters.Meter meter)
        {
            return meter.Preferences.LogFolder;
        }

        public static string GetHealthCareFolderPath(PrireRia.Meters.Meter meter)
        {
            return meter.Preferences.HealthCareReportsFolder;
        }

        public static string GetConfigurationReportsFolder(PrireRia.Meters.Meter meter)
        {
            return meter.Preferences.ConfigurationReportsFolder;
        }

        public static string GetRefCasesFolderPath(PrireRia.Meters.Meter meter)
        {
            return meter.Preferences.RefCaseFolder;
        }

        public static string GetParameterFolderPath(PrireRia.Meters.Meter meter)
        {
            return meter.Preferences.ParametersFolder;
        }

        public static string GetReportFolderPath(PrireRia.Meters.Meter meter)
        {
            return meter.Preferences.HealthCareReportsFolder;
        }

        public static string GetArchivesFolderPath(PrireRia.Meters.Meter meter)
        {
            return meter.Preferences.ArchiveFileFolder;
        }

        public static string GetArchiveGroupFolderPath(PrireRia.Meters.Meter meter)
        {
            return meter.Preferences.ArchiveFileFolder + "\\Archive Groups";
        }

        public static string GetArchivesArchivesFolderPath(PrireRia.Meters.Meter meter)
        {
            return meter.Preferences.ArchiveFileFolder + "\\Archives";
        }

        #endregion

        #region IssFolderPath
        /// <summary>
        /// Gets the configuratoin folder path from a file path that has Configuration as a directory
        /// </summary>
        /// <returns></returns>
        public static string GetConfigurationFolderPath(string metername = null)
        {
            ///Get current process
            string path = string.Empty;
            try
            {
                if (metername != null)
                {
                    path = GetMyDocumentsLocation() + "\\Midafen\\SonicExplorer\\Devices\\" + metername + "\\Configuration";
                }
                else
                {
                    path = Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
                    if (path != null)
                    {
                        DirectoryInfo cur = new DirectoryInfo(path);
                        /// While the current directory has a parent
                        while (cur.Parent != null)
                        {
                            ///Iterate through directories in directory searching for the configuration directory
                            foreach (DirectoryInfo folder in cur.EnumerateDirectories())
                            {
                                if (folder.Name == "Configuration")
                                {
                                    ///Return path if exists
                                    path = folder.FullName;
                                    break;
                                }
                            }
                            ///Go up in tree (directories)
                            cur = cur.Parent;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ///Log Error!
                WriteDebug(string.Format("Invalid application configuration. Cannot find Configuration directory.\r\nError: {0}\r\nCallstack: {1}", ex.Message, ex.StackTrace));
                WriteException(ex);
            }
            return path;
        }

        /// <summary>
        /// Gets the global configuration folder path
        /// </summary>
        /// <returns></returns>
        public static string GetConfigurationFolderPath()
        {

            string path = string.Empty;
            try
            {
                path = GetMyDocumentsLocation() + "\\Midafen\\SonicExplorer\\Devices\\Global\\Configuration";
            }
            catch (Exception ex)
            {
                ///Log Error!
                WriteDebug(string.Format("Invalid application configuration. Cannot find Configuration directory.\r\nError: {0}\r\nCallstack: {1}", ex.Message, ex.StackTrace));
            }
            return path;
        }
        #endregion


        #region Cleanup

        /// <summary>
        /// Changes the visibility of a location
        /// </summary>
        /// <param name="uiElement"></param>
        /// <param name="visible"></param>
        public static void SetVisible(UIElement uiElement, bool visible)
        {
            if (visible)
                uiElement.Visibility = Visibility.Visible;
            else
                uiElement.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Converts to cartesian format
        /// </summary>
        /// <param name="angle">angle</param>
        /// <param name="radius">radius</param>
        /// <returns></returns>
        public static Point ComputeCartesianCoordinate(double angle, double radius)
        {
            double angleInRadians = ((Math.PI / 180) * (angle - 90));
            double x = radius * Math.Cos(angleInRadians);
            double y = radius * Math.Sin(angleInRadians);

            return new Point(x, y);
        }

        /// <summary>
        /// Does a check to see if value is NAN
        /// </summary>
        /// <param name="value">value to check</param>
        /// <returns>the value</returns>
        public static double ZeroNan(double value)
        {
            double ret = 0.0;
            if (!double.IsNaN(value))
            {
                ret = value;
            }
            return ret;
        }

        /// <summary>
        /// Checks that the value is neither infinite nor NAN
        /// </summary>
        /// <param name="val">value to check</param>
        /// <returns>true if valid</returns>
        public static bool IsValidDouble(double val)
        {
            return ((!double.IsInfinity(val)) && (!double.IsNaN(val)));
        }

        /// <summary>
        /// function to test a string to see if it is a valid numeric
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsValidTextBoxNumber(string value)
        {
            string pattern = @"^[-+]?[0-9]*\.?[0-9]+([eE][-+]?[0-9]+)?$";
            return System.Text.RegularExpressions.Regex.IsMatch(value, pattern);
        }

        /// <summary>
        /// converts infinity to NaN
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static double InfinityToNaN(double val)
        {
            if (double.IsInfinity(val))
                return double.NaN;
            return val;
        }

        /// <summary>
        /// Calculates the standard deviation of a given variable
        /// </summary>
        /// <param name="vals"></param>
        /// <returns></returns>
        public static double CalcStdDev(double[] vals)
        {
            double avg = vals.Average();
            return Math.Sqrt(vals.Select(v => (avg - v) * (avg - v)).Sum() / (vals.Length - 1));
        }

        public static double UpdateRunningAverage(double avg, double newValue, int numPreviousPoints)
        {
            return ((avg * numPreviousPoints) + newValue) / (numPreviousPoints + 1);
        }

        public static double UpdateRunningStdDev(double avg, double currentStdDev, int numPreviousPoints, double newPoint)
        {
            //= STDEV( PreviousPoints, newvalue) 
            return Math.Sqrt((((avg - newPoint) * (avg - newPoint)) + (currentStdDev * currentStdDev * numPreviousPoints)) / (numPreviousPoints + 1));
        }

        /// <summary>
        /// finds a reference for a file name in the registry.  
        /// </summary>
        /// <param name="exeName"></param>
        /// <returns></returns>
        public static string FindInstalledExecutable(string exeName)
        {
            WriteDebug("Find Installed Exe");
            string exeLoc = string.Empty;
            try
            {
                Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@"Installer\Assemblies");
                WriteDebug("Got Registry Key");
                if (rk != null)
                {
                    List<string> assemblyNames = rk.GetSubKeyNames().ToList();
                    WriteDebug("Created List of subkey names");
                    exeLoc = assemblyNames.Find(v => { return v.Replace('|', '\\').EndsWith(exeName); }) ?? string.Empty;
                    WriteDebug("Found key - " + exeLoc);
                    exeLoc = exeLoc.Replace('|', '\\');
                    WriteDebug("Parsed to - " + exeLoc);

                    rk.Close();
                    WriteDebug("Close key");
                }
            }
            catch (Exception ex)
            {
                WriteDebug("Got Exception - " + ex.Message);
                WriteException(ex);
                WriteDebug("Logged Exception");
            }

            return exeLoc;
        }

        /// <summary>
        /// Method to check for design mode
        /// </summary>
        /// <returns></returns>
        public static bool DesignMode()
        {
            bool ret = false;
            if (System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName.Contains("Client\\Presentation Layer\\WPFMain"))
            {
                ret = true;
            }
            return ret;
        }

        #endregion

        #region Logwriter
        /// <summary>
        /// Gets the time stamp for log trace format
        /// </summary>
        /// <returns></returns>
        public static string GetTimeStamp()
        {
            return string.Format("[{0}] ", ConvertToFileNameDate(System.DateTime.Now.ToString(Info)));
        }

        /// <summary>
        /// Writes an exception out to the log file
        /// </summary>
        /// <param name="ex"></param>
        public static void WriteException(Exception ex, string msg = "")
        {
            StreamWriter output = null;
            lock (LogLock)
            {
                try
                {
                    output = GetLogStreamWriter();
                    Exception inner = ex;
                    while (inner.InnerException != null) { inner = inner.InnerException; }
                    msg = string.Format("{0} {1} {2}\r\n{3}", GetTimeStamp(), msg, inner.Message, ex.StackTrace);
                    output.WriteLine(msg);
                    LogProvider.Logger.WriteException(ex);
                }
                finally
                {
                    //It is normal in a finally, this ensures we never leave a file pointer hanging...
                    if (output != null)
                    {
                        output.Flush();
                        output.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Gets the time format in relation to common format specifier
        /// </summary>
        /// <param name="languagecode"></param>
        /// <returns></returns>
        public static string GetTimeFormat(string languagecode)
        {
            switch (languagecode.ToUpper())
            {
                case "EN-US":
                    return "hh:mm:ss.ff tt";
                default:
                    return "HH:mm:ss.ff";
            }
        }

        /// <summary>
        /// Gets the date time format based on language code
        /// </summary>
        /// <param name="languagecode"></param>
        /// <param name="proper">if true, it has a proper unseparate perferable format</param>
        /// <returns></returns>
        public static string GetDateFormat(string languagecode, bool proper = false)
        {
            string sep = "-";
            if (proper)
            {
                sep = "/";
            }

            switch (languagecode.ToUpper())
            {
                case "EN-US":
                    return "MM" + sep + "dd" + sep + "yyyy";
                default:
                    return "dd" + sep + "MM" + sep + "yyyy";
            }
        }

        /// <summary>
        /// converts the current date time to a file name date to save as am api
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public static string ConvertToLogFileNameDate(string date)
        {
            return date.Replace(" ", "_");
        }

        public static string ConvertToFileNameDate(string date)
        {
            return date.Replace("/", "-")
                .Replace(" ", "_")
                .Replace(":", "_")
                .Replace(".", string.Empty);
        }

        /// <summary>
        /// Gets the date time format based on language code
        /// </summary>
        /// <param name="languagecode"></param>
        /// <returns></returns>
        public static string GetDateTimeFormat(string languagecode, bool proper=false)
        {
            string und = "_";
            string sep = "-";
            string col = "_";
            if (proper)
            {
                col = ":";
                sep = "/";
                und = " ";
            }

            switch (languagecode.ToUpper())
            {
                case "EN-US":
                    return "MM" + sep + "dd" + sep + "yyyy" + und + "hh" + col + "mm" + col + "ss" + und + "tt";
                default:
                    return "dd" + sep + "MM" + sep + "yyyy" + und + "HH" + col + "mm" + col + "ss";
            }
        }


        /// <summary>
        /// Method to get the current file path based on today's date...
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentLogFilePath()
        {
            string output = GetDevicesMeterConfigurationFolder("");
            EnsureLastChar(ref output, '\\');
            output = string.Format("{0}Logs\\Log_{1:dd-MMM-yyyy}.txt", output, DateTime.Now);
            return output;
        }

        /// <summary>
        /// Method to get the current file path based on today's date...
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentLanguageLogFilePath(int number)
        {
            string output = GetDevicesMeterConfigurationFolder("");
            EnsureLastChar(ref output, '\\');
            output = string.Format("{0}Logs\\Lang_{2}_{1:dd-MMM-yyyy}.txt", output, DateTime.Now, number);
            return output;
        }

        /// <summary>
        /// Abstract to new file stream and return it...
        /// </summary>
        public static StreamWriter GetLogStreamWriter()
        {
            string filepath = GetCurrentLogFilePath();
            EnsureDirectoryExists(Path.GetDirectoryName(filepath));
            return new StreamWriter(new FileStream(filepath, FileMode.Append));
        }

        /// <summary>
        /// Removes an end tag on some tag to get the base name...
        /// </summary>
        /// <param name="tagname"></param>
        /// <returns></returns>
        public static string RemoveEndTag(string tagname)
        {
            string retname = tagname;
            int index = tagname.LastIndexOf("$");
            if (index != -1)
                retname = tagname.Remove(index);
            return retname;
        }

        public static string ConvertParNameToTagName(string parname, string parpath="I01")
        {
            string tagname = parname;
            tagname = tagname.Replace("//", "/");
            tagname = tagname.Replace(@"/", "$");
            int index = tagname.IndexOf("$");
            string instname = "$" + PathParsing.GetI0FromPath(parpath);
            if (index != -1)
                tagname = tagname.Insert(index, instname);
            return tagname;
        }

        public static string ConvertTagNameToParName(string tagname)
        {
            return System.Text.RegularExpressions.Regex.Replace(tagname, @"\$I[0-9][0-9]", string.Empty).Replace('$', '/');
            
        }

        /// <summary>
        /// Writes debug information out to the debug file...
        /// </summary>
        /// <param name="debugStr"></param>
        public static void WriteDebug(string debugStr)
        {

            try
            {
                StreamWriter output = null;
                lock (LogLock)
                {
                    try
                    {
                        output = GetLogStreamWriter();
                        string strwrite = GetTimeStamp() + debugStr;
                        output.WriteLine(strwrite);
                        LogProvider.Logger.WriteDebug(strwrite);
                    }
                    finally
                    {
                        //It is normal in a finally, this ensures we never leave a file pointer hanging...
                        if (output != null)
                        {
                            output.Flush();
                            output.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
        }
        #endregion

        #region DataConversion

        /// <summary>
        /// puts a csv string on the clipboard
        /// </summary>
        /// <param name="str">csv string</param>
        public static void PutCSVStringToClipboard(string str)
        {
            MemoryStream csv = new MemoryStream(Encoding.Default.GetBytes(str));
            DataObject d = new DataObject();

            d.SetData("CSV", csv);
            d.SetData("Csv", csv); // this may be needed to get it to compatible with rest of windows
            d.SetText(str);
            Clipboard.SetDataObject(d, true);
        }

        /// <summary>
        /// Copies the array to the clipboard
        /// </summary>
        /// <param name="data">the data to put on the clipboard</param>
        public static void PutXYDataToClipboard(double[,] data)
        {
            string csvstr=XYDataToCSV(data);
            MemoryStream csv = new MemoryStream(Encoding.Default.GetBytes(csvstr));
            DataObject d = new DataObject();

            d.SetData("CSV", csv);
            d.SetData("Csv", csv); // this may be needed to get it to compatible with rest of windows
            d.SetText(csvstr);
            Clipboard.SetDataObject(d, true);
            
        }

        /// <summary>
        /// converts the 2D array to XY CSV string
        /// </summary>
        /// <param name="data">2 dimensional array</param>
        /// <returns>a string</returns>
        public static string XYDataToCSV(double[,] data)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < data.GetLength(0); i++)
            {
                sb.Append(string.Format("{0},{1}\r\n", data[i, 0], data[i, 1]));
            }
            return sb.ToString();
        }

        /// <summary>
        /// converts the list of points to XY CSV string
        /// </summary>
        /// <param name="data">list of points</param>
        /// <returns>a string</returns>
        public static string XYDataToCSV(List<System.Windows.Point> data)
        {
            StringBuilder sb = new StringBuilder();
            foreach (System.Windows.Point p in data)
            {
                sb.Append(string.Format("{0},{1}\r\n", p.X, p.Y));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Joins an array to a CSV string
        /// </summary>
        /// <param name="arr">array of values</param>
        /// <returns>a csv string seperated by commas</returns>
        public static string ArrayToCSV<T>(T[] arr)
        {
            StringBuilder sb = new StringBuilder();
            foreach (T val in arr)
            {
                sb.Append(val + ",");
            }
            return sb.ToString().Substring(0, sb.Length - 1);

        }

        /// <summary>
        /// converts a CSV file to a datatable
        /// </summary>
        /// <param name="path"></param>
        /// <param name="headersInFirstRow"></param>
        /// <returns></returns>
        public static DataTable CSVFileToDataTable(string path, bool headersInFirstRow)
        {

            DataTable CSVData = new DataTable();
            ///Open File
            StreamReader sr = null;
            try
            {
                sr = new StreamReader(path, Encoding.ASCII);

                ///While there are lines to read
                while (!sr.EndOfStream)
                {
                    ///Read a line
                    string currline = sr.ReadLine();
                    if (currline != null)
                    {
                        ///Convert each csv into an array of values
                        string[] data = currline.Split(',');
                        if (!headersInFirstRow && CSVData.Columns.Count == 0)
                        {
                            foreach (string h in data)
                            {
                                CSVData.Columns.Add();
                            }
                        }
                        ///if headers are true and first iteration, instantiate a new column for header
                        if (headersInFirstRow && CSVData.Columns.Count == 0)
                        {
                            ///For each value (CSV) add a Column in datatable
                            foreach (string h in data)
                            {
                                CSVData.Columns.Add(h);
                            }
                        }
                        else  ///Otherwise we are in data location to columns and values were already set...
                        {
                            CSVData.Rows.Add(data);
                        }
                    }
                }
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                }
            }
            return CSVData;
        }
        #endregion




        /// <summary>
        /// Finds the parent of the tree view item given the parent type object we are looking for...
        /// </summary>
        /// <typeparam name="parentType"></typeparam>
        /// <param name="tvi"></param>
        /// <returns>null or a parenttype object if found..</returns>
        public static parentType FindTreeViewItemParent<parentType>(TreeViewItem tvi) where parentType: class
        {
            parentType dataObj = null;

            // Search parent up to treeview element...
            TreeViewItem parentTreeViewitem = (TreeViewItem)FindVisualParent<TreeViewItem>(tvi);
            if (tvi != null)
            {
                if (tvi.Header is parentType)
                {
                    dataObj = tvi.Header as parentType;
                }
                else
                {
                    // while not NULL, we are not at the root and are still looking for parent type...
                    while (parentTreeViewitem != null)
                    {
                        // if we have element, grab data...
                        if (parentTreeViewitem.Header is parentType)
                        {
                            dataObj = (parentType)parentTreeViewitem.Header;
                            break;
                        }
                        parentTreeViewitem = (TreeViewItem)FindVisualParent<TreeViewItem>(parentTreeViewitem);
                    }
                }
            }
            return dataObj;
        }

        /// <summary>
        /// Gets a parent item of one item (one level deep)
        /// </summary>
        /// <typeparam name="dataObjectType">defines the data</typeparam>
        /// <param name="tv"></param>
        /// <param name="tvi"></param>
        /// <returns></returns>
        public static dataObjectType GetParentTreeViewItemAtLevel<dataObjectType>(TreeView tv, TreeViewItem tvi)
            where dataObjectType : class
        {
            dataObjectType ret = null;
            while (tvi != null)
            {
                dataObjectType tvid = tv.ItemContainerGenerator.ItemFromContainer(tvi) as dataObjectType;
                // we are at the level we pass in, so select top level node...
                if (tvid != null)
                {
                    ret = tvid;
                    break;
                }
                // else keep searching...
                tvi = FindVisualParent<TreeViewItem>(tvi) as TreeViewItem;
            }
            return ret;
        }

        /// <summary>
        /// set new window's width and height to the main's actual width and height
        /// </summary>
        /// <param name="win">window to resize</param>
        public static void SetWindowSizeToMain(System.Windows.Window win)
        {
            win.Width = System.Windows.Application.Current.MainWindow.ActualWidth;
            win.Height = System.Windows.Application.Current.MainWindow.ActualHeight;
        }

        /// <summary>
        /// Removes a string of CRLF's
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string RemoveCRLF(string str)
        {
            string ret = string.Empty;
            foreach (char c in str)
            {
                if (c != '\r' && c != '\n')
                {
                    ret += c.ToString();
                }
            }
            return ret;
        }

        /// <summary>
        /// Used to find the parent of some framework element
        /// </summary>
        /// <typeparam name="T">Type to search for</typeparam>
        /// <param name="fe">Some framework element</param>
        /// <returns></returns>
        public static FrameworkElement FindParent<T>(FrameworkElement fe)
        {
            FrameworkElement ret = null;
            if (fe is T)
            {
                ret = fe;
            }
            else
            {
                FrameworkElement tfe = fe.Parent as FrameworkElement;
                if (tfe != null)
                {
                    ret = FindParent<T>(tfe);
                }
            }
            return ret;
        }

        /// <summary>
        /// Method to determine if a point is within the rect bounds
        /// </summary>
        /// <param name="p">Some mouse location</param>
        /// <param name="r">Some ractangle bounds</param>
        /// <returns></returns>
        public static bool PointInRect(Point p, Rect r)
        {
            return p.X >= r.Left && p.X <= r.Right && p.Y >= r.Top && p.Y <= r.Bottom;
        }

        /// <summary>
        /// Recursively goes up the tree until it fnds the framework element parent to sum up the padding in relation to the location on some frame work element
        /// </summary>
        /// <param name="child"></param>
        /// <param name="ancestor"></param>
        /// <returns></returns>
        public static Thickness GetContainingBordersPadding(FrameworkElement child, FrameworkElement ancestor)
        {
            //Parent Condition
            Thickness ret = new Thickness();
            FrameworkElement parent = child.Parent as FrameworkElement;
            if (parent != null)
            {
                //In a border
                Border border = parent as Border;
                if (border != null)
                {
                    ret.Left += border.Padding.Left;
                    ret.Top += border.Padding.Top;
                    ret.Right += border.Padding.Right;
                    ret.Bottom += border.Padding.Bottom;
                }
                if (parent != ancestor)
                {
                    ///Recursive application
                    Thickness t = GetContainingBordersPadding(parent, ancestor);
                    ret.Left += t.Left;
                    ret.Top += t.Top;
                    ret.Right += t.Right;
                    ret.Bottom += t.Bottom;
                }
            }
            //Return
            return ret;
        }
        /// <summary>
        /// Checks if values change in some textbox or datagrid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="oldValue"></param>
        /// <returns></returns>
        public static bool CheckIfValueChanged(object sender, object oldValue)
        {
            bool ret = false;
            try
            {
                if (typeof(PrireRia.UserControls.TextBoxUnit) == sender.GetType())
                {
                    if (((PrireRia.UserControls.TextBoxUnit)sender).Text != (string)oldValue)
                    {
                        ret = true;
                    }
                }
                else if (typeof(DataGrid) == sender.GetType())
                {

                }
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
            return ret;
        }


        /// <summary>
        /// Adds an END OF LINE to the last line in an XML file (used for clean compare in text editor)
        /// </summary>
        /// <param name="pi"></param>
        public static void AddEndOfLineCharacters(string pi)
        {
            TextReader tr = new StreamReader(pi.Replace("file:///", string.Empty));
            string lastline = "\\n";
            try
            {
                string line;
                while ((line = tr.ReadLine()) != null)
                {
                    lastline = line;
                }
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
            finally
            {
                tr.Close();
                tr.Dispose();
            }

            try
            {
                if (!lastline.Contains("\\n"))
                {
                    using (StreamWriter sw = File.AppendText(pi.Replace("file:///", string.Empty)))
                    {
                        sw.Write(Environment.NewLine);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
        }


        /// <summary>
        /// Fills empty elements, adds an end of line and then saves the file with UTF-8 encoding
        /// </summary>
        /// <param name="location"></param>
        public static void XmlCleanSave(string location)
        {
            XmlDocument doc = new XmlDocument();
            using (FileStream fs = new FileStream(location, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                XmlTextReader r = new System.Xml.XmlTextReader(location, fs);
                r.XmlResolver = null;
                if (fs.Length != 0)
                {
                    doc.Load(r);
                    ExpandEmptyElements(doc.DocumentElement);
                }
            }

            try
            {
                Utils.AddEndOfLineCharacters(location);
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }

            //Save
            using (TextWriter textWriter = new StreamWriter(location, false, UpperCaseUTF8Encoding.UpperCaseUTF8))
            {
                doc.Save(textWriter);
            }
        }

        /// <summary>
        /// saves the current value of the sender so it can be compared later
        /// </summary>
        /// <param name="sender"></param>
        /// <returns></returns>
        public static string SaveOldValue(object sender)
        {
            string ret = string.Empty;
            try
            {
                if (typeof(PrireRia.UserControls.TextBoxUnit) == sender.GetType())
                {
                    ret = ((PrireRia.UserControls.TextBoxUnit)(sender)).Text;
                }
                else if (typeof(DataGrid) == sender.GetType())
                {

                }
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
            return ret;
        }


        /// <summary>
        /// method to write empty elements with a full end tag
        /// </summary>
        /// <param name="node">Node to export from...</param>
        public static void ExpandEmptyElements(XmlElement node)
        {
            if (node.ChildNodes.Count == 0)
            {
                node.IsEmpty = false;
            }
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Element)
                {
                    ExpandEmptyElements((XmlElement)child);
                }
            }
        }

        /// <summary>
        /// Removes the lines that are not complete xml tags when the file does not end on a closing tag
        /// </summary>
        /// <param name="tempname">file to read</param>
        /// <param name="realname">file to write</param>
        public static void ScrubXMLFile(string tempname, string realname)
        {
            if (File.Exists(tempname))
            {
                bool samefile = false;
                if (tempname == realname)
                {
                    samefile = true;
                }

                try
                {
                    string[] lines = File.ReadAllLines(tempname, UpperCaseUTF8Encoding.UpperCaseUTF8);
                    if (lines.Length != 0)
                    {
                        if (!lines[lines.Length - 1].Contains("</") || !lines[lines.Length - 1].Contains(">"))
                        {
                            List<string> cleanlines = lines.Select(line => line.TrimStart().TrimEnd())
                                .Where(trim => trim.StartsWith("<") && trim.EndsWith(">"))
                                .ToList();

                            if (!samefile)
                            {
                                File.WriteAllLines(realname, cleanlines, UpperCaseUTF8Encoding.UpperCaseUTF8);
                            }
                            else
                            {
                                File.WriteAllLines(realname + "temp", cleanlines, UpperCaseUTF8Encoding.UpperCaseUTF8);
                                File.Copy(realname + "temp", tempname, true);
                                SetFileAttributesNormal(new FileInfo(realname + "temp"));
                                File.Delete(realname + "temp");
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    WriteException(ex);
                }
            }
        }


        /// <summary>
        /// Turns NaN values to null
        /// </summary>
        /// <param name="val">Double value</param>
        /// <returns>Either double or null</returns>
        public static double? NaNToNull(double val)
        {
            return double.IsNaN(val) ? (double?)null : val;
        }

        /// <summary>
        /// Turns null values to NaN
        /// </summary>
        /// <param name="val">Double value</param>
        /// <returns>Either double or NaN</returns>
        public static double NullToNaN(double? val)
        {
            return val != null ? (double)val : double.NaN;
        }

        /// <summary>
        /// finds the Y value for two know x and y values in relation to xvalue
        /// </summary>
        /// <param name="x1">known x value</param>
        /// <param name="x2">known x value</param>
        /// <param name="y1">known y value</param>
        /// <param name="y2">known y value</param>
        /// <param name="xvalue">x value in question</param>
        /// <returns></returns>
        public static double FindYIntercept(double x1, double x2, double y1, double y2, double xvalue)
        {
            return (y1 + (xvalue - x1) * ((y1 - y2) / (x1 - x2)));
        }

        /// <summary>
        /// method to bring all windows on top of all other windows
        /// </summary>
        /// <param name="w"></param>
        public static void BringWindowToForeground(Window w)
        {
            if (w.WindowState == WindowState.Minimized)
                w.WindowState = WindowState.Normal;
            w.Activate();
            w.Topmost = true;
            w.Topmost = false;
            w.Focus();
        }
        public static void PurgeFoldersByDate(string baseDir, string searchPattern, DateTime beforeDate)
        {
            if (!Directory.Exists(baseDir))
                return;
            ///Iterate through the directories returned from this method...
            foreach (string folderpath in Directory.GetDirectories(baseDir, searchPattern, SearchOption.AllDirectories))
            {
                if (!Directory.Exists(folderpath))
                {
                    continue;
                }
                DirectoryInfo currentDir = new DirectoryInfo(folderpath);
                foreach (DirectoryInfo subfolder in currentDir.GetDirectories())
                {
                    try
                    {
                        if (Directory.GetCreationTime(subfolder.FullName) < beforeDate)	//Compares the creation time against the given date.
                        {
                            SetAttributesNormal(new DirectoryInfo(folderpath));
                            Directory.Delete(subfolder.FullName, true);	//Deletes the sub folder.
                        }
                    }
                    catch (Exception ex)
                    {
                        WriteDebug(string.Format("PurgeFoldersByDate: Error deleting file {0}", folderpath));
                        WriteException(ex);
                    }
                }
            }
        }

        /// <summary>
        /// locates open windows instances based on the type
        /// </summary>
        /// <typeparam name="T">type to search for</typeparam>
        /// <returns>a list of windows of that type</returns>
        public static List<Window> FindWindowsByType<T>()
        {
            List<Window> windows = new List<Window>();
            foreach (Window w in Application.Current.Windows)
            {
                if (w is T)
                {
                    windows.Add(w);
                }
            }

            return windows;
        }

        /// <summary>
        /// returns the signal data directory where captured raw data is saved
        /// </summary>
        /// <returns></returns>
        public static string GetSignalDataDirectory()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Midafen-Garnodor\\SonicExplorer\\SignalData";
        }

        /// <summary>
        /// converts the hashtable into a list
        /// </summary>
        /// <typeparam name="T">type of list to create</typeparam>
        /// <param name="ht">hashtable to convert</param>
        /// <returns>a list of the values that are of the given type</returns>
        public static List<T> HashtableToList<T>(Hashtable ht)
        {
            List<T> lst = new List<T>();
            foreach (DictionaryEntry item in ht)
            {
                if (item.Value is T)
                    lst.Add((T)item.Value);
            }
            return lst;
        }

        /// <summary>
        /// shows or hides a frameworkelement
        /// </summary>
        /// <param name="fe">framework element to show or hide</param>
        /// <param name="fadeOut">true if hide, false if show</param>
        public static void Fade(FrameworkElement container, FrameworkElement fe, bool fadeOut, int duration, System.Windows.Visibility closedvis = System.Windows.Visibility.Collapsed)
        {
            DoubleAnimation anim = new DoubleAnimation();
            if (fadeOut)
            {
                anim.From = fe.Opacity;
                anim.To = 0;
                fe.Visibility = closedvis;
            }
            else
            {
                anim.From = fe.Opacity;
                anim.To = 1.0;
                fe.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// this will reverse the key/value in the hash table, 
        /// so that now you can search by the value instead of the key..
        /// we use this because enum constants are not available for access, 
        /// only strings are available, and I'm putting these values in a hashtable.
        /// </summary>
        /// <param name="htb"></param>
        /// <returns></returns>
        public static Hashtable ReverseHashTable(Hashtable htb)
        {
            Hashtable ht = new Hashtable(htb.Count);
            foreach (DictionaryEntry de in htb)
                ht.Add(de.Value, de.Key);
            return ht;
        }

        public static SerializableHashtable<VT, KT> ReverseSerializableHashTable<KT,VT>(SerializableHashtable<KT,VT> htb)
        {
            SerializableHashtable<VT, KT> ht = new SerializableHashtable<VT,KT>();
            foreach (Entry<KT, VT> de in htb)
                ht.Add(de.Value, de.Key);
            return ht;
        }

        /// <summary>
        /// get the cpu version from the cpu file by opening and reading it
        /// Note: this isn't all that perfect but it will take it closer.
        /// </summary>
        /// <param name="filepath">file path to get the version from</param>
        /// <returns>version or empty string if not found</returns>
        public static string GetCPU3Version(string filepath)
        {
            string val = string.Empty;
            string num = string.Empty;
            if (File.Exists(filepath))
            {
                using (BinaryReader b = new BinaryReader(File.Open(filepath, FileMode.Open, FileAccess.Read, FileShare.Read)))
                {
                    for (int i = 0, end = (int)b.BaseStream.Length; i < end; i += 2)
                    {
                        char c = b.ReadChar();
                        val += c.ToString();
                    }
                }

                Regex version = new Regex(@"(.)*((\d)*\d\.\d\d\.\d\d.\d\d\d\d)(.)*");
                num = version.Match(val).Groups[2].Value;
            }
            return num;
        }

        /// <summary>
        /// gets the index of the AFB directory
        /// </summary>
        /// <param name="parpath">AFB to find directory for</param>
        /// <returns>the substring to remove</returns>
        public static int GetIndexOfAFBDirectory(string parpath)
        {
            int index;
            if (parpath.Contains(@"\import\") || parpath.Contains("/import/"))
            {
                index = parpath.IndexOf(@"\import\");
                if (index == -1)
                {
                    index = parpath.IndexOf("/import/") + 7;
                }
                else
                {
                    index += 7;
                }
            }
            else if (parpath.Contains(@"\rootimport\") || parpath.Contains("/rootimport/"))
            {
                index = parpath.IndexOf(@"\rootimport\");
                if (index == -1)
                {
                    index = parpath.IndexOf("/rootimport/") + 11;
                }
                else
                {
                    index += 11;
                }
            }
            else
            {
                index = parpath.IndexOf(@"\AFB\");
                if (index == -1)
                {
                    index = parpath.IndexOf("/AFB/") + 4;
                }
                else
                {
                    index += 4;
                }
            }
            return index;
        }


        /// <summary>
        /// Builds the outlook recipient specifier
        /// </summary>
        /// <param name="recipients">email recipients</param>
        /// <returns>the full string</returns>
        public static string BuildOutlookRecipientsString(string[] recipients)
        {
            string ret = string.Empty;
            for (int i = 0; i < recipients.Length; i++)
            {
                ret += recipients[i];
                if (i < recipients.Length - 1)
                {
                    ret += ";";
                }
            }
            return ret;
        }

        /// <summary>
        /// method to get the hash of the afb
        /// </summary>
        /// <param name="meterpath">path to the afb without the afb suffix</param>
        /// <param name="afb">afb to get hash for</param>
        /// <returns></returns>
        public static string GetAFBCheckSum(string meterpath, PrireRia.Meters.AFBFile afb, bool imported)
        {
            string ret = string.Empty;
            string filepath = meterpath + "\\AFB\\" + afb.Name + "\\I01\\" + afb.Name + ".par";

            if (imported)
            {
                filepath = meterpath + "\\" + afb.Name + "\\I01\\" + afb.Name + ".par";
            }

            if (meterpath == string.Empty)
            {
                filepath = afb.Path + "\\" + afb.Name + "\\I01\\" + afb.Name + ".par";
            }

            if (File.Exists(filepath))
            {
                using (var md5 = System.Security.Cryptography.MD5.Create())
                {
                    using (var stream = File.OpenRead(filepath))
                    {
                        ret = BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", String.Empty);
                    }
                }
            }
            return ret;
        }

        public static void ReturnUniCodeLine(ref Hashtable unicodetable, string propertiesfile, string salt = "")
        {
            if (unicodetable == null)
            {
                unicodetable = new Hashtable();
            }
            using (StreamReader sr = new StreamReader(propertiesfile))
            {
                while (!sr.EndOfStream)
                {
                    string unipair = sr.ReadLine();
                    if (!string.IsNullOrEmpty(unipair) && !unipair.StartsWith("#"))
                    {
                        int index = unipair.IndexOf('=');
                        if (index < 0)
                        {
                            continue;
                        }
                        string[] v = new string[2];
                        v[0] = unipair.Substring(0, index);
                        v[1] = unipair.Substring(index + 1);

                        //do check for unicode...
                        if (v[1].Contains(@"\u"))
                        {
                            v[1] = PrireRia.Utils.Utils.GetUniCodeValue(v[1]);
                        }

                        //do check for equality sign
                        if (v[1].Contains(@"\="))
                        {
                            v[1] = v[1].Replace(@"\=", @"=");
                        }

                        //do check for colon
                        if (v[1].Contains(@"\:"))
                        {
                            v[1] = v[1].Replace(@"\:", @":");
                        }

                        if (salt == string.Empty)
                        {
                            if (!unicodetable.ContainsKey(v[0]))
                            {
                                unicodetable.Add(v[0], v[1]);
                            }
                        }
                        else
                        {
                            if (!unicodetable.ContainsKey(salt + "\\" + v[0]))
                            {
                                unicodetable.Add(salt + "\\" + v[0], v[1]);
                            }
                        }
                    }
                }
            }
        }

        public static string GetUniCodeValue(string line)
        {
            while (line.Contains(@"\u"))
            {
                int index = line.IndexOf(@"\u");
                string strfix = line.Substring(index + 2, 4);
                char fix = (char)int.Parse(strfix, System.Globalization.NumberStyles.AllowHexSpecifier);
                line = line.Replace(@"\u" + strfix, fix.ToString());
            }

            return line;
        }

        /// <summary>
        /// Finds the security switch (FAUT or SSW)
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        public static string GetSecurityTypes(string values)
        {
            string ret = string.Empty;
            string[] f = values.Split(',');
            foreach (string s in f)
            {
                string sCurrentString = s.Trim();
                if (sCurrentString == "FAuT")
                {
                    ret = sCurrentString;
                    break;
                }
                else if (sCurrentString == "SSw")
                {
                    ret = sCurrentString;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Gets the user accounts that have access to some value...
        /// </summary>
        /// <param name="values"></param>
        /// <param name="ptm"></param>
        /// <param name="username"></param>
        /// <returns></returns>
        public static List<PrireRia.Parm.ParmSuperUser> GetUsers(string values, System.Collections.Hashtable ptm, PrireRia.Parm.ParmSuperUser username, out bool hasuser)
        {
            List<PrireRia.Parm.ParmSuperUser> ret = new List<PrireRia.Parm.ParmSuperUser>();
            hasuser = false;
            string[] f = values.Split(',');
            foreach (string s in f)
            {
                string sCurrentString = s.Trim();
                if ((sCurrentString != "FAuT") && (sCurrentString != "SSw"))
                {
                    if ((sCurrentString != null) && (ptm[sCurrentString] != null))
                    {
                        if (username != null)
                        {
                            if ((sCurrentString == username.Key) || (sCurrentString == username.User))
                            {
                                hasuser = true;
                            }
                        }
                        PrireRia.Parm.ParmSuperUser pi = (PrireRia.Parm.ParmSuperUser)ptm[sCurrentString];
                        ret.Add(pi);
                    }

                    if (username != null)
                    {
                        if (username.IsAdmin)
                        {
                            hasuser = true;
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Gets the meter number for the given string in code
        /// </summary>
        /// <param name="meterstring"></param>
        /// <returns></returns>
        public static string GetMeterNumberFromMeterString(string meterstring)
        {
            string ret = string.Empty;
            switch (meterstring)
            {
                case "CheckSonic":
                    ret = "61";
                    break;
                case "CheckSonic2":
                    ret = "62";
                    break;
                case "QSonic3":
                    ret = "63";
                    break;
                case "QSonicAtom":
                    ret = "64";
                    break;
                case "QSonic5":
                    ret = "65";
                    break;
                case "QSonicPlus":
                    ret = "66";
                    break;
                case "QSonicMax":
                    ret = "68";
                    break;
                case "CheckSonicVX":
                    ret = "70";
                    break;
                case "CheckSonicVX3":
                    ret = "71";
                    break;
                default:
                    break;
            }
            return ret;
        }

        /// <summary>
        /// method to open to windows document folder
        /// </summary>
        /// <param name="filepath">filepath to go to</param>
        public static void OpenWindowsFolder(string filepath)
        {
            try
            {
                System.Diagnostics.Process.Start(System.IO.Directory.GetParent(filepath).ToString());
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }

        }

        /// <summary>
        /// METHOD TO SEND MAIL VIA MAPI (MESSAGING API) FROM WPFMAIN
        /// </summary>
        /// <param name="to">string array of recipients in TO</param>
        /// <param name="cc">string array of recipients in CC</param>
        /// <param name="bcc">string array of recipients in BCC</param>
        /// <param name="subject">string subject of email message</param>
        /// <param name="body">string body of email message</param>
        /// <param name="attachments">string array attachments files to send</param>
        /// <returns></returns>
        public static int SendEMail(string[] to, string[] cc, string[] bcc, string subject, string body, string[] attachments)
        {
            MAPI mapi = new MAPI();

            foreach (string recipient in to)
            {
                mapi.AddRecipientTo(recipient);
            }

            foreach (string recipient in cc)
            {
                mapi.AddRecipientCC(recipient);
            }

            if (bcc != null)
            {
                foreach (string recipient in bcc)
                {
                    mapi.AddRecipientBCC(recipient);
                }
            }

            foreach (string filepath in attachments)
            {
                mapi.AddAttachment(filepath);
            }
            return mapi.SendMailPopup(subject, body);
        }

        /// <summary>
        /// gets the actual unit name from the unit string
        /// </summary>
        /// <param name="unitstring">unit string</param>
        /// <returns>actual unit name or empty string if unit name does not match exactly</returns>
        public static string GetTrueUnitNameFromUnitString(string unitstring)
        {
            string ret = string.Empty;

            switch (unitstring)
            {
                case ("UnNone"):
                    ret = string.Empty;
                    break;
                case "UnOhm":
                    ret = "amp";
                    break;
                case "UnGradCelsius":
                    ret = "°C";
                    break;
                case "UnGradFahrenheit":
                    ret = "°F";
                    break;
                case "UnGradKelvin":
                    ret = "K";
                    break;
                case "UnVolt":
                    ret = "v";
                    break;
                case "UnBar":
                    ret = "bar";
                    break;
                case "UnPsi":
                    ret = "psi";
                    break;
                case "UnKilogramPerCbm":
                    ret = "kg/m³";
                    break;
                case "UnLbPerCbm":
                    ret = "lb/m³";
                    break;
                case "UnLbPerCft":
                    ret = "lb/ft³";
                    break;
                case "UnPascalSecond":
                    ret = "Pa s";
                    break;
                case "UnCentipoise":
                    ret = "cP";
                    break;
                case "UnLbForceSecondPerSft":
                    ret = "lbf s/ft²";
                    break;
                case "UnLbForceHourPerSft":
                    ret = "lbf h/ft²";
                    break;
                case "UnMolPercent":
                    ret = "%";
                    break;
                case "UnFeet":
                    ret = "ft";
                    break;
                case "UnWattHourPerMol":
                    ret = "Wh/mol";
                    break;
                case "UnKiloJoulePerMol":
                    ret = "kJ/mol";
                    break;
                case "UnCbmPerKilogram":
                    ret = "m³/kg";
                    break;
                case "UnCftPerLb":
                    ret = "ft³/lb";
                    break;
                case "UnCcmPerGram":
                    ret = "cm³/g";
                    break;
                case "UnSquaremeter":
                    ret = "m²";
                    break;
                case "UnSquareInches":
                    ret = "in²";
                    break;
                case "UnSquareFeet":
                    ret = "ft²";
                    break;
                case "UnInches":
                    ret = "in";
                    break;
                case "UnMilliMeter":
                    ret = "mm";
                    break;
                case "UnMeter":
                    ret = "m";
                    break;
                case "UnSmPerSecond":
                    ret = "m²/s";
                    break;
                case "UnScmPerSecond":
                    ret = "cm²/s";
                    break;
                case "UnCentistokes":
                    ret = "cSt";
                    break;
                case "UnSftPerSecond":
                    ret = "ft²/s";
                    break;
                case "UnSquareInchPerSecond":
                    ret = "in²/s";
                    break;
                case "UnInverseFahrenheit":
                    ret = "1/°F";
                    break;
                case "UnInverseGrad":
                    ret = "1/°C";
                    break;
                case "UnInverseKelvin":
                    ret = "1/K";
                    break;
                case "UnMegaPascal":
                    ret = "MPa";
                    break;
                case "UnGrad":
                    ret = "°";
                    break;
                case "UnHertz":
                    ret = "Hz";
                    break;
                case "UnMeterPerHour":
                    ret = "m/h";
                    break;
                case "UnFeetPerHour":
                    ret = "ft/h";
                    break;
                case "UnFeetPerSecond":
                    ret = "ft/s";
                    break;
                case "UnMeterPerSecond":
                    ret = "m/s";
                    break;
                case "UnPercent":
                    ret = "%";
                    break;
                case "UnCbmPerHour":
                    ret = "m³/hr";
                    break;
                case "UnCbmPerSecond":
                    ret = "m³/s";
                    break;
                case "UnLiterPerHour":
                    ret = "l/hr";
                    break;
                case "UnLiterPerSecond":
                    ret = "l/s";
                    break;
                case "UnCftPerHour":
                    ret = "ft³/hr";
                    break;
                case "UnCftPerSecond":
                    ret = "ft³/s";
                    break;
                case "UnImpPerCbm":
                    ret = "1/m³";
                    break;
                case "UnImpPerLiter":
                    ret = "1/l";
                    break;
                case "UnImpPerCft":
                    ret = "1/ft³";
                    break;
                case "UnCbm":
                    ret = "m³";
                    break;
                case "UnLiter":
                    ret = "l";
                    break;
                case "UnCft":
                    ret = "ft³";
                    break;
                case "UnSecond":
                    ret = "s";
                    break;

                ///db version
                case "UndB":
                    ret = "dB";
                    break;
                case "SwirlAngle":
                    ret = "°"; //SwirlAngle
                    break;
                case "UnMegajoule":
                    ret = "MJ";
                    break;
                case "UnBtu":
                    ret = "BTU";
                    break;
                case "UnMegajoulePerCbm":
                    ret = "MJ/m³";
                    break;
                case "UnBtuPerCft":
                    ret = "BTU/ft³";
                    break;
                case "UnImpPerMegajoule":
                    ret = "1/MJ";
                    break;
                case "UnImpPerBtu":
                    ret = "1/BTU";
                    break;
                case "UnMillibar":
                    ret = "mbar";
                    break;
                case "UnKilogram":
                    ret = "kg";
                    break;
                case "UnLb":
                    ret = "lb";
                    break;
                case "UnKilogramPerHour":
                    ret = "kg/h";
                    break;
                case "UnLbPerHour":
                    ret = "lb/h";
                    break;

                default:
                    break;

            }
            return ret;
        }

        /// <summary>
        /// method to delete the folder in the devices/configuration directory and recreate it empty
        /// </summary>
        /// <param name="metername">name of the meter whose configuration folder holds the folder</param>
        /// <param name="foldername">name of the folder</param>
        /// <param name="recursive">if true, deletes all the subdirectories</param>
        public static void DeleteFolderAndRecreate(string metername, string foldername, bool recursive)
        {
            // if something exists..., then delete it
            if (Directory.Exists(PrireRia.Utils.Utils.GetDevicesMeterConfigurationFolder(metername) + foldername))
            {
                string path = PrireRia.Utils.Utils.GetDevicesMeterConfigurationFolder(metername) + foldername;
                ///Delete folder
                SetAttributesNormal(new DirectoryInfo(path));
                Directory.Delete(path, recursive);

            }
            //make sure that the directory exists...
            if (!Directory.Exists(PrireRia.Utils.Utils.GetDevicesMeterConfigurationFolder(metername) + foldername))
            {
                Directory.CreateDirectory(PrireRia.Utils.Utils.GetDevicesMeterConfigurationFolder(metername) + foldername);
            }
        }

        /// <summary>
        /// method to compare the version of the core afb with the version passed in
        /// </summary>
        /// <param name="AFBMeter">meter holding the afbs to compare</param>
        /// <param name="baseVersion">the base version to check versions against</param>
        /// <param name="equal">if true, then equal to operator</param>
        /// <returns>true if afb version is newer than (or equal to) baseVersion</returns>
        public static bool CompareVersions(PrireRia.Meters.Meter AFBMeter, Version baseVersion, bool equal = true)
        {
            bool t = false;
            int comp = PrireRia.Utils.Utils.GetVersion(AFBMeter, "CoreNGQ").CompareTo(baseVersion);
            if (equal && comp >= 0)
            {
                t = true;
            }
            else if (!equal && comp > 0)
            {
                t = true;
            }
            return t;
        }

        /// <summary>
        /// method to get the version
        /// </summary>
        /// <param name="AFBMeter">meter holding the afbs</param>
        /// <param name="name">name</param>
        /// <returns></returns>
        public static Version GetVersion(PrireRia.Meters.Meter AFBMeter, string name)
        {
            Version t = new Version();
            foreach (PrireRia.Meters.AFBFile f in AFBMeter.AFBs)
            {
                if (f.Name.Contains(name))
                {
                    t = new Version(f.Version);
                    break;
                }
            }
            return t;
        }


        /// <summary>
        /// method to get the type of unit based on unit types
        /// </summary>
        /// <param name="usunit"></param>
        /// <param name="metricunit"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private static string SetUnitClass(string usunit, string metricunit, PrireRia.Utils.Utils.EUnit type)
        {
            string ret = string.Empty;
            switch (type)
            {
                case PrireRia.Utils.Utils.EUnit.IMPERIAL:
                    ret = usunit;
                    break;
                case PrireRia.Utils.Utils.EUnit.METRIC:
                    ret = metricunit;
                    break;
            }
            return ret;
        }

        public enum EUnit
        {
            IMPERIAL,
            METRIC
        }

        /// <summary>
        /// method to set the default units of each physical class into the hashtable
        /// </summary>
        /// <param name="meter"></param>
        /// <param name="unitdefvalues"></param>
        /// <param name="type"></param>
        public static void SetDefaultUnitClass(PrireRia.Meters.Meter meter, Hashtable unitdefvalues, PrireRia.Utils.Utils.EUnit type)
        {
            unitdefvalues["PhSpeed"] = SetUnitClass("UnFeetPerSecond", "UnMeterPerSecond", type);
            if (meter.Version28)
            {
                unitdefvalues["PhKinViscosity"] = SetUnitClass("UnSftPerSecond", "UnSmPerSecond", type);
                unitdefvalues["PhArea"] = SetUnitClass("UnSquareFeet", "UnSquaremeter", type);
                unitdefvalues["PhLength"] = SetUnitClass("UnInches", "UnMeter", type);
                unitdefvalues["PhVolSpec"] = SetUnitClass("UnCftPerLb", "UnCbmPerKilogram", type);
                unitdefvalues["PhMolCalorificVal"] = SetUnitClass("UnWattHourPerMol", "UnKiloJoulePerMol", type);
                unitdefvalues["PhDynViscosity"] = SetUnitClass("UnCentipoise", "UnPascalSecond", type);
            }
            else
            {
                unitdefvalues["PhLength"] = SetUnitClass("UnFeet", "UnMeter", type);
                unitdefvalues["PhArea"] = SetUnitClass("UnSquaremeter", "UnSquaremeter", type);
                unitdefvalues["PhMolCalorificVal"] = SetUnitClass("UnKiloJoulePerMol", "UnKiloJoulePerMol", type);
                unitdefvalues["PhTempCoefficient"] = SetUnitClass("UnInverseFahrenheit", "UnInverseGrad", type);
            }
            unitdefvalues["PhVolNorm"] = SetUnitClass("UnCft", "UnCbm", type);
            unitdefvalues["PhVolNormMeas"] = SetUnitClass("UnCft", "UnCbm", type);
            unitdefvalues["PhVol"] = SetUnitClass("UnCft", "UnCbm", type);
            unitdefvalues["PhVolMeas"] = SetUnitClass("UnCft", "UnCbm", type);
            unitdefvalues["PhMass"] = SetUnitClass("UnLb", "UnKilogram", type);
            unitdefvalues["PhMassMeas"] = SetUnitClass("UnLb", "UnKilogram", type);
            unitdefvalues["PhEnergy"] = SetUnitClass("UnBtu", "UnMegajoule", type);
            unitdefvalues["PhEnergyMeas"] = SetUnitClass("UnBtu", "UnMegajoule", type);
            unitdefvalues["PhAbsPress"] = SetUnitClass("UnPsi", "UnBar", type);
            unitdefvalues["PhRelPress"] = SetUnitClass("UnPsi", "UnBar", type);
            unitdefvalues["PhDiffPress"] = SetUnitClass("UnPsi", "UnMillibar", type);
            unitdefvalues["PhTemp"] = SetUnitClass("UnGradFahrenheit", "UnGradCelsius", type);
            unitdefvalues["PhVolConvFact"] = SetUnitClass("UnImpPerCft", "UnImpPerCbm", type);
            unitdefvalues["PhEnergyConvFact"] = SetUnitClass("UnImpPerBtu", "UnImpPerMegajoule", type);
            unitdefvalues["PhVolNormFlowrate"] = SetUnitClass("UnCftPerHour", "UnCbmPerHour", type);
            unitdefvalues["PhVolFlowrate"] = SetUnitClass("UnCftPerHour", "UnCbmPerHour", type);
            unitdefvalues["PhMassFlowrate"] = SetUnitClass("UnLbPerHour", "UnKilogramPerHour", type);
            unitdefvalues["PhEnergyFlowrate"] = SetUnitClass("UnBtuPerHour", "UnMegajoulePerHour", type);
            unitdefvalues["PhVolCalorificVal"] = SetUnitClass("UnBtuPerCft", "UnMegajoulePerCbm", type);
            unitdefvalues["PhDensity"] = SetUnitClass("UnLbPerCft", "UnKilogramPerCbm", type);
            unitdefvalues["PhMassConvFact"] = SetUnitClass("UnImpPerLb", "UnImpPerKilogram", type);
        }

        /// <summary>
        /// get the unitstring from the true number name
        /// </summary>
        /// <param name="unitstring">true unit name</param>
        /// <returns>unit string or empty string if not found</returns>
        public static string GetUnitStringFromTrueUnitName(string unitstring)
        {
            string ret = string.Empty;

            switch (unitstring)
            {
                case(""):
                    ret = string.Empty;
                    break;
                case "amp":
                    ret = "UnOhm";
                    break;
                case "°C":
                    ret = "UnGradCelsius";
                    break;
                case "°F":
                    ret = "UnGradFahrenheit";
                    break;
                case "K":
                    ret = "UnGradKelvin";
                    break;
                case "v":
                    ret = "UnVolt";
                    break;
                case "bar":
                    ret = "UnBar";
                    break;
                case "psi":
                    ret = "UnPsi";
                    break;
                case "kg/m³":
                    ret = "UnKilogramPerCbm";
                    break;
                case "lb/m³":
                    ret = "UnLbPerCbm";
                    break;
                case "lb/ft³":
                    ret = "UnLbPerCft";
                    break;
                case "Pa s":
                    ret = "UnPascalSecond";
                    break;
                case "cP":
                    ret = "UnCentipoise";
                    break;
                case "lbf s/ft²":
                    ret = "UnLbForceSecondPerSft";
                    break;
                case "lbf h/ft²":
                    ret = "UnLbForceHourPerSft";
                    break;
                case "UnNone":
                    ret = string.Empty;
                    break;
                case "ft":
                    ret = "UnFeet";
                    break;
                case "Wh/mol":
                    ret = "UnWattHourPerMol";
                    break;
                case "kJ/mol":
                    ret = "UnKiloJoulePerMol";
                    break;
                case "m³/kg":
                    ret = "UnCbmPerKilogram";
                    break;
                case "ft³/lb":
                    ret = "UnCftPerLb";
                    break;
                case "cm³/g":
                    ret = "UnCcmPerGram";
                    break;
                case "m²":
                    ret = "UnSquaremeter";
                    break;
                case "in²":
                    ret = "UnSquareInches";
                    break;
                case "ft²":
                    ret = "UnSquareFeet";
                    break;
                case "in":
                    ret = "UnInches";
                    break;
                case "mm":
                    ret = "UnMilliMeter";
                    break;
                case "m":
                    ret = "UnMeter";
                    break;
                case "m²/s":
                    ret = "UnSmPerSecond";
                    break;
                case "cm²/s":
                    ret = "UnScmPerSecond";
                    break;
                case "cSt":
                    ret = "UnCentistokes";
                    break;
                case "ft²/s":
                    ret = "UnSftPerSecond";
                    break;
                case "in²/s":
                    ret = "UnSquareInchPerSecond";
                    break;
                case "1/°F":
                    ret = "UnInverseFahrenheit";
                    break;
                case "1/°C":
                    ret = "UnInverseGrad";
                    break;
                case "1/K":
                    ret = "UnInverseKelvin";
                    break;
                case "MPa":
                    ret = "UnMegaPascal";
                    break;
                case "°":
                    ret = "UnGrad";
                    break;
                case "Hz":
                    ret = "UnHertz";
                    break;
                case "m/h":
                    ret = "UnMeterPerHour";
                    break;
                case "ft/h":
                    ret = "UnFeetPerHour";
                    break;
                case "ft/s":
                    ret = "UnFeetPerSecond";
                    break;
                case "m/s":
                    ret = "UnMeterPerSecond";
                    break;
                case "%":
                    ret = "UnPercent";
                    break;
                case "m³/hr":
                    ret = "UnCbmPerHour";
                    break;
                case "m³/s":
                    ret = "UnCbmPerSecond";
                    break;
                case "l/hr":
                    ret = "UnLiterPerHour";
                    break;
                case "l/s":
                    ret = "UnLiterPerSecond";
                    break;
                case "ft³/hr":
                    ret = "UnCftPerHour";
                    break;
                case "ft³/s":
                    ret = "UnCftPerSecond";
                    break;
                case "1/m³":
                    ret = "UnImpPerCbm";
                    break;
                case "1/l":
                    ret = "UnImpPerLiter";
                    break;
                case "1/ft³":
                    ret = "UnImpPerCft";
                    break;
                case "m³":
                    ret = "UnCbm";
                    break;
                case "l":
                    ret = "UnLiter";
                    break;
                case "ft³":
                    ret = "UnCft";
                    break;
                case "s":
                    ret = "UnSecond";
                    break;

                ///db version
                case "dB":
                    ret = "UndB";
                    break;
            }

            return ret;
        }

        /// <summary>
        /// converts the unit string into a usable unit for translation files and meter servicing tools 
        /// </summary>
        /// <param name="tagValue">unit string</param>
        /// <param name="units">unit class</param>
        /// <param name="version28">if it's a version28 or not</param>
        /// <param name="preferences">current meter preferences</param>
        /// <returns></returns>
        public static string ConvertUnitStringToNumeric(string tagValue, string units, bool version28, Preferences preferences)
        {
            string retVal = tagValue;
            switch (units)
            {
                case "US":
                    switch (retVal)
                    {
                        case ("UnNone"):
                            retVal = string.Empty;
                            break;
                        case "UnOhm":
                            retVal = "amp";
                            break;
                        case "UnGradCelsius":
                        case "UnGradFahrenheit":
                        case "UnGradKelvin":
                            retVal = "°F";
                            break;
                        case "UnVolt":
                            retVal = "v";
                            break;
                        case "UnMillibar":
                        case "UnMilliBar":
                        case "UnKilopascal":
                        case "UnMegaPascal":
                        case "UnKgPerScm":
                        case "UnPsi":
                        case "UnBar":
                            if (preferences.PressureType == PrireRia.Utils.Utils.PressureGauge)
                            {
                                retVal = "Psig";
                            }
                            else
                            {
                                retVal = "Psia";
                            }
                            break;
                        case "UnKilogramPerCbm":
                        case "UnLbPerCbm":
                        case "UnLbPerCft":
                            retVal = "lb/ft³";
                            break;
                        case "UnCentipoise":
                        case "UnLbForceSecondPerSft":
                        case "UnLbForceHourPerSft":
                        case "UnPascalSecond":
                            retVal = "cP";
                            break;
                        case "UnMolPercent":
                        case "UnImpPercent":
                            retVal = "%";
                            break;
                        case "UnFeet":
                        case "UnMilliMeter":
                        case "UnInches":
                        case "UnMeter":
                            if (version28)
                            {
                                retVal = "in";
                            }
                            else
                            {
                                retVal = "ft";
                            }
                            break;
                        case "UnWattHourPerMol":
                        case "UnKiloJoulePerMol":
                            retVal = "Wh/mol";
                            break;
                        case "UnCbmPerKilogram":
                        case "UnCftPerLb":
                        case "UnCcmPerGram":
                            retVal = "ft³/lb";
                            break;
                        case "UnSmPerSecond":
                        case "UnScmPerSecond":
                        case "UnCentistokes":
                        case "UnSftPerSecond":
                        case "UnSquareInchPerSecond":
                            retVal = "ft²/s";
                            break;
                        case "UnSquaremeter":
                        case "UnSquareInches":
                        case "UnSquareFeet":
                            retVal = "ft²";
                            break;
                        case "UnInverseFahrenheit":
                        case "UnInverseGrad":
                        case "UnInverseKelvin":
                            retVal = "1/°F";
                            break;
                        case "UnGrad":
                            retVal = "°";
                            break;
                        case "UnHertz":
                            retVal = "Hz";
                            break;
                        case "UnMeterPerSecond":
                        case "UnMeterPerHour":
                        case "UnFeetPerHour":
                        case "UnFeetPerSecond":
                            retVal = "ft/s";
                            break;
                        case "UnPercent":
                            retVal = "%";
                            break;
                        case "UnCbmPerHour":
                        case "UnCbmPerSecond":
                        case "UnLiterPerHour":
                        case "UnLiterPerSecond":
                        case "UnCftPerHour":
                        case "UnCftPerSecond":
                            retVal = "ft³/hr";
                            break;
                        case "UnImpPerCbm":
                        case "UnImpPerLiter":
                        case "UnImpPerCft":
                            retVal = "1/ft³";
                            break;
                        case "UnCbm":
                        case "UnLiter":
                        case "UnCft":
                            retVal = "ft³";
                            break;
                        case "UnSecond":
                            retVal = "s";
                            break;
                        case "UndB":
                            retVal = "dB";
                            break;
                        default:
                            break;
                    }
                    break;
                case "METRIC":
                    //set units to metric units
                    switch (retVal)
                    {
                        case ("UnNone"):
                            retVal = string.Empty;
                            break;
                        case "UnOhm":
                            retVal = "amp";
                            break;
                        case "UnGradCelsius":
                        case "UnGradFahrenheit":
                        case "UnGradKelvin":
                            retVal = "°C";
                            break;
                        case "UnVolt":
                            retVal = "v";
                            break;
                        case "UnMillibar":
                        case "UnMilliBar":
                        case "UnKilopascal":
                        case "UnMegaPascal":
                        case "UnKgPerScm":
                        case "UnPsi":
                        case "UnBar":
                            if (!string.IsNullOrEmpty(preferences.MetricPressureUnits))
                            {
                                if (preferences.PressureType == PrireRia.Utils.Utils.PressureGauge)
                                {
                                    switch (preferences.MetricPressureUnits)
                                    {
                                        case "BAR":
                                            retVal = "bar-g";
                                            break;
                                        case "MPA":
                                            retVal = "MPa-g";
                                            break;
                                    }
                                }
                                else
                                {
                                    switch (preferences.MetricPressureUnits)
                                    {
                                        case "BAR":
                                            retVal = "bar-a";
                                            break;
                                        case "MPA":
                                            retVal = "MPa";
                                            break;
                                    }
                                }
                            }
                            else
                            {
                                retVal = "bar";
                            }
                            break;
                        case "UnKilogramPerCbm":
                        case "UnLbPerCbm":
                        case "UnLbPerCft":
                            retVal = "kg/m³";
                            break;
                        case "UnCentipoise":
                        case "UnLbForceSecondPerSft":
                        case "UnLbForceHourPerSft":
                        case "UnPascalSecond":
                            retVal = "Pa s";
                            break;
                        case "UnMolPercent":
                        case "UnImpPercent":
                            retVal = "%";
                            break;
                        case "UnFeet":
                        case "UnMilliMeter":
                        case "UnInches":
                        case "UnMeter":
                            retVal = "m";
                            break;
                        case "UnWattHourPerMol":
                        case "UnKiloJoulePerMol":
                            retVal = "kJ/mol";
                            break;
                        case "UnCbmPerKilogram":
                        case "UnCftPerLb":
                        case "UnCcmPerGram":
                            retVal = "m³/kg";
                            break;
                        case "UnSquaremeter":
                        case "UnSquareInches":
                        case "UnSquareFeet":
                            retVal = "m²";
                            break;
                        case "UnSmPerSecond":
                        case "UnScmPerSecond":
                        case "UnCentistokes":
                        case "UnSftPerSecond":
                        case "UnSquareInchPerSecond":
                            retVal = "m²/s";
                            break;
                        case "UnInverseFahrenheit":
                        case "UnInverseGrad":
                        case "UnInverseKelvin":
                            retVal = "1/°C";
                            break;
                        case "UnGrad":
                            retVal = "°";
                            break;
                        case "UnHertz":
                            retVal = "Hz";
                            break;
                        case "UnMeterPerSecond":
                        case "UnMeterPerHour":
                        case "UnFeetPerHour":
                        case "UnFeetPerSecond":
                            retVal = "m/s";
                            break;
                        case "UnPercent":
                            retVal = "%";
                            break;
                        case "UnCbmPerHour":
                        case "UnCbmPerSecond":
                        case "UnLiterPerHour":
                        case "UnLiterPerSecond":
                        case "UnCftPerHour":
                        case "UnCftPerSecond":
                            retVal = "m³/hr";
                            break;
                        case "UnImpPerCbm":
                        case "UnImpPerLiter":
                        case "UnImpPerCft":
                            retVal = "1/m³";
                            break;
                        case "UnCbm":
                        case "UnLiter":
                        case "UnCft":
                            retVal = "m³";
                            break;
                        case "UnSecond":
                            retVal = "s";
                            break;
                        case "UndB":
                            retVal = "dB";
                            break;
                        default:
                            break;
                    }
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// method to remove the read only attribute from the file if it's not read only
        /// </summary>
        /// <param name="fi">path to the file</param>
        public static void SetFileAttributesNormal(FileInfo fi)
        {
            try
            {
                ///If file exists...
                if (fi.Exists)
                {
                    fi.Attributes = FileAttributes.Normal;
                }
            }
            catch (Exception ex)
            {
                WriteDebug("Unable to set permissions");
                WriteException(ex);
            }
        }

        /// <summary>
        /// method to return the real unit name in terms of standard unit names
        /// </summary>
        /// <param name="parmitem"></param>
        /// <param name="unitclass"></param>
        /// <returns></returns>
        public static string GetRealUnitName(PrireRia.Parm.ParmItem parmitem, bool unitclass = false)
        {
            string ret = string.Empty;
            string unit = parmitem.Un;
            if (parmitem.Un == "UnPhDefault")
            {
                if (parmitem.DefaultUnits.Contains(parmitem.Ph))
                {
                    unit = parmitem.DefaultUnits[parmitem.Ph].ToString();
                }
            }

            if (unitclass)
            {
                unit = parmitem.Val;
                if (parmitem.Val == "UnPhDefault")
                {
                    if (parmitem.DefaultUnits.ContainsKey(parmitem.Ph))
                    {
                        unit = parmitem.DefaultUnits[parmitem.Ph].ToString();
                    }
                }
            }

            switch (parmitem.SonicUnits)
            {
                case "US":
                    ret = ConvertUnitStringToNumeric(unit, parmitem.SonicUnits, parmitem.Version28, parmitem.Preferences);
                    break;
                case "METRIC":
                    //set units to metric units
                    ret = ConvertUnitStringToNumeric(unit, parmitem.SonicUnits, parmitem.Version28, parmitem.Preferences);
                    break;
            }
            return ret;
        }

        public static string ConvertToUserValue(PrireRia.Parm.ParmItem parmitem, string format)
        {
            string ret = parmitem.Val;
            string unit = parmitem.Un;
            if (unit == "UnPhDefault")
            {
                unit = parmitem.DefaultUnits[parmitem.Ph].ToString();
            }

            switch (parmitem.SonicUnits)
            {
                case "US":
                    ret = Math.Round(PrireRia.Utils.ConversionFactors.ConvertFromMeterToUSValue(Convert.ToDouble(parmitem.Val), unit, parmitem.Preferences, parmitem.Version28, parmitem.Ph), 6).ToString(format);
                    break;
                case "METRIC":
                    //set units to metric units
                    ret = Math.Round(PrireRia.Utils.ConversionFactors.ConvertFromMeterToMetricValue(Convert.ToDouble(parmitem.Val), unit, parmitem.Preferences, true, parmitem.Version28, parmitem.Ph), 6).ToString(format);
                    break;
            }
            return ret;

        }

        public static string ConvertFromUserValue(PrireRia.Parm.ParmItem parmitem, string userval, string format = "")
        {
            string ret = parmitem.Val;
            string unit = parmitem.Un;
            if (unit == "UnPhDefault")
            {
                unit = parmitem.DefaultUnits[parmitem.Ph].ToString();
            }

            //does not include when with PhDefault
            if (parmitem.SonicUnits == PrireRia.Utils.Utils.UnitsUS)
            {
                ret = PrireRia.Utils.ConversionFactors.ConvertFromUSValueToMeter(Convert.ToDouble(userval), unit, parmitem.Preferences, parmitem.Version28, parmitem.Ph).ToString(format);
            }
            else
            {
                ret = PrireRia.Utils.ConversionFactors.ConvertFromMetricValueToMeter(Convert.ToDouble(userval), unit, parmitem.Preferences, true, parmitem.Version28, parmitem.Ph).ToString(format);
            }
            return ret;
        }
        /// <summary>
        /// method to set attributes to normal for all directories and files
        /// MEthod should be able to deal with
        /// 1. PermissionReset Error on reset file permissions for write...
        ///     Error cannot find the file specified inside
        /// 2. IOexception on 'junction points'
        /// </summary>
        /// <param name="dir"></param>
        public static void SetAttributesNormal(DirectoryInfo dir)
        {
            try
            {
                ///Does directory exist? (Will fail due race condittions otherwise)
                if (Directory.Exists(dir.FullName))
                {
                    foreach (DirectoryInfo subDir in dir.GetDirectories())
                    {
                        //make sure directory exists...
                        if (Directory.Exists(subDir.FullName))
                        {
                            SetAttributesNormal(subDir);
                            subDir.Attributes = FileAttributes.Normal;
                        }
                    }

                    foreach (FileInfo fileInfo in dir.GetFiles())
                    {
                        fileInfo.Attributes = FileAttributes.Normal;
                    }
                }
            }
            catch (Exception ex)
            {
                WriteDebug("Unable to set permissions");
                WriteException(ex);
            }
        }

        /// <summary>
        /// Method to get the farc path for a given device
        /// </summary>
        /// <param name="metername"></param>
        /// <returns></returns>
        public static string GetFarcPath(string metername)
        {
            string farcpath = GetDevicesMeterConfigurationFolder("") + "\\NGQ_Standard_2015_04.farc";
            if (File.Exists(GetDevicesMeterConfigurationFolder(metername) + "\\NGQ_Standard.farc"))
            {
                farcpath = GetDevicesMeterConfigurationFolder(metername) + "\\NGQ_Standard.farc";
            }
            return farcpath;
        }

        /// <summary>
        /// method to convert ip string into hex
        /// </summary>
        /// <param name="ipstring">the ip address string</param>
        /// <returns>the hex value of the ip address</returns>
        public static string IpStringToHexIp(string ipstring)
        {
            string ret = string.Empty;
            try
            {
                string[] ipaddresses = ipstring.Split('.');
                foreach (string part in ipaddresses)
                {
                    int temp = Convert.ToInt32(part);
                    ret += temp.ToString("X2");
                }
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
            return ret;
        }

        /// <summary>
        /// copies the meterconfiguration
        /// This method will make copy of the meterconfiguration all for PRS
        /// with the addition of hidden paths
        /// </summary>
        /// <param name="main">the meter configuration to copy and make paths from</param>
        /// <returns>a copy of the metconfiguration with default paths for non-prs</returns>
        public static PrireRia.Meters.PathConfigurations CopyAndAddHiddenPaths(PrireRia.Meters.PathConfigurations main)
        {
            PrireRia.Meters.PathConfigurations metertoreturn = new PrireRia.Meters.PathConfigurations() { MeterType = main.MeterType, MeterTypeName = main.MeterTypeName };
            metertoreturn.Paths = new List<PrireRia.Meters.PathConfiguration>();
            foreach (PrireRia.Meters.PathConfiguration p in main.Paths)
            {
                PrireRia.Meters.PathConfiguration newpath = new PrireRia.Meters.PathConfiguration();
                newpath.DisplayNumber = p.DisplayNumber;
                newpath.PathDirection = p.PathDirection;
                newpath.PathLabel = p.PathLabel;
                newpath.PathNumber = p.PathNumber;
                newpath.PathType = p.PathType;
                newpath.PairedPath = p.PairedPath;
                metertoreturn.Paths.Add(newpath);
            }

            if (main.MeterType == PrireRia.Meters.eMeterType.Meter_Type_74)
            {
                PrireRia.Meters.PathConfiguration B1cw = new PrireRia.Meters.PathConfiguration() { PathNumber = 6, DisplayNumber = 6, PathDirection = PrireRia.Meters.ePathDirection.Clockwise, PathType = PrireRia.Meters.ePathType.Swirl, PathLabel = "B1CW", PairedPath = 7 };
                PrireRia.Meters.PathConfiguration B1cww = new PrireRia.Meters.PathConfiguration() { PathNumber = 7, DisplayNumber = 7, PathDirection = PrireRia.Meters.ePathDirection.CounterClockwise, PathType = PrireRia.Meters.ePathType.Swirl, PathLabel = "B1CCW", PairedPath = 6 };
                metertoreturn.Paths.Add(B1cw);
                metertoreturn.Paths.Add(B1cww);
            }

            return metertoreturn;
        }


        /// <summary>
        /// method to import an AFB to the tree view and add it to the list of AFBs and perform the import...
        /// this is used for the toolbox, and for importing AFBs on the AFB tree and upgrading/downgrading within afb tree
        /// </summary>
        /// <param name="name">name of the afb</param>
        /// <param name="module">module of the afb to create</param>
        /// <param name="metername">name of the meter</param>
        /// <param name="ptm">ptm to load the afb into</param>
        /// <param name="filesedited">list of files edited</param>
        /// <param name="parfile">par path of the parameter file to import</param>
        /// <param name="deffile">defs path of the parameter file to import</param>
        public static void AddAFB(string name, string module, string metername, PrireRia.Parm.ParmTreeManager ptm, List<string> filesedited, string parfile, string deffile)
        {
            try
            {
                ptm.CreateAFB(name, parfile, deffile);
                AddFilesEdited(filesedited, parfile, string.Empty, string.Empty);

                ///After afb created, load par file.
                ptm.LoadPar(parfile, deffile, name);

                string farcpath = GetFarcPath(metername);
                PrireRia.Parm.FarcManager farcmanager = new PrireRia.Parm.FarcManager();
                farcmanager.Load(farcpath);

                List<PrireRia.Parm.ParmValue> invalids = ptm.CheckIfValid(farcmanager, name, module, true);

                ///Load defaults for paths and values currently existing in par file and then save paths, values, defaults, and new values to the par file
                farcmanager.WriteFARCToAFB(parfile, invalids, ptm);
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
        }

        /// <summary>
        /// method to get the string value from the enumxlator based on index
        /// </summary>
        /// <param name="enumxlator">enumxlator to look in</param>
        /// <param name="index">index to find value for</param>
        /// <returns></returns>
        public static string GetStringFromEnumXlatorByIndex(Hashtable enumxlator, int index)
        {
            string ret = string.Empty;
            try
            {
                foreach (DictionaryEntry s in enumxlator)
                {
                    if (((DODLEnumValue)s.Value).EnumIntValue == index)
                    {
                        ret = ((DODLEnumValue)s.Value).EnumStringValue;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
            return ret;
        }

        /// <summary>
        /// method to load the physical units hashtable hashed by name
        /// </summary>
        /// <param name="phclass">physical class name to load unit types from</param>
        public PrireRia.Parm.UnitTypes LoadUnitTypes(string phclass, XmlDocument unitDoc, Hashtable unitdefvalues)
        {
            PrireRia.Parm.UnitTypes ret = new PrireRia.Parm.UnitTypes() { Class = phclass };
            try
            {
                string xpathunits = "//PhyClasses/PhyClass[Key='" + phclass + "']/UnitList/UnEntry/Unit";
                foreach (XmlNode node in unitDoc.SelectNodes(xpathunits))
                {
                    PrireRia.Parm.UnitType nextnode = new PrireRia.Parm.UnitType() { Value = node.InnerText, Name = LoadUnitName("//Units/Unit", node.InnerText, unitDoc, unitdefvalues) };
                    ret.Units.Add(nextnode);
                }

                //load the default unit base on the units in this list...
                ret.DefaultUnit = unitdefvalues[phclass].ToString();

                PrireRia.Parm.UnitType dunit = new PrireRia.Parm.UnitType();
                dunit.Name = LoadUnitName("//Units/Unit", ret.DefaultUnit, unitDoc, unitdefvalues) + " (*)";
                dunit.Value = "UnPhDefault";
                ret.Units.Insert(0, dunit);
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
            return ret;
        }

        /// <summary>
        /// method to load a single unit name from the dynamic xml file
        /// </summary>
        /// <param name="baseString">the basestring path to find the unit</param>
        /// <param name="phname">the name of the physical unit/measurement</param>
        /// <param name="unitNames">the buffer of unit names to return a full name</param>
        /// <returns>the unit name</returns>
        public static string LoadUnitName(string baseString, string phname, XmlDocument unitDoc, Hashtable unitNames)
        {
            string xpath = baseString + "[Key='" + phname + "']/Label";
            XmlNode nodes = unitDoc.SelectSingleNode(xpath);
            return (string)unitNames[nodes.InnerText];
        }

        /// <summary>
        /// gets the enum value for the ParmItem
        /// </summary>
        /// <param name="ptm"></param>
        /// <param name="pi"></param>
        /// <returns></returns>
        public static string GetEnumValue(PrireRia.Parm.ParmTreeManager ptm, PrireRia.Parm.ParmItem pi)
        {
            string ret = string.Empty;
            string xpath = pi.XPath.Remove(pi.XPath.IndexOf('/'));
            pi.ParameterEnum = ptm.ParameterEnums[xpath + "." + (pi.Er.Replace("@~.", string.Empty))];
            foreach (PrireRia.Parm.ParameterEnum p in pi.ParameterEnum)
            {
                if (p.EnumVal == pi.Val)
                {
                    ret = p.TranslatedEnumVal;
                    break;
                }

                int temp;
                if (Int32.TryParse(pi.Val, out temp))
                {
                    if (p.EnumNumber == temp)
                    {
                        ret = p.TranslatedEnumVal;
                        break;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// method to convert hex into ip string
        /// </summary>
        /// <param name="hexstring">2 parts to hex (0a000001)</param>
        /// <returns>the ip string of hex</returns>
        /// <remarks>10.0.0.1</remarks>
        public static string HexIpToIpString(string hexstring)
        {
            string ret = string.Empty;
            try
            {
                string hstring = hexstring;
                List<string> strings = new List<string>();
                int max = 2;
                string current = string.Empty;
                for (int i = 0; i < hstring.Length; i++)
                {
                    current += hstring[i].ToString();
                    if (current.Length == max)
                    {
                        strings.Add(current);
                        current = string.Empty;
                    }
                }

                int first = Convert.ToInt32(strings[0], 16);
                int second = Convert.ToInt32(strings[1], 16);
                int third = Convert.ToInt32(strings[2], 16);
                int fourth = Convert.ToInt32(strings[3], 16);
                ret = string.Format("{0}.{1}.{2}.{3}", first, second, third, fourth);
            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
            return ret;
        }

        /// <summary>
        /// gets the current window of the application for a certain window type
        /// </summary>
        /// <param name="title">title of the window to find</param>
        /// <param name="windowtypes">optional, list of window types</param>
        /// <returns></returns>
        public static Window GetCurrentWindow(string title, List<Type> windowtypes = null)
        {
            Window curwindow = null;
            foreach (Window w in Application.Current.Windows)
            {
                if (w.Title.Contains(title))
                {
                    if (windowtypes == null || windowtypes.Contains(w.GetType()))
                    {
                        curwindow = w;
                        break;
                    }
                }
            }
            return curwindow;
        }

        /// <summary>
        /// gets the afb name by the module  
        /// </summary>
        /// <param name="parxpath"></param>
        /// <returns></returns>
        public static string GetAFBNameByModule(string parxpath, List<PrireRia.Meters.AFBFile> afbfiles, List<PrireRia.Meters.AFBFile> sfbfiles)
        {
            string ret = string.Empty;
            Regex module = new Regex(@"System.*Module_([0-9]+)");

            //test right away in case it's a modulye
            if (module.IsMatch(parxpath))
            {
                string mod = module.Match(parxpath).Groups[1].Value;
                ret = GetAFBName(afbfiles, mod, ret);
                ret = GetAFBName(sfbfiles, mod, ret);
            }
            return ret;
        }

        private static string GetAFBName(IEnumerable<PrireRia.Meters.AFBFile> afbs, string module, string afbname)
        {
            string ret = afbname;
            foreach (PrireRia.Meters.AFBFile afb in afbs)
            {
                if (afb.Module == module)
                {
                    ret = afb.Name;
                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// compares the before and after afb lists and removes the before list items that belong in the after list
        /// </summary>
        /// <param name="before">the list of AFBs before AFTER</param>
        /// <param name="after">the list of AFBs loaded AFTER LOAD OF A DIFFERENT AFB - means this is the task file or the afbs after the task file</param>
        public static void CompareBeforeAndAfter(List<PrireRia.Meters.AFBFile> before, List<PrireRia.Meters.AFBFile> after)
        {
            foreach (PrireRia.Meters.AFBFile file in after)
            {
                foreach (PrireRia.Meters.AFBFile son in before)
                {
                    if (file.Name == son.Name && file.Module == son.Module)
                    {
                        before.Remove(son);
                        break;  //breaks current loop
                    }
                }
            }
        }

        /// <summary>
        /// adds to the hashtable the key, value, value is complex data therefore it must be an object
        /// also handles if key already exists then it replaces value
        /// </summary>
        /// <param name="table">hashtable to put to</param>
        /// <param name="key">the key to find a value in the hashtable</param>
        /// <param name="value">value that the key returns</param>
        public static void AddToHashtable(Hashtable table, string key, object value)
        {
            if (table.ContainsKey(key))
            {
                table.Remove(key);
                table.Add(key, value);
            }
            else
            {
                table.Add(key, value);
            }
        }


        /// <summary>
        /// Adds the filepath in the list of files edited to be copied to register
        /// </summary>
        /// <param name="filesedited">list of files edited</param>
        /// <param name="pi">parameter item used to add path to list (either a ParmItem, ParmTreeChild or string path)</param>
        /// <param name="find">string to seek</param>
        /// <param name="replace">string to replace pathing</param>
        public static void AddFilesEdited(List<string> filesedited, object pi, string find = "", string replace = "")
        {
            ///Decare
            string location = string.Empty;

            ///Parmitem mapping of it's Parpath
            PrireRia.Parm.ParmItem item = pi as PrireRia.Parm.ParmItem;
            if (item != null)
            {
                location = item.ParPath;
            }
            else
            {
                //Parm tree item such as a module path
                PrireRia.Parm.ParmTreeItem tree = pi as PrireRia.Parm.ParmTreeItem;
                if (tree != null)
                {
                    location = tree.ParPath;
                }
                else
                {
                    string path = pi as string;
                    if (path != null)
                    {
                        // single string (filepath) passed in...
                        location = path;
                    }
                }
            }

            ////Optionally replace a string
            if (find != string.Empty && replace != string.Empty)
            {
                location = location.Replace(find, replace);
            }

            ///Fix path for broken path support
            location = location.Replace('/', '\\');

            ////Add if not found...
            if (!filesedited.Contains(location))
            {
                filesedited.Add(location);
            }
        }

        #region Grid Functions


        /// <summary>
        /// Health care chart types
        /// </summary>
        public enum HealthCareChartType { Radio, RightClick, Default, Normal, Ratio, SonicMeter }
        #endregion
    }
}
