/*
 * Edits a meter's parameter tree in a WPF user control and prepares the changed parameter files
 * for upload to the device. InitParmEditor binds a ParmTreeManager and loads the unit conversion
 * XML and the unit name table. Selecting a tree node then rebuilds parmEditGrid row by row, with
 * one control per parameter chosen by its type and usage. Control handlers follow one pattern:
 * RemoveParameterUpdated drops the item from Items and FilesEdited, the value is changed, and
 * ParameterUpdated adds it back, colours it as changed and marks the window title. Items,
 * FilesEdited, UnitItems, AFBsToAdd and AFBsToRemove collect pending work, which UploadParms turns
 * into per-instance staging folders and an upload call on the meter client.
 */
namespace WPF.PL.WPFMain.Windows.Main.MeterConfig.Parm
{
    #region Using

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Xml;

    using PrireRia;
    using PrireRia.Meters;
    using PrireRia.Parm;
    using PrireRia.Utils;
    using Utils = PrireRia.Utils;

    #endregion

    /// <summary>
    /// Interaction logic for ParmEditor.xaml
    /// </summary>
    public partial class ParmEditor : UserControl
    {
        /// <summary>
        /// Routed command for copying a tree node. CopyParmTreeItem_Executed stores the node so the
        /// paste command can later write its values onto a node with the same XPath.
        /// </summary>
        public static RoutedUICommand CopyParmTreeItem =
            new RoutedUICommand("Copy", "CopyParmTreeItem", typeof(ParmTreeItem));

        /// <summary>
        /// Paste counterpart of the copy command. PasteParmTreeItem_OnCanExecute enables it only
        /// while a copied node exists and the target node has the same XPath.
        /// </summary>
        public static RoutedUICommand PasteParmTreeItem =
            new RoutedUICommand("Paste", "PasteParmTreeItem", typeof(ParmTreeItem));

        #region Fields

        /// <summary>
        /// Meter being edited. Its Preferences decide whether shared parameters can be edited, and
        /// its client performs login and upload.
        /// </summary>
        public SonicMeter Meter;

        /// <summary>
        /// Tree view item selected last in the tree. Add handlers expand it so newly created child
        /// nodes become visible. The init methods replace it with a fresh, unattached item, so it
        /// is not null after initialisation.
        /// </summary>
        public TreeViewItem lastSelectedTreeViewItem;

        /// <summary>
        /// Language resource used for header and button texts. Because the cast uses "as", it stays
        /// null if the "LangNew" resource has another type.
        /// </summary>
        private Midafen.Languages.LanguageManager mLanguage;

        /// <summary>
        /// Unit conversion document loaded from the meter's PhyUnitConv.xml. LoadUnitName and
        /// LoadUnitNameLabel query it with XPath expressions built from a base path and a Key
        /// value.
        /// </summary>
        private XmlDocument unitDoc;

        /// <summary>
        /// Maps label keys from the unit document to display texts read from
        /// UnitService.properties. LoadUnitNameTable fills it.
        /// </summary>
        private Hashtable unitNames;

        /// <summary>
        /// Node captured by the copy command. It stays set after a paste, so the same node can be
        /// pasted onto further nodes.
        /// </summary>
        private ParmTreeItem currentCopyParmTreeItem;

        /// <summary>
        /// Modbus register parameters currently flagged as duplicates. The list persists between
        /// ValidateParameters calls, so an item can be taken off it once its conflict is gone.
        /// </summary>
        private List<ParmItem> baditems = new List<ParmItem>();

        private List<ParmItem> baddrlinks = new List<ParmItem>();

        #endregion

        #region Construction and Destruction
        /// <summary>
        /// Initializes a new instance of the ParmEditor class.
        /// </summary>
        public ParmEditor()
        {
            // InitializeComponent must run first, because FindResource and the named controls such
            // as parmtreeview and parmEditGrid come from the XAML.
            this.InitializeComponent();
            this.DoUpload = false;
            this.mLanguage = this.FindResource("LangNew") as LanguageManagerEx;
            // The lists are created here so handlers can add to them before any init method runs.
            // Parms and UnitItems stay null until InitParmEditor or InitParmEditorClean is called.
            this.Items = new List<ParmItem>();
            this.FilesEdited = new List<string>();
            this.AFBsToAdd = new List<AFBFile>();
            this.AFBsToRemove = new List<AFBFile>();
        }
        #endregion

        /// <summary>
        /// Raised with null event arguments after the instrument type of a measurement instance
        /// changes, and after the add/remove AFB dialog is accepted.
        /// </summary>
        public event EventHandler MeterTypesUpdated;

        #region Properties

        /// <summary>
        /// Set to true by edits such as adding or deleting entries, attribute and status changes,
        /// unit changes and AFB changes. Nothing in this class sets it back to false after the
        /// constructor.
        /// </summary>
        public bool DoUpload { get; set; }

        /// <summary>
        /// Paths of parameter files with pending changes. UploadParms groups them by the instance
        /// number found in each path.
        /// </summary>
        public List<string> FilesEdited { get; set; }

        /// <summary>
        /// Parameter items changed in this session. Handlers remove an item before adding it again,
        /// so the item sits once at the end of the list.
        /// </summary>
        public List<ParmItem> Items { get; set; }

        /// <summary>
        /// Manager holding the tree root, the lookup tables for tree items, parameter items and
        /// results, and the unit defaults. Nearly every method reads it, so an init method must set
        /// it first.
        /// </summary>
        public ParmTreeManager Parms { get; set; }

        /// <summary>
        /// Base folder used to build the path of the UnitService parameter file, which unit default
        /// changes mark as edited.
        /// </summary>
        public string Paths { get; set; }

        /// <summary>
        /// Pending default-unit changes. Each entry carries its class, the previous unit in OldUnit
        /// and the new unit in DefaultUnit, and is passed to the manager's UpdateUnitValues.
        /// </summary>
        public List<UnitTypes> UnitItems { get; set; }

        /// <summary>
        /// AFBs accepted in the add/remove dialog and still pending. They are handed back to the
        /// dialog as PreAFBsToAdd the next time it opens.
        /// </summary>
        public List<AFBFile> AFBsToAdd { get; set; }

        /// <summary>
        /// AFBs marked for removal. UploadParms turns each one into a "name/I0x" entry sent along
        /// with the upload.
        /// </summary>
        public List<AFBFile> AFBsToRemove { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Registers every parameter item of the node and its descendants with the manager and with
        /// Items, depth first. An item already in Items is removed and appended again, so it
        /// appears once and last. Child nodes are registered and get their live values from the
        /// definition file before their own items are visited.
        /// </summary>
        public void AddItemsToSave(ParmTreeItem o)
        {
            foreach (ParmItem pi in o.ParmItems)
            {
                this.Parms.AddToParmItems(pi);
                if (!this.Items.Contains(pi))
                {
                    this.Items.Add(pi);
                }
                else
                {
                    this.Items.Remove(pi);
                    this.Items.Add(pi);
                }
            }

            foreach (ParmTreeItem pti in o.Children)
            {
                this.Parms.AddToParmTreeItems(pti);
                this.Parms.LoadLiveValuesFromDefFile(pti);
                this.AddItemsToSave(pti);
            }
        }

        /// <summary>
        /// Attaches a choice node to its parent only when the parent lacks it, so repeated calls
        /// add nothing. Both branches register the node and load its live values; they differ only
        /// in which step comes first, depending on whether the parent is a parameter item.
        /// </summary>
        public void AddTreeNodes(ParmTreeItem p)
        {
            if (!p.Parent.Children.Contains(p))
            {
                if (p.Parent.IsParmItem)
                {
                    p.Parent.Children.Add(p);
                    this.Parms.LoadLiveValuesFromDefFile(p);
                    this.Parms.AddToParmTreeItems(p);
                }
                else
                {
                    p.Parent.Children.Add(p);
                    this.Parms.AddToParmTreeItems(p);
                    this.Parms.LoadLiveValuesFromDefFile(p);
                }
            }
        }

        /// <summary>
        /// Resets the editor to an unbound state. Parms must be non-null on entry, because
        /// ClearManager is called on it before it is set to null. An init method must run again
        /// before any method that reads Parms.
        /// </summary>
        public void ClearParmEditor()
        {
            this.unitDoc = new XmlDocument();

            this.Items = new List<ParmItem>();
            this.UnitItems = new List<UnitTypes>();
            this.FilesEdited = new List<string>();
            this.lastSelectedTreeViewItem = new TreeViewItem();
            this.parmtreeview = null;
            this.Parms.ClearManager();
            this.Parms = null;
        }

        /// <summary>
        /// Empties either a Grid, including its row definitions, or a VirtualizingStackPanel; any
        /// other argument is ignored. Column definitions of a grid are kept, which SetColumnWidths
        /// relies on.
        /// </summary>
        public void ClearRows(object grid)
        {
            Grid g = grid as Grid;
            if (g != null)
            {
                g.Children.Clear();
                g.RowDefinitions.Clear();
                return;
            }

            VirtualizingStackPanel vsp = grid as VirtualizingStackPanel;
            if (vsp != null)
            {
                vsp.Children.Clear();
            }
        }

        /// <summary>
        /// Binds the editor to a meter. When ptm is given it replaces the meter's own
        /// ParmTreeManager. The offline and online branches do the same steps and differ only in
        /// whether Meter or Parms is assigned first. Parms must be set before LoadUnitNameTable,
        /// which builds its file name from Parms.Meter.Name. With bwmode the tree view is not bound
        /// and the last selected item is not reset.
        /// </summary>
        public void InitParmEditor(SonicMeter meter, string path, bool offline = false, ParmTreeManager ptm = null, bool bwmode = false)
        {
            if (!offline)
            {
                this.Meter = meter;
                if (ptm == null)
                {
                    this.Parms = meter.ParmTreeManager;
                }
                else
                {
                    this.Parms = ptm;
                }

                this.Paths = path;
                this.unitDoc = new XmlDocument();
                // The unit conversion document is read from the AFB\UnitService folder of the
                // meter's configuration folder. A missing or malformed file makes Load throw, and
                // nothing here catches it.
                this.unitDoc.Load(Utils.Utils.GetDevicesMeterConfigurationFolder(meter.Name) + "\\AFB\\UnitService\\PhyUnitConv.xml");
                this.LoadUnitNameTable();
                if (!bwmode)
                {
                    this.parmtreeview.DataContext = this.Parms.Root;
                    this.lastSelectedTreeViewItem = new TreeViewItem();
                }

                // Pending edits from an earlier session are discarded. AFBsToAdd, AFBsToRemove and
                // DoUpload keep their values.
                this.Items = new List<ParmItem>();
                this.UnitItems = new List<UnitTypes>();
                this.FilesEdited = new List<string>();
            }
            else
            {
                if (ptm == null)
                {
                    this.Parms = meter.ParmTreeManager;
                }
                else
                {
                    this.Parms = ptm;
                }

                this.Meter = meter;
                this.Paths = path;
                this.unitDoc = new XmlDocument();
                this.unitDoc.Load(Utils.Utils.GetDevicesMeterConfigurationFolder(meter.Name) + "\\AFB\\UnitService\\PhyUnitConv.xml");
                this.LoadUnitNameTable();
                if (!bwmode)
                {
                    this.parmtreeview.DataContext = this.Parms.Root;
                    this.lastSelectedTreeViewItem = new TreeViewItem();
                }

                this.Items = new List<ParmItem>();
                this.UnitItems = new List<UnitTypes>();
                this.FilesEdited = new List<string>();
            }
        }

        /// <summary>
        /// Sets up an empty manager and fresh edit lists without a meter. No unit document is
        /// loaded, the unit name table is not built, and the tree is not bound.
        /// </summary>
        public void InitParmEditorClean()
        {
            this.Parms = new ParmTreeManager();
            this.unitDoc = new XmlDocument();
            this.Items = new List<ParmItem>();
            this.UnitItems = new List<UnitTypes>();
            this.FilesEdited = new List<string>();
            this.lastSelectedTreeViewItem = new TreeViewItem();
        }

        /// <summary>
        /// Looks up the Label element of the entry under baseString whose Key equals phname, then
        /// maps the label text through unitNames. For example, baseString "//Units/Unit" with
        /// phname "UnBar" selects //Units/Unit[Key='UnBar']/Label. Returns an empty string when no
        /// entry matches, and null when the label text has no entry in the name table.
        /// </summary>
        public string LoadUnitName(string baseString, string phname)
        {
            string result = string.Empty;
            string selectstring = baseString + "[Key='" + phname + "']/Label";

            XmlNode node1 = this.unitDoc.SelectSingleNode(selectstring);

            if (node1 != null)
            {
                result = (string)this.unitNames[node1.InnerText];
            }

            return result;
        }

        /// <summary>
        /// Same lookup as LoadUnitName, but evaluated relative to the document element. When no
        /// entry matches it falls back to phname itself. It needs a loaded document, because
        /// DocumentElement is null otherwise.
        /// </summary>
        public string LoadUnitNameLabel(string basename, string phname)
        {
            string result = phname;

            XmlNode node = this.unitDoc.DocumentElement.SelectSingleNode(basename + "[Key='" + phname + "']/Label");

            if (node != null)
            {
                result = (string)this.unitNames[node.InnerText];
            }

            return result;
        }

        /// <summary>
        /// Builds the unit list of a physical class from that class's UnitList/UnEntry/Unit
        /// elements and names each unit through LoadUnitName. It then inserts at index 0 a pseudo
        /// entry with value "UnPhDefault", named after the class default followed by " (*)";
        /// AddUnitValueTypes filters out entries with that marker. If the class is missing from
        /// unitdefvalues, ToString throws; the error is logged and the list is returned without the
        /// default entry or a DefaultUnit.
        /// </summary>
        public UnitTypes LoadUnitTypes(string phclass)
        {
            var unitTypes = new UnitTypes { Class = phclass };
            try
            {
                string selectstring = "//PhyClasses/PhyClass[Key='" + phclass + "']/UnitList/UnEntry/Unit";
                
                foreach (XmlNode node1 in this.unitDoc.SelectNodes(selectstring))
                {
                    var ut = new UnitType
                                 {
                                     Value = node1.InnerText,
                                     Name = this.LoadUnitName("//Units/Unit", node1.InnerText)
                                 };

                    unitTypes.Units.Add(ut);
                }

                unitTypes.DefaultUnit = this.Parms.unitdefvalues[phclass].ToString();

                var newUt = new UnitType { Name = this.LoadUnitName("//Units/Unit", unitTypes.DefaultUnit) + " (*)", Value = "UnPhDefault" };
                unitTypes.Units.Insert(0, newUt);
            }
            catch (Exception e)
            {
                Utils.Utils.WriteException(e);
            }
            
            return unitTypes;
        }

        /// <summary>
        /// Unregisters a subtree from the manager depth first: the node's parameter items, then
        /// each child subtree, and finally the node itself. The nodes stay in the tree; only the
        /// manager's lookup entries are removed.
        /// </summary>
        public void RemoveAllParmItemChildren(ParmTreeItem o)
        {
            foreach (ParmItem pi in o.ParmItems)
            {
                this.Parms.RemoveFromParmItems(pi);
            }

            foreach (ParmTreeItem pti in o.Children)
            {
                this.Parms.RemoveFromParmTreeItems(pti);
                this.RemoveAllParmItemChildren(pti);
            }

            this.Parms.RemoveFromParmTreeItems(o);
        }

        /// <summary>
        /// Removes from p's parent the first child tree item whose name differs from p; for a
        /// choice group this is the branch being replaced. The loop stops right after the removal,
        /// because changing a collection while foreach enumerates it throws. When the parent is a
        /// parameter item, the parent is also detached from its own parent; otherwise the removed
        /// branch is unregistered from the manager.
        /// </summary>
        public void RemoveTreeNodes(ParmTreeItem p)
        {
            foreach (var child in p.Parent.Children)
            {
                ParmTreeItem pti = child as ParmTreeItem;
                if (pti != null && pti.Name != p.Name)
                {
                    if (p.Parent.IsParmItem)
                    {
                        p.Parent.Children.Remove(child);
                        p.Parent.Parent.Children.Remove(pti.Parent);
                    }
                    else
                    {
                        p.Parent.Children.Remove(child);
                        this.RemoveAllParmItemChildren(pti);
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Appends one asterisk to the Title and WindowTitle of the enclosing MeterConfiguration
        /// window to show unsaved changes. The Contains checks stop the marker from growing on
        /// later edits. Nothing happens when the control is not hosted in such a window.
        /// </summary>
        public void UpdateMeterWindow(string name)
        {
            MeterConfiguration mc = Utils.Utils.FindVisualParent<MeterConfiguration>(this) as MeterConfiguration;

            if (mc != null)
            {
                if (!mc.Title.Contains("*"))
                {
                    mc.Title = mc.Title + "*";
                }

                if (!mc.WindowTitle.Contains("*"))
                {
                    mc.SetWindowTitle(mc.WindowTitle + "*");
                }
            }
        }
        #endregion

        #region Browser Functions

        /// <summary>
        /// Extracts the instance number from a file path: the digits directly after the last I, i
        /// or '|' character. Example: "cfg\MeasAppl\I02\MeasAppl.par" has no later i, so the match
        /// is "I02" and 2 is returned. When no digits follow that character, TryParse fails and 1
        /// is returned.
        /// </summary>
        private int GetIO(string path)
        {
            int io = 1;
            // The character class [I|i] accepts I, i and '|'. The greedy leading group makes the
            // last such character the one whose digits land in group 3.
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"^(.*)([I|i]([0-9]*))(.*)$");
            if (regex.IsMatch(path))
            {
                int tryint = 0;
                if (int.TryParse(regex.Match(path).Groups[3].Value, out tryint))
                {
                    io = tryint;
                }
            }

            return io;

        }

        /// <summary>
        /// Returns the staging folder recorded for an instance number, or an empty string when the
        /// list has none.
        /// </summary>
        private string GetIOPath(List<Tuple<int, string>> parpaths, int ionumber)
        {
            string result = string.Empty;
            foreach (Tuple<int, string> pathitem in parpaths)
            {
                if (pathitem.Item1 == ionumber)
                {
                    result = pathitem.Item2;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Stages every edited parameter file into one folder per instance, then asks the meter
        /// client to upload the folders together with the AFBs marked for removal. count is the
        /// number of staged files, plus one when removals exist. Returns true only when that count
        /// is positive and the upload call is made. Returns false as soon as preparing a file
        /// throws.
        /// </summary>
        public bool UploadParms(SonicMeter meter, string username, string password)
        {
            var top = false;
            var count = 0;
            var parpaths = new List<Tuple<int, string>>();

            var iolist = new List<int>();
            if (this.FilesEdited.Count > 0)
            {
                // Collects the distinct instance numbers of the edited files. Max below cannot
                // fail, because FilesEdited is non-empty inside this block.
                foreach (string s in this.FilesEdited)
                {
                    int io = this.GetIO(s);
                    if (!iolist.Contains(io))
                    {
                        iolist.Add(io);
                    }
                }

                int maxio = iolist.Max();

                // Adds one entry per instance from 1 up to the highest used, with an empty path
                // for unused instances, so positions in the list sent to the client match instance
                // numbers. Example: files for I01 and I03 give folders for 1 and 3 and an empty
                // string for 2.
                for (int i = 1; i <= maxio; i++)
                {
                    if (iolist.Contains(i))
                    {
                        var io = Utils.Utils.GetDevicesMeterConfigurationFolder(string.Empty) + string.Format("\\AFB\\uploadparm{0}", i);
                        var number = 1;
                        // When the default folder exists, a new name is tried: "uploadparm2"
                        // becomes "m1uploadparm2", then "m2uploadparm2", until an unused name is
                        // found.
                        while (Directory.Exists(io))
                        {
                            io = Utils.Utils.GetDevicesMeterConfigurationFolder(string.Empty) + "\\AFB\\m" + number + string.Format("uploadparm{0}", i);
                            number++;
                        }

                        parpaths.Add(new Tuple<int, string>(i, io));
                    }
                    else
                    {
                        parpaths.Add(new Tuple<int, string>(i, string.Empty));
                    }
                }

                // Sorting orders the paths by folder and file name, so files are staged in a
                // stable order.
                this.FilesEdited = this.FilesEdited.OrderBy(x => x).ToList();
                foreach (string s in this.FilesEdited)
                {
                    try
                    {
                        int io = this.GetIO(s);
                        string iopath = this.GetIOPath(parpaths, io);
                        // The running count is passed through and returned, so it reflects every
                        // file actually copied. Users.par files are skipped and do not count.
                        count = PrepareIOInstance(count, iopath, s);
                        
                    }
                    catch (Exception e)
                    {
                        Utils.Utils.WriteException(e);
                        return false;
                    }
                }

            }

            List<string> afbsToRemove = new List<string>();
            // Each removal becomes "name/I0x", built from the AFB name and its module number. The
            // single count increment makes the upload happen even when no file was edited.
            if ((this.AFBsToRemove != null) && (this.AFBsToRemove.Count > 0))
            {
                afbsToRemove = new List<string>();
                count++;
                foreach (AFBFile afbsToRemoveItem in this.AFBsToRemove)
                {
                    string moduleString = PathParsing.GetI0String(Convert.ToInt32(afbsToRemoveItem.Module));
                    string filePath = afbsToRemoveItem.Name + "/" + moduleString;
                    afbsToRemove.Add(filePath);
                }
            }

            var newpaths = new List<string>();

            foreach (Tuple<int, string> pathitem in parpaths)
            {
                newpaths.Add(pathitem.Item2);
            }

            // The device is contacted only when there is something to send.
            if (count > 0)
            {
                top = true;
                // For meters matched by this version comparison against 2.8, the session is ended
                // and opened again with the given credentials before the upload.
                if (Utils.Utils.CompareVersions(meter, new System.Version("2.8"), true))
                {
                    Utils.Utils.WriteDebug("[" + meter.Name + "] Logging out of meter");
                    meter.Client.LogoutFromDevice(meter.Name);
                    Utils.Utils.WriteDebug("[" + meter.Name + "] Logging In");
                    this.Meter.Client.LoginToDevice(this.Meter.Name, username, password);
                }

                Utils.Utils.WriteDebug("[" + meter.Name + "] Uploading Parameters");
                meter.Client.UploadParameters(newpaths.ToList(), afbsToRemove);
            }

            return top;
        }

        /// <summary>
        /// Prepares one file for upload and returns count plus one, or count unchanged for a
        /// Users.par file. The file is first rewritten in place by XmlCleanSave and then copied
        /// into the staging folder; the copy is skipped when source and target are the same path.
        /// The copy then gets LF line endings. Any IO failure propagates to UploadParms, which
        /// catches it.
        /// </summary>
        private static int PrepareIOInstance(int count, string dir3, string s)
        {
            if (!s.Contains("Users.par"))
            {
                var drefout = s.Replace("file:///", string.Empty);

                var filei = new FileInfo(drefout);
                Utils.Utils.XmlCleanSave(filei.FullName);

                Directory.CreateDirectory(dir3);

                string newpar3 = dir3 + "\\" + filei.Name;

                if (drefout != newpar3)
                {
                    File.Copy(drefout, newpar3, true);
                }

                ReplaceReturnCharacters(newpar3);
                count++;
            }

            return count;
        }
        #endregion

        #region UI Builders

        /// <summary>
        /// Fills the template list box with one TagNameValue per child node and per parameter item,
        /// child nodes first, pairing each display name with its ParXPath. DeleteParam_Click later
        /// reads the ParXPath from an entry to find what to delete. Errors are logged and leave the
        /// list partly filled.
        /// </summary>
        private static void LoadTemplateGridChildren(ParmTreeItem p, ListBox parent)
        {
            try
            {
                parent.Items.Clear();

                foreach (ParmTreeItem pt in p.Children)
                {
                    var cb = new TagNameValue { TagName = pt.Name, TagValue = pt.ParXPath };
                    parent.Items.Add(cb);
                }

                foreach (ParmItem pi in p.ParmItems)
                {
                    var cb = new TagNameValue { TagName = pi.Name, TagValue = pi.ParXPath };
                    parent.Items.Add(cb);
                }


            }
            catch (Exception e)
            {
                Utils.Utils.WriteException(e);
            }
        }

        /// <summary>
        /// Rewrites a file with LF line endings. The file is streamed line by line into
        /// "&lt;path&gt;2"; then the original is deleted and the new file is moved into its place.
        /// ReadLine already strips the line terminators, and the writer's NewLine of "\n" supplies
        /// the new ending, including after the last line. Read or write failures are logged and
        /// rethrown after both streams are closed.
        /// </summary>
        private static void ReplaceReturnCharacters(string path)
        {
            var drefout = path.Replace("file:///", string.Empty);
            var impoollocPath2 = drefout + "2";

            var myReadStream = new StreamReader(drefout.Replace("file:///", string.Empty));

            var myWriteStream =
                new StreamWriter(impoollocPath2.Replace("file:///", string.Empty)) { NewLine = "\n" };
            try
            {
                while (!myReadStream.EndOfStream)
                {
                    var myLine = myReadStream.ReadLine();

                    if (myLine != null)
                    {
                        myWriteStream.WriteLine(myLine.Replace("\r\n", "\n"));
                    }
                }
            }
            catch (Exception e)
            {
                Utils.Utils.WriteException(e);
                throw;
            }
            finally
            {
                myReadStream.Close();
                myWriteStream.Close();
            }

            Utils.Utils.SetFileAttributesNormal(new FileInfo(drefout));
            File.Delete(drefout);
            File.Move(impoollocPath2, drefout);
        }

        private static string ReplaceUnicode(string line)
        {
            string cleanline = line;
            while (cleanline.Contains("\\u"))
            {
                int start = cleanline.IndexOf("\\u");
                string unicode = cleanline.Substring(start, 6);
                var character = (char)Convert.ToInt32(unicode.Replace("\\u", string.Empty), 16);
                cleanline = cleanline.Replace(unicode, character.ToString());
            }

            return cleanline;
        }
        #endregion

        #region UI Generation

        #region Choice

        /// <summary>
        /// Adds a row with the node's name and a combo box of its choice items, preselecting the
        /// choice whose Name or Lr equals DefaultValue. When the selected choice has Usage "Off",
        /// the combo is enabled even if the node is disabled. The selection handler is attached
        /// last, so the preselection does not count as an edit.
        /// </summary>
        private void AddChoiceRow(ParmTreeItem p)
        {
            this.AddNewGridRow(this.parmEditGrid);
            this.AddLabelHeader(p.Name, this.parmEditGrid.RowDefinitions.Count - 1, 0, HorizontalAlignment.Left);

            var choiceItems = new List<ParmTreeItem>();
            var cb = new ComboBox { FontWeight = p.RestartParm, IsEnabled = p.Enabled };
            cb.ItemsSource = p.ChoiceItems;
            foreach (ParmTreeItem choice in p.ChoiceItems)
            {
                if ((p.DefaultValue == choice.Name) || (p.DefaultValue == choice.Lr))
                {
                    cb.SelectedItem = choice;
                    if (choice.Usage == "Off")
                    {
                        cb.IsEnabled = true;
                    }

                    break;
                }
            }

            this.parmEditGrid.Children.Add(cb);
            this.SetRowColumn(cb, this.parmEditGrid.RowDefinitions.Count - 1, 1);
            cb.SelectionChanged += this.Choice_SelectionChanged;
        }

        #endregion

        #region Headers

        /// <summary>
        /// Puts the Parameter, Value and Unit captions into row 0, aligned left, centre and centre.
        /// It must run right after the grid is cleared, so that the row it adds is row 0.
        /// </summary>
        private void AddHeaders()
        {
            this.AddNewGridRow(this.parmEditGrid);
            this.AddLabelHeader(this.mLanguage.GetText("Parameter"), 0, 0, HorizontalAlignment.Left);
            this.AddLabelHeader(this.mLanguage.GetText("HeaderValue"), 0, 1, HorizontalAlignment.Center);
            this.AddLabelHeader(this.mLanguage.GetText("HeaderUnit"), 0, 2, HorizontalAlignment.Center);
        }

        /// <summary>
        /// Places a caption label in the given row and column of parmEditGrid.
        /// </summary>
        private void AddLabelHeader(string header, int row, int col, HorizontalAlignment horalignment)
        {
            var l = new Label { Content = header, HorizontalContentAlignment = horalignment };
            this.parmEditGrid.Children.Add(l);
            this.SetRowColumn(l, row, col);
        }
        #endregion

        #region GridControls

        /// <summary>
        /// Rows are 25 pixels high unless a size is given. Every builder adds a row first and then
        /// targets RowDefinitions.Count - 1, so each call defines the row the next controls go
        /// into.
        /// </summary>
        private void AddNewGridRow(Grid grid, int size = 25)
        {
            var row = new RowDefinition { Height = new GridLength(size) };
            grid.RowDefinitions.Add(row);
        }

        /// <summary>
        /// Adds the parameter name label to column 0 of the grid's newest row; grid must be given
        /// despite its null default. Items with a broken link use the removed-link brush.
        /// Paired-path parameters show the label from GetPathLabel, weighting factors show a name
        /// derived by PathParsing, and simulator and instrument-type parameters are forced bold.
        /// </summary>
        private void AddParamName(string name, FontWeight weight, string xpath, ParmItem pi = null, Grid grid = null)
        {
            var parname = new Label { Content = name, FontWeight = weight };

            if ((pi != null) && pi.BadLink)
            {
                parname.Foreground = Utils.Utils.removedDRBrush;
            }
            else
            {
                parname.Foreground = Utils.Utils.defaultBrush;
            }

            if (xpath == Utils.Utils.PairedPathPath)
            {
                parname.Content = this.Parms.GetPathLabel(pi, name);
            }
            else if (xpath == Utils.Utils.WeightingFactorPath)
            {
                parname.Content = PathParsing.GetWeightingFactorName(name);
            }
            else
            {
                parname.Content = name;
                parname.FontWeight = weight;
                if (xpath == Utils.Utils.SimulatorPath || xpath == Utils.Utils.InstrumentTypePath)
                {
                    parname.FontWeight = FontWeights.Bold;
                }
                
            }

            grid.Children.Add(parname);
            parname.SetValue(Grid.RowProperty, grid.RowDefinitions.Count - 1);
            parname.SetValue(Grid.ColumnProperty, 0);
        }

        /// <summary>
        /// Shows "Paired with" and the paired path's label in column 2 of the newest row. When
        /// GetPairedPathLabel returns nothing, the label is added with no content.
        /// </summary>
        private void AddPairedParamName(ParmItem pi, Grid grid)
        {
            var parname = new Label();
            string label = this.Parms.GetPairedPathLabel(pi);
            if (!string.IsNullOrEmpty(label))
            {
                parname.Content = "   Paired with " + label;
            }

            grid.Children.Add(parname);
            this.SetRowColumn(parname, grid.RowDefinitions.Count - 1, 2);
        }

        /// <summary>
        /// Reloads live values from the definition file for a node and all its descendants, parent
        /// before children. updateri is passed down unchanged.
        /// </summary>
        public void LoadChildLiveValues(ParmTreeItem pti, bool updateri = false)
        {
            this.Parms.LoadLiveValuesFromDefFile(pti, null, updateri);
            foreach (ParmTreeItem item in pti.Children)
            {
                this.LoadChildLiveValues(item, updateri);
            }

        }

        /// <summary>
        /// Handler of the "+" array button. While fewer than MaxIndex entries exist, it adds one
        /// entry from the template, loads live values for the node and its subtree, records the new
        /// items for saving, marks the file as edited, validates inputs and redraws. At the limit
        /// the click does nothing.
        /// </summary>
        private void AddArray_Click(object sender, RoutedEventArgs e)
        {
            var cb = (Button)sender;
            var p = (ParmTreeItem)cb.Tag;
            if (p.ParmItems.Count < p.MaxIndex)
            {
                this.Parms.LoadTemplateParmItem(p, null, true);
                this.Parms.LoadLiveValuesFromDefFile(p);
                this.LoadChildLiveValues(p);
                this.AddItemsToSave(p);
                Utils.Utils.AddFilesEdited(this.FilesEdited, p, string.Empty, string.Empty);
                this.DoUpload = true;
                this.lastSelectedTreeViewItem.IsExpanded = true;
                this.Parms.VerifyValidInputs(null);
                
                this.BuildParmDataGrid(p);
            }
        }

        /// <summary>
        /// Handler of the "-" array button. While more than MinOccurence entries exist and the node
        /// has no child nodes, it removes the last parameter item from the node and from the
        /// manager and marks the file as edited. When the node has child nodes, nothing is removed,
        /// but inputs are still validated and the grid is redrawn.
        /// </summary>
        private void RemoveArray_Click(object sender, RoutedEventArgs e)
        {
            var cb = (Button)sender;
            var p = (ParmTreeItem)cb.Tag;
            if (p.ParmItems.Count > p.MinOccurence)
            {
                if (p.Children.Count == 0)
                {
                    ParmItem pi = p.ParmItems[p.ParmItems.Count - 1];
                    p.ParmItems.Remove(pi);
                    this.Parms.RemoveFromParmItems(pi);
                    Utils.Utils.AddFilesEdited(this.FilesEdited, p, string.Empty, string.Empty);
                }

                this.Parms.VerifyValidInputs(null);
                this.DoUpload = true;
                this.BuildParmDataGrid(p);
            }
        }

        /// <summary>
        /// Handler of the template Add button. It does the same steps as AddArray_Click, but
        /// reloads live values with updateri set and refreshes the template list box before the
        /// grid is rebuilt. Errors are logged.
        /// </summary>
        private void AddParam_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var cb = sender as Button;
                if (cb != null)
                {
                    var p = cb.Tag as ParmTreeItem;


                    if ((p != null) && (p.MaxIndex > p.ParmItems.Count))
                    {
                        this.Parms.LoadTemplateParmItem(p, null, true);
                        this.Parms.LoadLiveValuesFromDefFile(p);
                        this.LoadChildLiveValues(p, true);
                        // GetGridListBox returns the list box currently in the grid, which
                        // AddTemplateGrid created.
                        var lb = this.GetGridListBox();
                        LoadTemplateGridChildren(p, lb);
                        this.AddItemsToSave(p);
                        Utils.Utils.AddFilesEdited(this.FilesEdited, p, string.Empty, string.Empty);
                        this.DoUpload = true;
                        this.lastSelectedTreeViewItem.IsExpanded = true;
                        this.Parms.VerifyValidInputs(null);
                        this.BuildParmDataGrid(p);
                    }
                }
            }
            catch (Exception e1)
            {
                Utils.Utils.WriteException(e1);
            }
        }

        /// <summary>
        /// For parameters used as Import or Param whose DefAt allows VAR or REF, adds an
        /// Import/Value switch in column 2 of the newest row. "Import" is selected when At contains
        /// REF. The handler is detached and attached again so it is wired once, and only after the
        /// initial selection.
        /// </summary>
        private void AddImportValCommbo(ParmItem i, Grid grid)
        {
            if ((i.Usage == "Import") || (i.Usage == "Param"))
            {
                if (i.DefAt.Contains("VAR") || i.DefAt.Contains("REF"))
                {

                    var c = new ComboBox { Tag = i, Foreground = i.FontColor, FontWeight = i.RestartParm };
                    
                    c.IsEnabled = i.Enabled;
                    var m1 = new ComboBoxItem { Content = "Import" };
                    var m2 = new ComboBoxItem { Content = "Value" };
                    c.Items.Add(m1);
                    c.Items.Add(m2);

                    if (i.At.Contains("REF"))
                    {
                        c.SelectedItem = m1;
                    }
                    else
                    {
                        c.SelectedItem = m2;
                    }

                    c.SelectionChanged -= this.UpdateParmItemAt;
                    c.SelectionChanged += this.UpdateParmItemAt;
                    grid.Children.Add(c);
                    this.SetRowColumn(c, grid.RowDefinitions.Count - 1, 2);
                }
            }
        }

        /// <summary>
        /// Switches a parameter between an imported reference and a plain value. Index 1 ("Value")
        /// calls RemoveItemFromCSV with REF in the first array and VAR in the second; index 0 swaps
        /// them. This is the same argument order SetActiveStatus uses for the status to remove and
        /// the status to add. The grid is rebuilt so the value column shows the matching control.
        /// </summary>
        private void UpdateParmItemAt(object sender, SelectionChangedEventArgs e)
        {
            var cmb = sender as ComboBox;
            if (cmb != null)
            {
                var parm = cmb.Tag as ParmItem;

                if (parm != null)
                {
                    this.Items.Remove(parm);
                    this.FilesEdited.Remove(parm.ParPath);
                    if (cmb.SelectedIndex == 1)
                    {
                        parm.At = PathParsing.RemoveItemFromCSV(parm.At, new[] { "REF" }, new[] { "VAR" }, ',');
                    }
                    else
                    {
                        parm.At = PathParsing.RemoveItemFromCSV(parm.At, new[] { "VAR" }, new[] { "REF" }, ',');
                    }

                    parm.WriteAt = true;
                    this.DoUpload = true;
                    Utils.Utils.AddFilesEdited(this.FilesEdited, parm, string.Empty, string.Empty);
                    this.Items.Add(parm);
                    this.BuildParmDataGrid(parm.Parent);
                }
            }
        }

        /// <summary>
        /// Chooses the value control and places it in column 1 of the newest row. An empty reftype
        /// means the item's own Type is used. Imports other than event types, and any item whose At
        /// contains REF, get an import combo. Enum_32 and Bool get fixed lists, PhyClass a list of
        /// unit classes, UnitClass the units of a linked class, and event types an editable event
        /// list. Remaining types get a text box unless the item is a live value.
        /// </summary>
        private void AddParmValues(ParmItem i, Grid grid, string reftype = "", bool registerdetails = false)
        {
            FrameworkElement element = null;

            bool real = false;
            if (reftype == string.Empty)
            {
                reftype = i.Type;
                real = true;
            }

            if ((i.Usage == "Import" && reftype != "EventMessage" && reftype != "PhEventMessage" && reftype != "EventSignal") || i.At.Contains("REF"))
            {
                // Construct Combobox for I-Import
                element = this.SetupImportComboBox(i, null, registerdetails);
            }
            else if (i.At.Contains("REF") & real)
            {
                if ((i.Ph == "EventMessage") || (i.Ph == "EventSignal") || (i.Ph == "PhEventMessage"))
                {

                    this.AddParmValues(i, grid, i.Ph, registerdetails);
                }
                else if (i.Ph.Contains("Ph"))
                {
                    i.Usage = "Import";
                    this.AddParmValues(i, grid, "PhyClass", registerdetails);
                }
            }
            else if (reftype == "Enum_32")
            {
                // Simulator and instrument-type enums are shown bold. The weight is stored on the
                // item, so it persists across rebuilds.
                if (i.XPath == Utils.Utils.SimulatorPath || i.XPath == Utils.Utils.InstrumentTypePath)
                {
                    i.RestartParm = FontWeights.Bold;
                }

                // Construct Combobox for Enum_32
                var cb = new ComboBox { Tag = i, Foreground = i.FontColor, FontWeight = i.RestartParm, IsEnabled = i.Enabled };
                var ip = this.Parms.GetParmValueItems(i);
                cb.ItemsSource = ip;
                foreach (ParmValue parmval in ip)
                {
                    if (parmval.Value == i.Val)
                    {
                        cb.SelectedItem = parmval;
                        break;
                    }
                }

                // Select Value
                var number = -1;
                // The value match above is followed by a positional override: an integer Val
                // selects that index. For example, Val "2" selects the third entry, whatever the
                // entries' values are.
                if (int.TryParse(i.Val, out number))
                {
                    cb.SelectedIndex = number;
                }

                this.SetReadOnly(cb, i.St);

                // Without the right to edit shared parameters, SharedParameterEnabled decides per
                // item whether the control is enabled.
                if (!this.Meter.Preferences.CanEditSharedParameters)
                {
                    cb.IsEnabled = Utils.Utils.SharedParameterEnabled(i);
                }
                // For enabled paired-path selectors, this replaces the shared-parameter decision:
                // the selector is enabled only when GetPairedPath finds a partner, that is, does
                // not return -1.
                if (i.XPath.Contains(Utils.Utils.PairedPathPath) && i.Enabled)
                {

                    if (this.Parms.GetPairedPath(i) == -1)
                    {
                        cb.IsEnabled = false;
                    }
                    else
                    {
                        cb.IsEnabled = true;
                    }
                }

                element = cb;

                cb.SelectionChanged += this.C_SelectionChanged;
                cb.MouseRightButtonUp += this.ActiveInActiveContextMenu;
            }
            else if (reftype == "Bool")
            {
                // Construct Combobox for Bool
                var cb = new ComboBox { Tag = i, Foreground = i.FontColor, FontWeight = i.RestartParm, IsEnabled = i.Enabled };
                // Yes maps to "true" and No to "false", and B_SelectionChanged writes the TagValue
                // back to Val. "TRUE" in any case or "1" selects Yes; "FALSE" in any case or "0"
                // selects No; any other value leaves nothing selected.
                cb.Items.Add(new TagNameValue("Yes", "true"));
                cb.Items.Add(new TagNameValue("No", "false"));

                // Select Value
                if (i.Val.ToUpper() == "TRUE" || i.Val == "1")
                {
                    cb.SelectedIndex = 0;
                }
                else if (i.Val.ToUpper() == "FALSE" || i.Val == "0")
                {
                    cb.SelectedIndex = 1;
                }

                this.SetReadOnly(cb, i.St);
                element = cb;
                cb.SelectionChanged += this.B_SelectionChanged;
                cb.MouseRightButtonUp += this.ActiveInActiveContextMenu;
            }
            else if (reftype == "Choice")
            {
            }
            else if (reftype == "PhyClass")
            {
                // Construct ComboBox with possible units
                var cb = new ComboBox { Tag = i, Foreground = i.FontColor, FontWeight = i.RestartParm, IsEnabled = i.Enabled };

                // The candidate classes come from the item's comma-separated Rn range.
                var units = this.GetPhysicalUnitList(i.Rn);


                cb.ItemsSource = units;
                cb.SelectedItem = this.GetSelectedUnitType(units, i);

                this.SetReadOnly(cb, i.St);

                element = cb;

                cb.SelectionChanged += this.PhysicalUnitCombo_SelectionChanged;
                cb.MouseRightButtonUp += this.ActiveInActiveContextMenu;
            }
            else if (reftype == "UnitClass")
            {
                // Construct ComboBox with possible units
                var cb = new ComboBox { Tag = i, Foreground = i.FontColor, FontWeight = i.RestartParm, IsEnabled = i.Enabled };

                // The units depend on another parameter's class, so SetupUnitComboBox builds the
                // list.
                this.SetupUnitComboBox(cb, i);

                element = cb;
                cb.SelectionChanged += this.Uc_SelectionChanged;
                cb.MouseRightButtonUp += this.ActiveInActiveContextMenu;
            }
            else if (reftype == "EventMessage" || reftype == "PhEventMessage")
            {
                var cb = new ComboBox { Tag = i, Foreground = i.FontColor, FontWeight = i.RestartParm, IsEditable = true, IsReadOnly = false, IsEnabled = i.Enabled };

                element = this.SetupEventComboBox(cb, this.Parms.EventMessages, i);
            }
            else if (reftype == "EventSignal" || reftype == "PhEventSignal")
            {
                var cb = new ComboBox { Tag = i, Foreground = i.FontColor, FontWeight = i.RestartParm, IsEditable = true, IsReadOnly = false, IsEnabled = i.Enabled };

                element = this.SetupEventComboBox(cb, this.Parms.EventSignals, i);
            }
            else
            {
                // Live values are display-only and get no input control in this column.
                if (i.Usage != "Livevalue")
                {
                    element = this.SetupTextBox(i, 1, null, registerdetails);
                }
            }


            // A null element, as for Choice items or live values, leaves column 1 of the row
            // empty.
            if (element != null)
            {
                grid.Children.Add(element);
                this.SetRowColumn(element, grid.RowDefinitions.Count - 1, 1);
            }
        }

        /// <summary>
        /// Fills a unit combo for a UnitClass parameter. The class name is the value of the
        /// parameter linked by LinkXPath in the same instance, or the item's own Pr when no such
        /// parameter exists. With an empty class name the combo stays empty.
        /// </summary>
        private void SetupUnitComboBox(ComboBox combobox, ParmItem i)
        {
            string phname = i.Pr;
            ParmItem temppar = this.Parms.GetLinkedParmItem(i.LinkXPath, PathParsing.GetI0FromPath(i.ParPath));
            if (temppar != null)
            {
                phname = temppar.Val;
            }

            if (!string.IsNullOrEmpty(phname))
            {
                var unitTypes = this.Parms.LoadUnitTypes(phname);
                combobox.ItemsSource = unitTypes.Units;
                combobox.SelectedItem = this.GetSelectedUnitType(unitTypes.Units, i);

                this.SetReadOnly(combobox, i.St);
                
            }
            
        }

        /// <summary>
        /// Binds an event list and selects the entry whose PathName equals the item's Dr. The
        /// handlers are wired after the selection, so setting it does not fire
        /// EventItemSelectionChanged.
        /// </summary>
        private FrameworkElement SetupEventComboBox(ComboBox eventcombobox, IEnumerable<EventItem> events, ParmItem pi)
        {
            eventcombobox.ItemsSource = events;
            eventcombobox.SelectedItem = this.GetSelectedEventItem(events, pi);
            this.SetReadOnly(eventcombobox, pi.St);

            eventcombobox.SelectionChanged += this.EventItemSelectionChanged;

            eventcombobox.MouseRightButtonUp += this.ActiveInActiveContextMenu;

            return eventcombobox;
        }

        /// <summary>
        /// Returns the first event whose PathName equals Dr. When none matches, it returns a new
        /// blank EventItem that is not part of the list.
        /// </summary>
        private EventItem GetSelectedEventItem(IEnumerable<EventItem> eventmessages, ParmItem pi)
        {
            var selectedEvent = new EventItem();
            foreach (EventItem eventMessageItem in eventmessages)
            {
                if (pi.Dr == eventMessageItem.PathName)
                {
                    selectedEvent = eventMessageItem;
                    break;
                }
            }

            return selectedEvent;
        }

        /// <summary>
        /// Returns the unit whose Value equals the item's Val. When none matches, it returns a new
        /// blank UnitType that is not part of the list.
        /// </summary>
        private UnitType GetSelectedUnitType(IEnumerable<UnitType> physicalunits, ParmItem i)
        {
            var selectedUnit = new UnitType();
            foreach (UnitType u in physicalunits)
            {
                if (u.Value == i.Val)
                {
                    selectedUnit = u;
                    break;
                }
            }

            return selectedUnit;
        }

        /// <summary>
        /// Turns a comma-separated Rn into UnitType entries. Each piece loses the literal
        /// four-character text backslash-r-backslash-n (the verbatim string is not a line break)
        /// and surrounding blanks. "PhNone" gets no display name. Example: "PhTemp, PhNone" gives
        /// "PhTemp" with its looked-up name and "PhNone" without one.
        /// </summary>
        private List<UnitType> GetPhysicalUnitList(string rn)
        {
            var units = new List<UnitType>();

            string[] tempunits = rn.Split(',');
            foreach (string tempunit in tempunits)
            {
                string cleanString = tempunit.Replace(@"\r\n", string.Empty).Trim();
                var unit = new UnitType { Value = cleanString };
                if (unit.Value != "PhNone")
                {
                    unit.Name = this.LoadUnitName("//PhyClasses/PhyClass", unit.Value);
                }

                units.Add(unit);
            }

            return units;
        }

        /// <summary>
        /// Rebuilds the list of selectable results in an import combo. Handlers are detached first,
        /// so setting ItemsSource and the selection neither fires Im_SelectionChanged nor marks a
        /// broken link as fixed; they are reattached at the end. Results come from the first source
        /// available: the linked parameter, the Rn range, the Ph class, or class "None".
        /// </summary>
        private void RefreshImportComboBox(ComboBox importcombo, ParmItem pi, bool registerdetails)
        {
            importcombo.GotFocus -= this.Importcombo_GotFocus;
            importcombo.SelectionChanged -= this.Im_SelectionChanged;
            if (registerdetails)
            {
                importcombo.GotFocus -= this.RegisterDetails_Update;
            }

            var results = new List<ResultItem>();

            if (pi.LinkXPath != string.Empty)
            {
                results = this.Parms.GetLinkedResults(pi.LinkXPath, PathParsing.GetI0FromPath(pi.ParPath), true);
            }
            else if (!string.IsNullOrEmpty(pi.Rn))
            {
                results = this.Parms.GetResultListByRn(pi.Rn, registerdetails);
            }
            else if (pi.Ph != null)
            {
                results = this.Parms.GetResultsByPh(pi.Ph, true, pi.FltCondition, registerdetails);
            }
            else
            {
                results = this.Parms.GetResultsByPh("None", true, string.Empty, registerdetails);
            }

            importcombo.ItemsSource = results;
            ResultItem selectedResult = null;

            // GetSelectedResultItem already falls back to the first result, so null here means the
            // result list is empty.
            selectedResult = GetSelectedResultItem(pi, results);

            if (selectedResult != null)
            {
                importcombo.SelectedItem = selectedResult;
            }
            else
            {
                importcombo.SelectedIndex = 0;
            }

            if (registerdetails)
            {
                importcombo.GotFocus += this.RegisterDetails_Update;
            }

            importcombo.SelectionChanged += this.Im_SelectionChanged;
            importcombo.GotFocus += this.Importcombo_GotFocus;
        }

        /// <summary>
        /// Focusing an import combo whose link is broken accepts the current link. The manager
        /// marks the link as good, the label and combo lose the warning colour, the file is marked
        /// as edited, and the item moves to the end of Items.
        /// </summary>
        private void Importcombo_GotFocus(object sender, RoutedEventArgs e)
        {
            var cb = sender as ComboBox;
            if (cb != null)
            {
                var pi = cb.Tag as ParmItem;
                if ((pi != null) && pi.BadLink)
                {
                    this.Parms.UpdateGoodParmItemChanged(pi);
                    this.UpdateParmLabel(pi);
                    Utils.Utils.AddFilesEdited(this.FilesEdited, pi, string.Empty, string.Empty);
                    
                    if (this.Items.Contains(pi))
                    {
                        this.Items.Remove(pi);
                    }

                    this.Items.Add(pi);
                }
            }
        }

        /// <summary>
        /// Resets the warning colour of one parameter in the visible grid. Labels are matched by
        /// their text being equal to the item's name, and combo boxes by their Tag being that same
        /// item.
        /// </summary>
        private void UpdateParmLabel(ParmItem parmitem)
        {
            foreach (object o in this.parmEditGrid.Children)
            {
                var label = o as Label;
                if (label != null)
                {
                    var labelcontent = label.Content as string;
                    if (labelcontent == null || labelcontent != parmitem.Name)
                    {
                        continue;
                    }

                    label.Foreground = Utils.Utils.defaultBrush;

                    continue;
                }

                var combobox = o as ComboBox;
                if (combobox != null)
                {
                    var pi = combobox.Tag as ParmItem;
                    if (pi != null && pi == parmitem)
                    {
                        combobox.Foreground = Utils.Utils.defaultBrush;
                    }
                }
            }
        }

        /// <summary>
        /// Walks the results in order and returns the first whose Name equals Val or whose PathName
        /// or FullName equals Dr. All three tests are made on each result before moving on, so an
        /// earlier result matching any test wins over a later one. Returns the first result when
        /// none match, and null only for an empty list.
        /// </summary>
        private static ResultItem GetSelectedResultItem(ParmItem pi, List<ResultItem> resultitems)
        {
            ResultItem selectedresult = null;
            foreach (ResultItem r in resultitems)
            {
                if (pi.Val == r.Name)
                {
                    selectedresult = r;
                    break;
                }

                if (pi.Dr == r.PathName)
                {
                    selectedresult = r;
                    break;
                }

                if (pi.Dr == r.FullName)
                {
                    selectedresult = r;
                    break;
                }
            }

            // Fall back to the first result when nothing matches
            if(selectedresult == null && resultitems.Count > 0)
            {
                selectedresult = resultitems[0];
            }

            return selectedresult;
        }

        /// <summary>
        /// Makes a combo box read-only when the status list contains INACT. Other element types are
        /// ignored; SetupTextBox handles text boxes itself.
        /// </summary>
        private void SetReadOnly(object element, string St)
        {
            if (PathParsing.CheckStatus("INACT", St))
            {
                var t = element as ComboBox;
                if (t != null)
                {
                    t.IsReadOnly = true;
                }
            }
        }

        /// <summary>
        /// Applies the shared-parameter rule to a combo box: without edit rights,
        /// SharedParameterEnabled decides whether it is enabled.
        /// </summary>
        private void SetSharedParameter(object element, ParmItem pi)
        {
            if (!this.Meter.Preferences.CanEditSharedParameters)
            {
                ComboBox combobox = element as ComboBox;
                if (combobox != null)
                {
                    combobox.IsEnabled = Utils.Utils.SharedParameterEnabled(pi);
                }
            }
        }

        /// <summary>
        /// Creates an editable import combo, fills it through RefreshImportComboBox, and applies
        /// the inactive and shared-parameter rules. Drop-down height is capped at 200 pixels. When
        /// reggrid is given, the combo is also added to that register grid, and the caller sets its
        /// column. With registerdetails, focusing the combo loads register details.
        /// </summary>
        private FrameworkElement SetupImportComboBox(ParmItem i, Grid reggrid = null, bool registerdetails = false)
        {
            FrameworkElement element = null;

            var importcombo = new ComboBox { Tag = i, Foreground = i.FontColor, FontWeight = i.RestartParm, IsEditable = true, IsReadOnly = false, IsEnabled = i.Enabled };

            importcombo.MaxDropDownHeight = 200;

            this.RefreshImportComboBox(importcombo, i, registerdetails);

            this.SetReadOnly(importcombo, i.St);

            this.SetSharedParameter(importcombo, i);

            importcombo.MouseRightButtonDown += this.ActiveInActiveContextMenu;

            if (reggrid == null)
            {
                element = importcombo;
            }
            else
            {
                element = importcombo;
                reggrid.Children.Add(importcombo);
            }

            return element;
        }

        /// <summary>
        /// Creates a right-aligned text box for a parameter value; edits are committed on LostFocus
        /// through UpdateTextBox. INACT status makes it read-only with a slate gray background and
        /// burlywood text, and ATF in At also makes it read-only. Path length, path angle and
        /// receive delay parameters are exempt from the shared-parameter rule. When reggrid is
        /// given, the box is also added to that grid.
        /// </summary>
        private FrameworkElement SetupTextBox(ParmItem parmitem, int col = 1, Grid reggrid = null, bool registerdetails = false)
        {
            FrameworkElement element = null;
            var datatb = new TextBox
            {
                Text = parmitem.Val,
                Tag = parmitem,
                Foreground = parmitem.FontColor,
                FontWeight = parmitem.RestartParm,
                IsEnabled = parmitem.Enabled
            };

            datatb.HorizontalContentAlignment = HorizontalAlignment.Right;
            datatb.VerticalContentAlignment = VerticalAlignment.Center;

            // Detaching before attaching keeps a single subscription, even if the handler was
            // added before.
            datatb.LostFocus -= this.UpdateTextBox;
            datatb.LostFocus += this.UpdateTextBox;

            if (registerdetails)
            {
                datatb.GotFocus -= this.RegisterDetails_Update;
                datatb.GotFocus += this.RegisterDetails_Update;
            }

            if (PathParsing.CheckStatus("INACT", parmitem.St))
            {
                datatb.IsReadOnly = true;

                datatb.Background = System.Windows.Media.Brushes.SlateGray;
                datatb.Foreground = System.Windows.Media.Brushes.BurlyWood;
            }

            if (PathParsing.CheckStatus("ATF", parmitem.At))
            {
                datatb.IsReadOnly = true;
            }

            if (!this.Meter.Preferences.CanEditSharedParameters && !parmitem.XPath.Contains("PathLength") && !parmitem.XPath.Contains("PathAngle") && !parmitem.XPath.Contains("ReceiveDelay"))
            {
                datatb.IsEnabled = Utils.Utils.SharedParameterEnabled(parmitem);
            }

            datatb.MouseRightButtonUp += this.ActiveInActiveContextMenu;


            if (reggrid == null)
            {
                element = datatb;
            }
            else
            {
                datatb.HorizontalContentAlignment = HorizontalAlignment.Right;
                element = datatb;
                reggrid.Children.Add(datatb);
            }

            return element;
        }

        /// <summary>
        /// Shared focus handler for register rows. It loads the details of the parent node of the
        /// focused control's parameter.
        /// </summary>
        public void RegisterDetails_Update(object sender, RoutedEventArgs e)
        {
            var element = sender as FrameworkElement;
            if (element != null)
            {
                var pi = element.Tag as ParmItem;
                if (pi != null)
                {
                    this.LoadRegisterDetails(pi.Parent);
                }
            }
        }

        /// <summary>
        /// Builds a new context menu on each right-click, with Active and InActive radio buttons in
        /// one group; the checked one follows whether St contains INACT. The menu is built only for
        /// TextBox senders, and it is assigned to that text box.
        /// </summary>
        private void ActiveInActiveContextMenu(object sender, MouseButtonEventArgs e)
        {
            var pcm = new ContextMenu();
            var txt = sender as TextBox;
            if (txt != null)
            {
                // Context Menu Item 1
                var activeitemtogglebuttonactive = new RadioButton { Content = "Active", GroupName = "parmactivegroup", Tag = txt.Tag };
                var activeitemtogglebuttoninactive = new RadioButton { Content = "InActive", GroupName = "parmactivegroup", Tag = txt.Tag };
                activeitemtogglebuttonactive.Click += this.Active_Click;
                activeitemtogglebuttoninactive.Click += this.Inactive_Click;
                var pi = txt.Tag as ParmItem;
                if (pi != null)
                {
                    if (PathParsing.CheckStatus("INACT", pi.St))
                    {
                        activeitemtogglebuttoninactive.IsChecked = true;
                    }
                    else
                    {
                        activeitemtogglebuttonactive.IsChecked = true;
                    }
                }

                var mi1 = new MenuItem { Header = activeitemtogglebuttonactive, Tag = txt.Tag };
                var mi2 = new MenuItem { Header = activeitemtogglebuttoninactive, Tag = txt.Tag };
                mi1.Click += this.Active_Click;
                mi2.Click += this.Inactive_Click;
                pcm.Items.Add(mi1);
                pcm.Items.Add(mi2);
                txt.ContextMenu = pcm;
            }
        }

        /// <summary>
        /// Resolves the parameter from the sender's Tag and the menu through two Parent steps: from
        /// the control to its MenuItem, then to the ContextMenu. Only RadioButton and TextBox
        /// senders are handled, and the cast to MenuItem throws if the control is not a menu item
        /// header.
        /// </summary>
        private void SetActiveStatusByType(object sender, string addstatus, string removestatus)
        {
            var radio = sender as RadioButton;
            if (radio != null)
            {
                this.SetActiveStatus(radio.Tag as ParmItem, ((MenuItem)radio.Parent).Parent as ContextMenu, addstatus, removestatus);
            }
            else
            {
                var textbox = sender as TextBox;
                if (textbox != null)
                {
                    this.SetActiveStatus(textbox.Tag as ParmItem, ((MenuItem)textbox.Parent).Parent as ContextMenu, addstatus, removestatus);
                }
            }
        }

        /// <summary>
        /// Changes a parameter's active status. St is rewritten with removestatus dropped and
        /// addstatus added, and WriteSt is set. The file and item are registered again as edited,
        /// the menu is closed, and the grid is rebuilt so the text box shows its new read-only
        /// state.
        /// </summary>
        private void SetActiveStatus(ParmItem activepi, ContextMenu cm, string addstatus, string removestatus)
        {
            this.Items.Remove(activepi);
            this.FilesEdited.Remove(activepi.ParPath);
            activepi.St = PathParsing.RemoveItemFromCSV(activepi.St, new[] { removestatus }, new[] { addstatus }, ',');
            activepi.WriteSt = true;
            Utils.Utils.AddFilesEdited(this.FilesEdited, activepi, string.Empty, string.Empty);
            this.Items.Add(activepi);
            cm.IsOpen = false;
            this.BuildParmDataGrid(activepi.Parent);
        }

        /// <summary>
        /// Makes the parameter active by removing INACT from its status.
        /// </summary>
        public void Active_Click(object sender, RoutedEventArgs e)
        {
            this.SetActiveStatusByType(sender, string.Empty, "INACT");
        }

        /// <summary>
        /// Makes the parameter inactive by adding INACT to its status.
        /// </summary>
        public void Inactive_Click(object sender, RoutedEventArgs e)
        {
            this.SetActiveStatusByType(sender, "INACT", string.Empty);
        }
        #endregion

        #region Templates Controls

        /// <summary>
        /// Adds Add and Delete buttons in column 2, rows 0 and 1, beside the template list;
        /// AddTemplateGrid must already have created those rows. Both buttons follow the node's
        /// Enabled state.
        /// </summary>
        private void AddTemplateButtons(ParmTreeItem p)
        {
            //Add Button
            var add = new Button { Tag = p, Content = "Add" };
            this.parmEditGrid.Children.Add(add);

            add.IsEnabled = p.Enabled;

            add.SetValue(Grid.RowProperty, 0);
            add.SetValue(Grid.ColumnProperty, 2);
            add.Click += this.AddParam_Click;

            //Delete Button
            var del = new Button { Tag = p, Content = "Delete" };
            this.parmEditGrid.Children.Add(del);

            del.IsEnabled = p.Enabled;

            del.SetValue(Grid.RowProperty, 1);
            del.SetValue(Grid.ColumnProperty, 2);
            del.Click += this.DeleteParam_Click;
        }

        /// <summary>
        /// Adds two rows and places "+" and "-" buttons in column 2 of rows 0 and 1, wired to the
        /// array add and remove handlers.
        /// </summary>
        private void AddArrayButtons(ParmTreeItem p)
        {
            this.AddNewGridRow(this.parmEditGrid);
            this.AddNewGridRow(this.parmEditGrid);
            var add = new Button { Tag = p, Content = "+" };
            this.parmEditGrid.Children.Add(add);
            add.IsEnabled = p.Enabled;

            add.SetValue(Grid.RowProperty, 0);
            add.SetValue(Grid.ColumnProperty, 2);
            add.Click += this.AddArray_Click;

            var sub = new Button { Tag = p, Content = "-" };
            this.parmEditGrid.Children.Add(sub);
            sub.IsEnabled = p.Enabled;

            sub.SetValue(Grid.RowProperty, 1);
            sub.SetValue(Grid.ColumnProperty, 2);
            sub.Click += this.RemoveArray_Click;
        }

        /// <summary>
        /// Reserves ten rows and fills them with a list box spanning columns 0 and 1, listing the
        /// node's child nodes and parameter items.
        /// </summary>
        private void AddTemplateGrid(ParmTreeItem p)
        {
            for (var i = 0; i < 10; i++)
            {
                this.AddNewGridRow(this.parmEditGrid);
            }

            var lb = new ListBox();

            LoadTemplateGridChildren(p, lb);

            this.parmEditGrid.Children.Add(lb);
            lb.SetValue(Grid.RowProperty, 0);
            lb.SetValue(Grid.RowSpanProperty, 10);
            lb.SetValue(Grid.ColumnProperty, 0);
            lb.SetValue(Grid.ColumnSpanProperty, 2);
        }


        /// <summary>
        /// Caption row for the units view, with Parameter in column 0 and Value in column 1. It
        /// must be called on an empty grid so that its row is row 0.
        /// </summary>
        private void AddUnitHeaders()
        {
            this.AddNewGridRow(this.parmEditGrid);
            var lpar = new Label { Content = this.mLanguage.GetText("Parameter") };
            this.parmEditGrid.Children.Add(lpar);
            lpar.SetValue(Grid.RowProperty, 0);
            lpar.SetValue(Grid.ColumnProperty, 0);

            var lurl = new Label { Content = this.mLanguage.GetText("HeaderValue") };
            this.parmEditGrid.Children.Add(lurl);
            lurl.SetValue(Grid.RowProperty, 0);
            lurl.SetValue(Grid.ColumnProperty, 1);
        }

        /// <summary>
        /// Sets a grid row and column on an element. A value of -1 for either leaves that property
        /// unchanged.
        /// </summary>
        private void SetRowColumn(FrameworkElement item, int row, int column)
        {
            if (row != -1)
            {
                item.SetValue(Grid.RowProperty, row);
            }

            if (column != -1)
            {
                item.SetValue(Grid.ColumnProperty, column);
            }
        }


        /// <summary>
        /// Records a new default unit for a class when it differs from the current one. The
        /// UnitService parameter file is marked as edited, and a snapshot with OldUnit set to the
        /// previous default is queued in UnitItems, replacing any queued entry of the same class.
        /// The passed object's DefaultUnit is updated too. Example: PhTemp with default
        /// UnGradCelsius and unittype UnGradFahrenheit queues OldUnit UnGradCelsius and DefaultUnit
        /// UnGradFahrenheit.
        /// </summary>
        private void AddUnitType(UnitTypes units, string unittype)
        {
            if (units.DefaultUnit != unittype)
            {
                if (!this.FilesEdited.Contains(this.Paths + "\\UnitService\\I01\\UnitService.par"))
                {
                    this.FilesEdited.Add(this.Paths + "\\UnitService\\I01\\UnitService.par");
                }

                this.DoUpload = true;

                var tempunit = new UnitTypes { Class = units.Class, FilePath = units.FilePath, OldUnit = units.DefaultUnit, DefaultUnit = unittype };

                units.DefaultUnit = unittype;

                this.RemoveUnitsByClass(units.Class);
                this.UnitItems.Add(tempunit);
            }
        }

        /// <summary>
        /// Adds a combo of the class's units in column 2 of the newest row. It leaves out the "(*)"
        /// default marker entry and selects the current default. When a super user is logged in,
        /// only an admin can change the unit; with no super user, the combo stays enabled. The
        /// handler is attached after the selection.
        /// </summary>
        private void AddUnitValueTypes(UnitTypes units)
        {
            var u = new ComboBox { Tag = units };

            foreach (UnitType temp in units.Units)
            {
                if (!temp.Name.Contains("(*)"))
                {
                    u.Items.Add(temp);
                    if (units.DefaultUnit == temp.Value)
                    {
                        u.SelectedItem = temp;
                    }
                }
            }

            u.SelectionChanged += this.Units_SelectionChanged;
            if (this.Parms.LoggedInSuperUser != null)
            {
                if (!this.Parms.LoggedInSuperUser.IsAdmin)
                {
                    u.IsEnabled = false;
                }
                else
                {
                    u.IsEnabled = true;
                }
            }

            this.parmEditGrid.Children.Add(u);

            u.SetValue(Grid.RowProperty, this.parmEditGrid.RowDefinitions.Count - 1);
            u.SetValue(Grid.ColumnProperty, 2);
        }

        /// <summary>
        /// Adds the unit cell for a parameter in the given column. A unit list is shown only for
        /// items that have a real unit (not empty or UnNone), are not imported and are not of class
        /// PhNumber. A writable Un gets a combo; otherwise a label shows the selected unit. With
        /// byun false, the unit list comes from the class named by Val instead of Ph. Linked items
        /// whose unit is not writable are refreshed first.
        /// </summary>
        private void AddUnitValues(ParmItem p, Grid grid, int column = 2, bool byun = true)
        {
            var unit = new ComboBox { IsEnabled = p.Enabled };

            if (!p.WriteUn && (p.LinkXPath != string.Empty))
            {
                this.Parms.RefreshParmItem(p);
            }

            if ((p.Un != string.Empty && p.Un != "UnNone") & byun && p.Usage != "Import" && p.Ph != "PhNumber")
            {
                UnitTypes units = this.Parms.LoadUnitTypes(p.Ph);
                foreach (UnitType temp in units.Units)
                {
                    unit.Items.Add(temp);
                    if (p.Un == temp.Value)
                    {
                        unit.SelectedItem = temp;
                    }
                }

                unit.Tag = p;
                unit.SelectionChanged += this.U_SelectionChanged;
                if (p.WriteUn)
                {
                    grid.Children.Add(unit);
                    this.SetRowColumn(unit, grid.RowDefinitions.Count - 1, column);
                }
                else
                {
                    var s = new Label { Content = unit.SelectedItem };
                    grid.Children.Add(s);
                    this.SetRowColumn(s, grid.RowDefinitions.Count - 1, column);
                }
            }
            else if (!byun)
            {
                // Set to Modbus Registration Dependent Units
                if (p.Ph != string.Empty)
                {
                    UnitTypes units = this.Parms.LoadUnitTypes(p.Val);

                    foreach (UnitType temp in units.Units)
                    {
                        unit.Items.Add(temp);
                        if (p.Un == temp.Value)
                        {
                            unit.SelectedItem = temp;
                        }
                    }

                    unit.Tag = p;
                    unit.SelectionChanged += this.U_SelectionChanged;
                    if (p.WriteUn)
                    {
                        grid.Children.Add(unit);
                        this.SetRowColumn(unit, grid.RowDefinitions.Count - 1, column);
                    }
                    else
                    {
                        this.Parms.RefreshParmItem(p);
                        var s = new Label { Content = unit.SelectedItem };
                        grid.Children.Add(s);
                        this.SetRowColumn(s, grid.RowDefinitions.Count - 1, column);
                    }
                }
            }
        }

        /// <summary>
        /// Converts all unit defaults to the meter's preferred system: US units when Meter.Units is
        /// "US", metric units otherwise. PhSpeed is handled first. Then each class in unitdefvalues
        /// is mapped to its target unit; some classes change only on Version28 meters, and classes
        /// with no branch are left alone. Queued defaults are written into unitdefvalues only after
        /// the loop, because writing into the Hashtable during enumeration would throw.
        /// </summary>
        private void B_Click(object sender, RoutedEventArgs e)
        {
            if (this.Parms.Meter.Units == "US")
            {
                UnitTypes an = this.Parms.LoadUnitTypes("PhSpeed");
                this.AddUnitType(an, "UnFeetPerSecond");

                foreach (DictionaryEntry parlocation in this.Parms.unitdefvalues)
                {
                    UnitTypes loadedUnitTypes = this.Parms.LoadUnitTypes(parlocation.Key.ToString());
                    if (loadedUnitTypes.Class == "PhNumber")
                    {
                    }
                    else if (loadedUnitTypes.Class == "PhKinViscosity")
                    {
                        if (this.Meter.Version28)
                        {
                            this.AddUnitType(loadedUnitTypes, "UnSftPerSecond");
                        }
                    }
                    else if (loadedUnitTypes.Class == "PhCompressibility" || loadedUnitTypes.Class == "PhCounter" || loadedUnitTypes.Class == "PhCounterMeas" || loadedUnitTypes.Class == "PhLevel" || loadedUnitTypes.Class == "PhDuration")
                    {
                    }
                    else if (loadedUnitTypes.Class == "PhLength")
                    {
                        // Example: on a Version28 meter, PhLength becomes UnInches; on other
                        // meters it becomes UnFeet.
                        if (this.Meter.Version28)
                        {
                            this.AddUnitType(loadedUnitTypes, "UnInches");
                        }
                        else
                        {
                            this.AddUnitType(loadedUnitTypes, "UnFeet");
                        }
                    }
                    else if (loadedUnitTypes.Class == "PhArea")
                    {
                        if (this.Meter.Version28)
                        {
                            this.AddUnitType(loadedUnitTypes, "UnSquareFeet");
                        }
                    }
                    else if (loadedUnitTypes.Class == "PhAngle")
                    {
                    }
                    else if (loadedUnitTypes.Class == "PhVolNorm")
                    {
                        this.AddUnitType(loadedUnitTypes, "UnCft");
                    }
                    else if (loadedUnitTypes.Class == "PhVolNormMeas")
                    {
                        this.AddUnitType(loadedUnitTypes, "UnCft");
                    }
                    else if (loadedUnitTypes.Class == "PhVol")
                    {
                        this.AddUnitType(loadedUnitTypes, "UnCft");
                    }
                    else if (loadedUnitTypes.Class == "PhVolSpec")
                    {
                        if (this.Meter.Version28)
                        {
                            this.AddUnitType(loadedUnitTypes, "UnCftPerLb");
                        }
                    }
                    else if (loadedUnitTypes.Class == "PhVolMeas") 
                    {
                        this.AddUnitType(loadedUnitTypes, "UnCft");
                    }
                    else if (loadedUnitTypes.Class == "PhMass")
                    {
                        this.AddUnitType(loadedUnitTypes, "UnLb");
                    }
                    else if (loadedUnitTypes.Class == "PhMassMeas")
                    {
                        this.AddUnitType(loadedUnitTypes, "UnLb");
                    }
                    else if (loadedUnitTypes.Class == "PhMolarMass")
                    {
                    }
                    else if (loadedUnitTypes.Class == "PhEnergy")
                    {
                        this.AddUnitType(loadedUnitTypes, "UnBtu");
                    }
                    else if (loadedUnitTypes.Class == "PhEnergyMeas")
                    {
                        this.AddUnitType(loadedUnitTypes, "UnBtu");
                    }
                    else if (loadedUnitTypes.Class == "PhAmOfSubst" || loadedUnitTypes.Class == "PhPercentage")
                    {
                    }
                    else if (loadedUnitTypes.Class == "PhAbsPress")
                    {
                        this.AddUnitType(loadedUnitTypes, "UnPsi");
                    }
                    else if (loadedUnitTypes.Class == "PhRelPress")
                    {
                        this.AddUnitType(loadedUnitTypes, "UnPsi");
                    }
                    else if (loadedUnitTypes.Class == "PhDiffPress")
                    {
                        this.AddUnitType(loadedUnitTypes, "UnPsi");
                    }
                    else if (loadedUnitTypes.Class == "PhTemp")
                    {
                        this.AddUnitType(loadedUnitTypes, "UnGradFahrenheit");
                    }
                    else if (loadedUnitTypes.Class == "PhFrequency" || loadedUnitTypes.Class == "PhElCurrent" || loadedUnitTypes.Class == "PhElResistance" || loadedUnitTypes.Class == "PhVoltage")
                    {
                    }
                    else if (loadedUnitTypes.Class == "PhVolConvFact")
                    {
                        this.AddUnitType(loadedUnitTypes, "UnImpPerCft");
                    }
                    else if (loadedUnitTypes.Class == "PhMassConvFact")
                    {
                        this.AddUnitType(loadedUnitTypes, "UnImpPerLb");
                    }
                    else if (loadedUnitTypes.Class == "PhEnergyConvFact")
                    {
                        this.AddUnitType(loadedUnitTypes, "UnImpPerBtu");
                    }
                    else if (loadedUnitTypes.Class == "PhVolNormFlowrate")
                    {
                        this.AddUnitType(loadedUnitTypes, "UnCftPerHour");
                    }
                    else if (loadedUnitTypes.Class == "PhVolFlowrate")
                    {
                        this.AddUnitType(loadedUnitTypes, "UnCftPerHour");
                    }
                    else if (loadedUnitTypes.Class == "PhMassFlowrate")
                    {
                        this.AddUnitType(loadedUnitTypes, "UnLbPerHour");
                    }
                    else if (loadedUnitTypes.Class == "PhEnergyFlowrate")
                    {
                        this.AddUnitType(loadedUnitTypes, "UnBtuPerHour");
                    }
                    else if (loadedUnitTypes.Class == "PhVolCalorificVal")
                    {
                        this.AddUnitType(loadedUnitTypes, "UnBtuPerCft");
                    }
                    else if (loadedUnitTypes.Class == "PhMassCalorificVal")
                    {
                    }
                    else if (loadedUnitTypes.Class == "PhMolCalorificVal")
                    {
                        if (this.Meter.Version28)
                        {
                            this.AddUnitType(loadedUnitTypes, "UnWattHourPerMol");
                        }
                    }
                    else if (loadedUnitTypes.Class == "PhDensity")
                    {
                        this.AddUnitType(loadedUnitTypes, "UnLbPerCft");
                    }
                    else if (loadedUnitTypes.Class == "PhRelDensity" || loadedUnitTypes.Class == "PhSpeed")
                    {
                    }
                    else if (loadedUnitTypes.Class == "PhDynViscosity")
                    {
                        if (this.Meter.Version28)
                        {
                            this.AddUnitType(loadedUnitTypes, "UnCentipoise");
                        }
                    }
                    else if (loadedUnitTypes.Class == "PhTempCoefficient")
                    {
                        if (this.Meter.Version28)
                        {
                            this.AddUnitType(loadedUnitTypes, "UnInverseFahrenheit");
                        }
                    }
                    else if (loadedUnitTypes.Class == "PhEventMessage" || loadedUnitTypes.Class == "PhEventSignal" || loadedUnitTypes.Class == "PhTimeStamp" || loadedUnitTypes.Class == "PhStateBits" || loadedUnitTypes.Class == "PhString" || loadedUnitTypes.Class == "PhPortId" || loadedUnitTypes.Class == "PhPhyClass" || loadedUnitTypes.Class == "PhUnits")
                    {
                        // Do nothing
                    }
                }

                foreach (UnitTypes updateunit in this.UnitItems)
                {
                    this.Parms.unitdefvalues[updateunit.Class] = updateunit.DefaultUnit;
                }
            }
            else
            {
                UnitTypes an = this.Parms.LoadUnitTypes("PhSpeed");
                this.AddUnitType(an, "UnMeterPerSecond");

                foreach (DictionaryEntry parlocation in this.Parms.unitdefvalues)
                {
                    UnitTypes loadedUnitTypes = this.Parms.LoadUnitTypes(parlocation.Key.ToString());
                    if (loadedUnitTypes.Class == "PhNumber")
                    {
                    }
                    else if (loadedUnitTypes.Class == "PhKinViscosity")
                    {
                        if (this.Meter.Version28)
                        {
                            this.AddUnitType(loadedUnitTypes, "UnSmPerSecond");
                        }
                    }
                    else if (loadedUnitTypes.Class == "PhCompressibility" || loadedUnitTypes.Class == "PhCounter" || loadedUnitTypes.Class == "PhCounterMeas" || loadedUnitTypes.Class == "PhLevel" || loadedUnitTypes.Class == "PhDuration")
                    {
                    }
                    else if (loadedUnitTypes.Class == "PhLength")
                    {
                        this.AddUnitType(loadedUnitTypes, "UnMeter");
                    }
                    else if (loadedUnitTypes.Class == "PhArea")
                    {
                        this.AddUnitType(loadedUnitTypes, "UnSquaremeter");

                    }
                    else if (loadedUnitTypes.Class == "PhAngle")
                    {
                    }
                    else if (loadedUnitTypes.Class == "PhVolNorm")
                    {
                        this.AddUnitType(loadedUnitTypes, "UnCbm");
                    }
                    else if (loadedUnitTypes.Class == "PhVolNormMeas")
                    {
                        this.AddUnitType(loadedUnitTypes, "UnCbm");
                    }
                    else if (loadedUnitTypes.Class == "PhVol")
                    {
                        this.AddUnitType(loadedUnitTypes, "UnCbm");
                    }
                    else if (loadedUnitTypes.Class == "PhVolSpec")
                    {
                        if (this.Meter.Version28)
                        {
                            this.AddUnitType(loadedUnitTypes, "UnCbmPerKilogram");
                        }
                    }
                    else if (loadedUnitTypes.Class == "PhVolMeas")
                    {
                        this.AddUnitType(loadedUnitTypes, "UnCbm");
                    }
                    else if (loadedUnitTypes.Class == "PhMass")
                    {
                        this.AddUnitType(loadedUnitTypes, "UnKilogram");
                    }
                    else if (loadedUnitTypes.Class == "PhMassMeas")
                    {
                        this.AddUnitType(loadedUnitTypes, "UnKilogram");
                    }
                    else if (loadedUnitTypes.Class == "PhMolarMass")
                    {
                    }
                    else if (loadedUnitTypes.Class == "PhEnergy")
                    {
                        this.AddUnitType(loadedUnitTypes, "UnMegajoule");
                    }
                    else if (loadedUnitTypes.Class == "PhEnergyMeas")
                    {
                        this.AddUnitType(loadedUnitTypes, "UnMegajoule");
                    }
                    else if (loadedUnitTypes.Class == "PhAmOfSubst" || loadedUnitTypes.Class == "PhPercentage")
                    {
                    }
                    else if (loadedUnitTypes.Class == "PhAbsPress")
                    {
                        this.AddUnitType(loadedUnitTypes, "UnBar");
                    }
                    else if (loadedUnitTypes.Class == "PhRelPress")
                    {
                        this.AddUnitType(loadedUnitTypes, "UnBar");
                    }
                    else if (loadedUnitTypes.Class == "PhDiffPress")
                    {
                        this.AddUnitType(loadedUnitTypes, "UnMillibar");
                    }
                    else if (loadedUnitTypes.Class == "PhTemp")
                    {
                        this.AddUnitType(loadedUnitTypes, "UnGradCelsius");
                    }
                    else if (loadedUnitTypes.Class == "PhFrequency" || loadedUnitTypes.Class == "PhElCurrent" || loadedUnitTypes.Class == "PhElResistance" || loadedUnitTypes.Class == "PhVoltage")
                    {
                    }
                    else if (loadedUnitTypes.Class == "PhVolConvFact")
                    {
                        this.AddUnitType(loadedUnitTypes, "UnImpPerCbm");
                    }
                    else if (loadedUnitTypes.Class == "PhMassConvFact")
                    {
                        this.AddUnitType(loadedUnitTypes, "UnImpPerKilogram");
                    }
                    else if (loadedUnitTypes.Class == "PhEnergyConvFact")
                    {
                        this.AddUnitType(loadedUnitTypes, "UnImpPerMegajoule");
                    }
                    else if (loadedUnitTypes.Class == "PhVolNormFlowrate")
                    {
                        this.AddUnitType(loadedUnitTypes, "UnCbmPerHour");
                    }
                    else if (loadedUnitTypes.Class == "PhVolFlowrate")
                    {
                        this.AddUnitType(loadedUnitTypes, "UnCbmPerHour");
                    }
                    else if (loadedUnitTypes.Class == "PhMassFlowrate")
                    {
                        this.AddUnitType(loadedUnitTypes, "UnKilogramPerHour");
                    }
                    else if (loadedUnitTypes.Class == "PhEnergyFlowrate")
                    {
                        this.AddUnitType(loadedUnitTypes, "UnMegajoulePerHour");
                    }
                    else if (loadedUnitTypes.Class == "PhVolCalorificVal")
                    {
                        this.AddUnitType(loadedUnitTypes, "UnMegajoulePerCbm");
                    }
                    else if (loadedUnitTypes.Class == "PhMassCalorificVal")
                    {
                        this.AddUnitType(loadedUnitTypes, "UnMegajoulePerKilogram");
                    }
                    else if (loadedUnitTypes.Class == "PhMolCalorificVal")
                    {
                        this.AddUnitType(loadedUnitTypes, "UnKiloJoulePerMol");
                    }
                    else if (loadedUnitTypes.Class == "PhDensity")
                    {
                        this.AddUnitType(loadedUnitTypes, "UnKilogramPerCbm");
                    }
                    else if (loadedUnitTypes.Class == "PhRelDensity" || loadedUnitTypes.Class == "PhSpeed")
                    {
                    }
                    else if (loadedUnitTypes.Class == "PhDynViscosity")
                    {
                        if (this.Meter.Version28)
                        {
                            this.AddUnitType(loadedUnitTypes, "UnPascalSecond");
                        }
                    }
                    else if (loadedUnitTypes.Class == "PhTempCoefficient")
                    {
                        this.AddUnitType(loadedUnitTypes, "UnInverseGrad");
                    }
                    else if (loadedUnitTypes.Class == "PhEventMessage" || loadedUnitTypes.Class == "PhEventSignal" || loadedUnitTypes.Class == "PhTimeStamp" || loadedUnitTypes.Class == "PhStateBits" || loadedUnitTypes.Class == "PhString" || loadedUnitTypes.Class == "PhPortId" || loadedUnitTypes.Class == "PhPhyClass" || loadedUnitTypes.Class == "PhUnits")
                    {
                        // Do nothing
                    }
                }

                foreach (UnitTypes updateunit in this.UnitItems)
                {
                    this.Parms.unitdefvalues[updateunit.Class] = updateunit.DefaultUnit;
                }
            }

            // Update values based on updated unitdefvalues
            List<ParmItem> convertedvalues = this.Parms.UpdateUnitValues(this.UnitItems);

            // UpdateUnitValues returns the items it changed for the queued unit changes. Their
            // file paths are recorded with backslash separators, each path only once.
            foreach (ParmItem pi in convertedvalues)
            {
                string cleanstr = pi.ParPath.Replace('/', '\\');
                if (!this.FilesEdited.Contains(cleanstr))
                {
                    this.FilesEdited.Add(cleanstr);
                }
            }

            this.Items.AddRange(convertedvalues);


            // The button's Tag holds the unit service node the view was built for, so the view can
            // be redrawn after the conversion.
            this.BuildUnitsDataGrid((ParmTreeItem)((Button)sender).Tag);
        }

        /// <summary>
        /// Bool combo handler. Between RemoveParameterUpdated and ParameterUpdated, it writes
        /// "true" or "false" from the selected TagNameValue into Val. Errors are logged.
        /// </summary>
        private void B_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var cb = sender as ComboBox;
                if (cb != null)
                {
                    var parmitem = cb.Tag as ParmItem;
                    if (parmitem != null)
                    {
                        // Remove Updated Parameter to set new selection
                        this.RemoveParameterUpdated(parmitem);
                        var tagnamevalue = cb.SelectedItem as TagNameValue;

                        if (tagnamevalue != null)
                        {
                            parmitem.Val = tagnamevalue.TagValue;
                        }

                        // Set New Updated Parameter
                        this.ParameterUpdated(cb, parmitem, true);

                    }
                }
            }
            catch (Exception e1)
            {
                Utils.Utils.WriteException(e1);
            }
        }

        /// <summary>
        /// Redraws the edit grid for a tree node. It sets default widths of 300, 400 and 75 and
        /// adds a header row unless the node is a template parent. Then come choice rows, a
        /// template list with Add and Delete for template parents not used as Param, and finally
        /// one row per parameter item. Paired-path parents switch to three equal columns of 200
        /// pixels.
        /// </summary>
        public void BuildParmDataGrid(ParmTreeItem p)
        {
            this.SetColumnWidths(300, 400, 75);
            
            ClearRows(this.parmEditGrid);
            if (!p.TemplateParent)
            {
                this.AddHeaders();
            }

            // A node of type Choice gets one row for itself, and the loop stops. Otherwise each
            // choice item gets its own row.
            foreach (ParmTreeItem tempChoice in p.ChoiceItems)
            {
                if (p.Type == "Choice")
                {
                    this.AddChoiceRow(p);
                    break;
                }

                this.AddChoiceRow(tempChoice);
            }

            if (p.XPath.Contains(Utils.Utils.PairedPathParent))
            {
                this.SetColumnWidths(200, 200, 200);
            }

            // Together, these two tests cover every template parent not used as Param, whatever
            // its type.
            if ((p.TemplateParent) && (p.Usage != "Param") && (p.Type != "Array"))
            {
                this.AddTemplateGrid(p);

                this.AddTemplateButtons(p);
            }

            if ((p.TemplateParent) && (p.Usage != "Param") && (p.Type == "Array"))
            {
                this.AddTemplateGrid(p);

                this.AddTemplateButtons(p);
            }

            this.CreateParmItems(p, this.parmEditGrid);
        }

        /// <summary>
        /// Collects Modbus registers per area for the node's instance, sorted by register number.
        /// The areas node at "Modbus$&lt;io&gt;$cmode$PSV$lu$areas" is read only when
        /// "Modbus$&lt;io&gt;$cmode$PSV" exists. Registers are reached through the first child at
        /// each of two levels below the area, then through the first child of each register. A
        /// register's number comes from its item ending in "rno", and a non-numeric value sorts as
        /// int.MaxValue. Example: "40010", "40001" and "x" sort as 40001, 40010, x.
        /// </summary>
        private List<List<Tuple<int, ParmTreeItem>>> GetSortedRegisterList(ParmTreeItem pi)
        {
            var registerlist = new List<List<Tuple<int, ParmTreeItem>>>();

            ParmTreeItem areas = null;

            // The instance token, such as "I01", is taken from the node's file path.
            string io = PathParsing.GetI0FromPath(pi.ParPath);
            if (this.Parms.Listofparmtreeitems.ContainsKey("Modbus$" + io + "$cmode$PSV"))
            {
                string areaspath = "Modbus$" + io + "$cmode$PSV$lu$areas";
                areas = (ParmTreeItem)this.Parms.Listofparmtreeitems[areaspath];
            }

            if (areas != null)
            {
                foreach (ParmTreeItem area in areas.Children)
                {
                    var areaRegisterList = new List<Tuple<int, ParmTreeItem>>();

                    if (area.Children.Count > 0)
                    {
                        var lastchild = area.Children[0] as ParmTreeItem;
                        if ((lastchild != null) && (lastchild.Children.Count > 0))
                        {
                            var children = lastchild.Children[0] as ParmTreeItem;
                            if (children != null)
                            {
                                foreach (ParmTreeItem reg in children.Children)
                                {
                                    if (reg.Children.Count > 0)
                                    {
                                        var regsub = reg.Children[0] as ParmTreeItem;
                                        if (regsub != null)
                                        {
                                            foreach (ParmItem parm in regsub.ParmItems)
                                            {
                                                if (parm.XPath.EndsWith("rno"))
                                                {
                                                    int number;

                                                    if (int.TryParse(parm.Val, out number))
                                                    {
                                                        areaRegisterList.Add(new Tuple<int, ParmTreeItem>(number, regsub));
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        areaRegisterList.Add(new Tuple<int, ParmTreeItem>(int.MaxValue, regsub));
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    areaRegisterList = areaRegisterList.OrderBy(reg => reg.Item1).ToList();
                    // Each area gets its own list, even when it is empty.
                    registerlist.Add(areaRegisterList);
                }
            }
             

            return registerlist;
        }

        /// <summary>
        /// Adds one row per parameter item that is not a live value: name, value control, then
        /// either the paired label or the unit cell, and the Import/Value switch. In
        /// register-detail mode, items ending in VI, rno or Name are skipped, because the register
        /// row already shows them.
        /// </summary>
        private void CreateParmItems(ParmTreeItem parmtreeitem, Grid grid, bool registerdetails = false)
        {
            foreach (ParmItem pi in parmtreeitem.ParmItems)
            {
                if (pi.Usage != "Livevalue")
                {
                    if (!registerdetails || (registerdetails && !pi.XPath.EndsWith("VI") && !pi.XPath.EndsWith("rno") && !pi.XPath.EndsWith("Name")))
                    {
                        this.AddNewGridRow(grid);

                        this.AddParamName(pi.Name, pi.RestartParm, pi.XPath, pi, grid);

                        this.AddParmValues(pi, grid, string.Empty, registerdetails);
                        if (pi.XPath.Contains(Utils.Utils.PairedPathPath))
                        {
                            this.AddPairedParamName(pi, grid);
                        }
                        else
                        {
                            this.AddUnitValues(pi, grid);
                        }

                        this.AddImportValCommbo(pi, grid);
                    }
                }
            }
         
        }

        /// <summary>
        /// Needs at least three column definitions in parmEditGrid; ClearRows keeps them in place.
        /// </summary>
        private void SetColumnWidths(int col1, int col2, int col3)
        {
            this.parmEditGrid.ColumnDefinitions[0].Width = new GridLength(col1);
            this.parmEditGrid.ColumnDefinitions[1].Width = new GridLength(col2);
            this.parmEditGrid.ColumnDefinitions[2].Width = new GridLength(col3);
            
        }

        /// <summary>
        /// Builds a collapsed list box per area, with one three-column grid per register; the
        /// columns are 110, 110 and star wide. The area node is four Parent steps above a
        /// register's sub-node: register, register list, first area child, area. Each area list
        /// must be non-empty, because its first entry is read.
        /// </summary>
        private void BuildRegisterList(List<List<Tuple<int, ParmTreeItem>>> registers)
        {
            foreach (List<Tuple<int, ParmTreeItem>> areaRegisters in registers)
            {
                var parentparmitem = areaRegisters[0].Item2.Parent.Parent.Parent.Parent;

                var listbox = new ListBox { Visibility = Visibility.Collapsed };

                this.AddAreaHeader(parentparmitem, listbox);

                this.SetRowColumn(listbox, -1, 0);

                foreach (Tuple<int, ParmTreeItem> pto in areaRegisters)
                {
                    var parentgrid = new Grid { Height = 30 };
                    parentgrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(110) });
                    parentgrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(110) });
                    parentgrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                    foreach (ParmItem parmItem in pto.Item2.ParmItems)
                    {
                        this.SetupRegisterRow(parmItem, parentgrid);
                    }

                    listbox.Items.Add(parentgrid);
                }
                listbox.GotFocus += this.Lb_GotFocus;
                listbox.SelectionChanged += this.Lb_SelectionChanged;
            }
        }

        /// <summary>
        /// Builds the area header panel: a bold "Area n" label, where n is the area's template
        /// number, an Edit Area button tagged with the area, and a Show button that toggles the
        /// list box.
        /// </summary>
        private void AddAreaHeader(ParmTreeItem area, ListBox listbox)
        {
            int areaIndex = PathParsing.GetTemplateNumber(area.ParXPath);
            var parentLabel = new StackPanel { Orientation = Orientation.Horizontal, Height = 40 };

            var headerLabel = new Label
                                  {
                                      Content = string.Format("Area {0}", areaIndex.ToString()),
                                      FontWeight = FontWeights.Bold,
                                      FontSize = 14
                                  };

            var editArea = new Button
                                {
                                    Content = "Edit Area",
                                    FontWeight = FontWeights.Bold,
                                    Height = 30,
                                    Width = 100,
                                    Tag = area,
                                };

            var expandCollapse = new Button 
                                     {
                                         Content = "Show", 
                                         FontWeight = FontWeights.Bold,
                                         Height = 30,
                                         Width = 50,
                                         Tag = listbox
                                     };
            
            expandCollapse.Click += this.Expandcollapse_Click;
            this.SetRowColumn(parentLabel, -1, 0);
            parentLabel.Children.Add(headerLabel);
            parentLabel.Children.Add(editArea);
            parentLabel.Children.Add(expandCollapse);

        }

        /// <summary>
        /// Toggles an area list. Collapsed or Hidden becomes Visible, and the button reads "Hide";
        /// Visible becomes Collapsed, and the button reads "Show".
        /// </summary>
        private void Expandcollapse_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button != null)
            {
                var listbox = button.Tag as ListBox;
                if (listbox != null)
                {
                    switch (listbox.Visibility)
                    {
                        case Visibility.Collapsed:
                        case Visibility.Hidden:
                            listbox.Visibility = Visibility.Visible;
                            button.Content = "Hide";
                            break;

                        default:
                            listbox.Visibility = Visibility.Collapsed;
                            button.Content = "Show";
                            break;
                    }
                }
            }
        } 

        /// <summary>
        /// Finds the parameter behind the selected register row from the row's first child, a text
        /// box or a combo box, and loads the details of that parameter's parent. Only the first
        /// child is examined, because the loop breaks after it in every case.
        /// </summary>
        private void Lb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var lb = sender as ListBox;
            if (lb != null)
            {
                int ctrlindex = lb.SelectedIndex;
                var grid = lb.SelectedItem as Grid;

                if (grid != null)
                {
                    ParmItem pi = null;

                    foreach (var child in grid.Children)
                    {
                        var textbox = child as TextBox;
                        if (textbox != null)
                        {
                            pi = (ParmItem) textbox.Tag;
                            break;
                        }

                        var combobox = child as ComboBox;
                        if (combobox != null)
                        {
                            pi = (ParmItem) combobox.Tag;
                        }

                        break;
                    }

                    this.LoadRegisterDetails(pi.Parent);
                }
            }
        }

        private void LoadRegisterDetails(ParmTreeItem pti)
        {
        }

        private void Lb_GotFocus(object sender, RoutedEventArgs e)
        {
            var lb = sender as ListBox;
            if (lb != null)
            {
                var index = lb.SelectedIndex;
            }
        }

        private void SetupRegisterArea()
        {
            

        }

        /// <summary>
        /// Places one register field in the register grid according to how its XPath ends: rno in
        /// column 0, Name in column 1, VI in column 2. Other items add nothing and return false.
        /// The rno and Name fields get a right margin of 10.
        /// </summary>
        private bool SetupRegisterRow(ParmItem pi, Grid registergrid)
        {
            bool added = false;
            if (pi.XPath.EndsWith("rno"))
            {
                var reg = this.SetupTextBox(pi, 0, registergrid, true);
                reg.Margin = new Thickness(0, 0, 10, 0);
                this.SetRowColumn(reg, -1, 0);
                added = true;
            }
            else if (pi.XPath.EndsWith("Name"))
            {
                var regname = this.SetupTextBox(pi, 1, registergrid, true);
                regname.Margin = new Thickness(0, 0, 10, 0);
                this.SetRowColumn(regname, -1, 1);
                added = true;
            }
            else if (pi.XPath.EndsWith("VI"))
            {
                string reftype = pi.Type;

                // A REF value whose class is an event type is shown as that event type. Any other
                // class containing "Ph" is treated as an import of a PhyClass, which permanently
                // sets the item's Usage to "Import".
                if (pi.At.Contains("REF"))
                {
                    if ((pi.Ph == "EventMessage") || (pi.Ph == "EventSignal") || (pi.Ph == "PhEventMessage"))
                    {

                        reftype = pi.Ph;
                    }
                    else if (pi.Ph.Contains("Ph"))
                    {
                        pi.Usage = "Import";
                        reftype = "PhyClass";
                    }
                }

                if (pi.Usage == "Import" && reftype != "EventMessage" && reftype != "PhEventMessage" && reftype!="EventSignal")
                {
                    // Imports get a result picker when they are referenced or when no DefAt is
                    // defined; otherwise the value is typed into a text box.
                    if (pi.At.Contains("REF") || pi.DefAt == string.Empty)
                    {
                        var parmitemvalue = this.SetupImportComboBox(pi, registergrid, true);
                        this.SetRowColumn(parmitemvalue, -1, 2);
                        added = true;
                    }
                    else
                    {
                        var parmvalue = this.SetupTextBox(pi, 2, registergrid, true);
                        this.SetRowColumn(parmvalue, -1, 2);
                        added = true;
                    }
                }
                else
                {
                    var parmvalue = this.SetupTextBox(pi, 2, registergrid, true);
                    this.SetRowColumn(parmvalue, -1, 2);
                    added = true;
                }
            }

            return added;
        }

        /// <summary>
        /// Builds the units view: a caption row, a convert button on row 1 spanning columns 1 and
        /// 2, and one row per unit class in unitdefvalues that has units. When a super user is
        /// logged in, only an admin can press the button.
        /// </summary>
        private void BuildUnitsDataGrid(ParmTreeItem p)
        {
            ClearRows(this.parmEditGrid);

            this.AddUnitHeaders();

            this.AddNewGridRow(this.parmEditGrid);
            var button = new Button { Tag = p };
            this.parmEditGrid.Children.Add(button);
            button.Content = this.mLanguage.GetText("ConvertToPreferenceUnits");
            button.Click += this.B_Click;
            button.SetValue(Grid.RowProperty, this.parmEditGrid.RowDefinitions.Count - 1);
            button.SetValue(Grid.ColumnSpanProperty, 2);
            button.SetValue(Grid.ColumnProperty, 1);

            if (this.Parms.LoggedInSuperUser != null)
            {
                if (!this.Parms.LoggedInSuperUser.IsAdmin)
                {
                    button.IsEnabled = false;
                }
                else
                {
                    button.IsEnabled = true;
                }
            }

            var unitdefvalues = this.Parms.unitdefvalues;

            foreach (DictionaryEntry parlocation in unitdefvalues)
            {
                UnitTypes loadedUnitTypes = this.Parms.LoadUnitTypes(parlocation.Key.ToString());

                if (loadedUnitTypes.Units.Count > 0)
                {
                    try
                    {
                        // The long class name is read before the row is added. A class without a
                        // "_LR" property therefore throws before any row exists, and the error is
                        // only logged.
                        string longName =
                            this.Parms.properties["UnitService\\" + parlocation.Key + "_LR"].ToString();

                        this.AddNewGridRow(this.parmEditGrid);
                        this.AddParamName(longName, FontWeights.Normal, string.Empty, null, this.parmEditGrid);
                        this.AddUnitValueTypes(loadedUnitTypes);
                    }
                    catch (Exception e)
                    {
                        Utils.Utils.WriteException(e);
                    }
                }
            }
        }

        /// <summary>
        /// Enum combo handler. The old value is kept so MeterChangeUpdates can remap path
        /// parameters when the instrument type changes. Shared copies are updated. ParameterUpdated
        /// does not set DoUpload for plain items, so simulator and instrument-type changes set it
        /// here. A paired-path change updates the partner and redraws the grid.
        /// </summary>
        private void C_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var cb = sender as ComboBox;
                if (cb != null)
                {
                    var temppi = cb.Tag as ParmItem;

                    if (temppi != null)
                    {
                        string oldval = temppi.Val;
                        
                        this.RemoveParameterUpdated(temppi);
                        var temp = cb.SelectedItem as ParmValue;

                        if (temp != null)
                        {
                            temppi.Val = temp.Value;
                        }

                        this.Parms.UpdateSharedParameters(temppi);

                        this.ParameterUpdated(cb, temppi);

                        if (temppi.ParXPath == Utils.Utils.SimulatorPath || temppi.ParXPath == Utils.Utils.InstrumentTypePath)
                        {
                            this.DoUpload = true;
                        }

                        this.MeterChangeUpdates(temppi, oldval);

                        if (temppi.XPath == Utils.Utils.PairedPathPath)
                        {
                            this.Parms.UpdatePairedParameter(temppi);
                            this.BuildParmDataGrid(temppi.Parent);
                        }
                    }
                }
            }
            catch (Exception e1)
            {
                Utils.Utils.WriteException(e1);
            }
        }

        /// <summary>
        /// Reacts to an instrument type change. Paired paths are set up, and in instance I01 the
        /// path parameters are remapped from the old type to the new one. A change in I01 refreshes
        /// shared parameters for every measurement instance from 2 up to the MeasAppl count; a
        /// change in another instance refreshes only that instance. The AFB node three levels up is
        /// renamed to "&lt;name&gt; - &lt;type&gt;", and MeterTypesUpdated is raised.
        /// </summary>
        private void MeterChangeUpdates(ParmItem updatepi, string tempvalue)
        {
            //when meter type is updated

            if (updatepi.ParXPath == Utils.Utils.InstrumentTypePath)
            {
                this.Parms.SetupPairedPath(updatepi);
                if (PathParsing.GetI0FromPath(updatepi.ParPath) == "I01")
                {
                    this.TransformParmItemsBetweenMeterTypes(updatepi.Val, tempvalue);
                }

                if (updatepi.ParPath.Contains("I01"))
                {
                    int aafbcount = this.Parms.AFBCountByName("MeasAppl");
                    for (int i = 2; i <= aafbcount; i++)
                    {
                        this.CleanSharedParameters(i);
                        this.UpdateSharedParameters(i);
                    }
                }
                else
                {
                    int i = 0;
                    // Example: a path in "I03" gives "03" once "I" is removed, which parses to 3.
                    if (int.TryParse(PathParsing.GetI0FromPath(updatepi.ParPath).Replace("I", string.Empty), out i))
                    {
                        this.CleanSharedParameters(i);
                        this.UpdateSharedParameters(i);
                    }
                }

                string meterType = Utils.Utils.GetEnumValue(this.Parms, updatepi);
                ParmTreeItem afbTreeItem = updatepi.Parent.Parent.Parent;
                afbTreeItem.DisplayName = afbTreeItem.Name + " - " + meterType;

                this.RaiseMeterTypesChanged();
            }
        }

        /// <summary>
        /// Remaps the eight path slots for three specific old/new type pairs taken from
        /// ParameterValues; any other pair leaves the values unchanged. Each array lists, for new
        /// paths 1 to 8, the zero-based old path whose values move there, or -1 for a path to
        /// clear.
        /// </summary>
        private void TransformParmItemsBetweenMeterTypes(string newmetertype, string oldmetertype)
        {
            if (oldmetertype == ParameterValues.QSonicMax && newmetertype == ParameterValues.QSonic6Dplus2)
            {
                // Example: new path 1 takes old path 2's values, new path 7 takes old path 1's,
                // and path 8 keeps its own.
                int[] transform1 = { 1, 2, 3, 4, 5, 6, 0, 7 };
                this.TransformParameters(transform1);
                return;
            }

            if (oldmetertype == ParameterValues.QSonic6Dplus2 && newmetertype == ParameterValues.QSonicMax)
            {
                // This mapping is the inverse of the first: new path 1 takes old path 7, and new
                // paths 2 to 7 take old paths 1 to 6.
                int[] transform2 = { 6, 0, 1, 2, 3, 4, 5, 7 };
                this.TransformParameters(transform2);
                return;
            }

            if (oldmetertype == ParameterValues.QSonicMax && newmetertype == ParameterValues.QSonic6D)
            {
                // Paths 7 and 8 get -1, so their angle, length and receive delay become "0" while
                // their detection settings stay unchanged.
                int[] transform3 = { 1, 2, 3, 4, 5, 6, -1, -1 };
                this.TransformParameters(transform3);
            }
        }

        /// <summary>
        /// Applies a slot mapping to the eight I01 paths for angle, length, receive delay and five
        /// detection settings. All old values are read into arrays before anything is written; the
        /// mapping moves values between slots, so writing in place would overwrite sources not yet
        /// read. Every key must exist in Listofparmitems; otherwise the cast yields null and
        /// reading Val throws.
        /// </summary>
        private void TransformParameters(int[] transform)
        {
            var angles = new string[8];
            var paths = new string[8];
            var delays = new string[8];
            var detectThresh = new string[8];
            var detectCrit = new string[8];
            var detectMethod = new string[8];
            var invertedSig = new string[8];
            var zeroCross = new string[8];

            for (int i = 0; i < 8; i++)
            {
                angles[i] = ((ParmItem)this.Parms.Listofparmitems[string.Format("MeasAppl$I01$Parameter$SpoolPiece$PathAngle$Path_{0}", i + 1)]).Val;
                paths[i] = ((ParmItem)this.Parms.Listofparmitems[string.Format("MeasAppl$I01$Parameter$SpoolPiece$PathLength$Path_{0}", i + 1)]).Val;
                delays[i] = ((ParmItem)this.Parms.Listofparmitems[string.Format("MeasAppl$I01$Parameter$DSP$ReceiveDelay$ReceiveDelay_{0}", i + 1)]).Val;

                detectThresh[i] = ((ParmItem)this.Parms.Listofparmitems[string.Format("MeasAppl$I01$Parameter$DSP$DetectThresh$DetectThresh_{0}", i + 1)]).Val;
                detectCrit[i] = ((ParmItem)this.Parms.Listofparmitems[string.Format("MeasAppl$I01$Parameter$DSP$DetectCrit$DetectCrit_{0}", i + 1)]).Val;
                detectMethod[i] = ((ParmItem)this.Parms.Listofparmitems[string.Format("MeasAppl$I01$Parameter$DSP$DetectMethod$DetectMethod_{0}", i + 1)]).Val;
                invertedSig[i] = ((ParmItem)this.Parms.Listofparmitems[string.Format("MeasAppl$I01$Parameter$DSP$InvertedSig$InvertedSig_{0}", i + 1)]).Val;
                zeroCross[i] = ((ParmItem)this.Parms.Listofparmitems[string.Format("MeasAppl$I01$Parameter$DSP$ZeroCross$ZeroCross_{0}", i + 1)]).Val;
            }

            for (int i = 0; i < 8; i++)
            {
                if (transform[i] != -1)
                {
                    this.UpdateBetweenMeterTypeValues(string.Format("MeasAppl$I01$Parameter$SpoolPiece$PathAngle$Path_{0}", i + 1), angles[transform[i]]);
                    this.UpdateBetweenMeterTypeValues(string.Format("MeasAppl$I01$Parameter$SpoolPiece$PathLength$Path_{0}", i + 1), paths[transform[i]]);
                    this.UpdateBetweenMeterTypeValues(string.Format("MeasAppl$I01$Parameter$DSP$ReceiveDelay$ReceiveDelay_{0}", i + 1), delays[transform[i]]);

                    this.UpdateBetweenMeterTypeValues(string.Format("MeasAppl$I01$Parameter$DSP$DetectThresh$DetectThresh_{0}", i + 1), detectThresh[transform[i]]);
                    this.UpdateBetweenMeterTypeValues(string.Format("MeasAppl$I01$Parameter$DSP$DetectCrit$DetectCrit_{0}", i + 1), detectCrit[transform[i]]);
                    this.UpdateBetweenMeterTypeValues(string.Format("MeasAppl$I01$Parameter$DSP$DetectMethod$DetectMethod_{0}", i + 1), detectMethod[transform[i]]);
                    this.UpdateBetweenMeterTypeValues(string.Format("MeasAppl$I01$Parameter$DSP$InvertedSig$InvertedSig_{0}", i + 1), invertedSig[transform[i]]);
                    this.UpdateBetweenMeterTypeValues(string.Format("MeasAppl$I01$Parameter$DSP$ZeroCross$ZeroCross_{0}", i + 1), zeroCross[transform[i]]);
                }
                else
                {
                    this.UpdateBetweenMeterTypeValues(string.Format("MeasAppl$I01$Parameter$SpoolPiece$PathAngle$Path_{0}", i + 1), "0");
                    this.UpdateBetweenMeterTypeValues(string.Format("MeasAppl$I01$Parameter$SpoolPiece$PathLength$Path_{0}", i + 1), "0");
                    this.UpdateBetweenMeterTypeValues(string.Format("MeasAppl$I01$Parameter$DSP$ReceiveDelay$ReceiveDelay_{0}", i + 1), "0");
                }
            }
        }

        /// <summary>
        /// Writes the value and sets ValueChanged directly, without the Items and FilesEdited
        /// bookkeeping done by the handlers.
        /// </summary>
        private void UpdateBetweenMeterTypeValues(string parlocation, string newparval)
        {
            var parmitem = (ParmItem)this.Parms.Listofparmitems[parlocation];
            parmitem.Val = newparval;
            parmitem.ValueChanged = true;
        }

        /// <summary>
        /// Copies the I01 path and detection parameters into a measurement instance. For each of
        /// eight paths and eight parameter kinds, UpdateSharedParameter passes the I01 item and the
        /// instance to the manager.
        /// </summary>
        private void UpdateSharedParameters(int instance)
        {
            var institem = (ParmItem) this.Parms.Listofparmitems["MeasAppl$I01$Parameter$General$InstrumentType"];

            var typeenum=new ParameterEnum();
            // The instrument type's enum entry is found by comparing EnumVal with the stored
            // value. A blank ParameterEnum is used when none matches.
            foreach (ParameterEnum pe in institem.ParameterEnum)
            {
                if (pe.EnumVal == institem.Val)
                {
                    typeenum = pe;
                    break;
                }
            }

            PrireRia.Meters.MeterPathTypeConfigurations.GetMeterPathTypeConfigurations((eMeterType)typeenum.EnumNumber);

            for (int i = 0; i < 8; i++)
            {
                var pathangle = (ParmItem)this.Parms.Listofparmitems[string.Format("MeasAppl$I01$Parameter$SpoolPiece$PathAngle$Path_{0}", i + 1)];
                this.UpdateSharedParameter(pathangle, instance);

                var pathlength = (ParmItem)this.Parms.Listofparmitems[string.Format("MeasAppl$I01$Parameter$SpoolPiece$PathLength$Path_{0}", i + 1)];
                this.UpdateSharedParameter(pathlength, instance);

                var recdelay = (ParmItem)this.Parms.Listofparmitems[string.Format("MeasAppl$I01$Parameter$DSP$ReceiveDelay$ReceiveDelay_{0}", i + 1)];
                this.UpdateSharedParameter(recdelay, instance);

                var detectThresh = (ParmItem)this.Parms.Listofparmitems[string.Format("MeasAppl$I01$Parameter$DSP$DetectThresh$DetectThresh_{0}", i + 1)];
                this.UpdateSharedParameter(detectThresh, instance);

                var detectCrit = (ParmItem)this.Parms.Listofparmitems[string.Format("MeasAppl$I01$Parameter$DSP$DetectCrit$DetectCrit_{0}", i + 1)];
                this.UpdateSharedParameter(detectCrit, instance);

                var detectMethod = (ParmItem)this.Parms.Listofparmitems[string.Format("MeasAppl$I01$Parameter$DSP$DetectMethod$DetectMethod_{0}", i + 1)];
                this.UpdateSharedParameter(detectMethod, instance);

                var invertedSig = (ParmItem)this.Parms.Listofparmitems[string.Format("MeasAppl$I01$Parameter$DSP$InvertedSig$InvertedSig_{0}", i + 1)];
                this.UpdateSharedParameter(invertedSig, instance);

                var zeroCross = (ParmItem)this.Parms.Listofparmitems[string.Format("MeasAppl$I01$Parameter$DSP$ZeroCross$ZeroCross_{0}", i + 1)];
                this.UpdateSharedParameter(zeroCross, instance);
            }
        }

        /// <summary>
        /// Converts the item's ParXPath into a lookup key with "I01". When that key names an item,
        /// the manager propagates that item to the given instance. Any path parameter can be passed
        /// here, not only an angle.
        /// </summary>
        private void UpdateSharedParameter(ParmItem angle, int instance)
        {
            string paharname = (Utils.Utils.ConvertParNameToTagName(angle.ParXPath, "I01"));
            if (this.Parms.Listofparmitems[paharname] != null)
            {
                var pathangle1 = (ParmItem)this.Parms.Listofparmitems[paharname];
                this.Parms.UpdateSharedParameters(pathangle1, false, instance);
            }
        }

        /// <summary>
        /// Sets the path angle, length and receive delay of all eight paths of an instance to "0"
        /// before the shared values are copied in. The key is "I0" followed by the number; for
        /// example, instance 2 gives "I02".
        /// </summary>
        private void CleanSharedParameters(int instance)
        {
            for (int i = 0; i < 8; i++)
            {
                var pathangle = (ParmItem)this.Parms.Listofparmitems[string.Format("MeasAppl$I0{0}$Parameter$SpoolPiece$PathAngle$Path_{1}", instance, i + 1)];
                pathangle.NotifyUpdate = false;
                pathangle.Val = "0";
                pathangle.NotifyUpdate = true;

                var pathlength = (ParmItem)this.Parms.Listofparmitems[string.Format("MeasAppl$I0{0}$Parameter$SpoolPiece$PathLength$Path_{1}", instance, i + 1)];
                pathlength.NotifyUpdate = false;
                pathlength.Val = "0";
                pathlength.NotifyUpdate = true;

                var recdelay = (ParmItem)this.Parms.Listofparmitems[string.Format("MeasAppl$I0{0}$Parameter$DSP$ReceiveDelay$ReceiveDelay_{1}", instance, i + 1)];
                recdelay.NotifyUpdate = false;
                recdelay.Val = "0";
                recdelay.NotifyUpdate = true;
            }
        }

        /// <summary>
        /// Choice combo handler. The newly chosen branch replaces the old one: a sibling branch is
        /// removed, the previous choice's nodes are removed, the new branch is attached, and the
        /// parent's DefaultValue becomes the branch's Lr. Modbus choices trigger the duplicate
        /// register check. An empty AddedItems list makes the index throw, and the error is logged.
        /// </summary>
        private void Choice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var pt = e.AddedItems[0] as ParmTreeItem;
                if (pt != null)
                {
                    this.RemoveParameterUpdated(pt);
                    if (e.RemovedItems.Count > 0)
                    {
                        var removedpt = e.RemovedItems[0] as ParmTreeItem;
                        if (removedpt != null)
                        {
                            this.RemoveTreeNodes(removedpt);
                        }
                    }

                    this.AddTreeNodes(pt);
                    pt.Parent.DefaultValue = pt.Lr;

                    this.ParameterUpdated(sender, pt);

                    if (pt.ParPath.Contains("Modbus"))
                    {
                        this.ValidateParameters();
                    }
                }
            }
            catch (Exception e1)
            {
                Utils.Utils.WriteException(e1);
            }
        }
        /// <summary>
        /// Template Delete handler. The list box is reset to its first entry, and that entry's
        /// ParXPath names what is deleted. Result items whose key contains
        /// "&lt;I0x&gt;.&lt;ParXPath&gt;" are dropped; then the matching child node or parameter
        /// item is removed and the file is marked as edited. Each removal loop stops after its
        /// first change, because the collection it enumerates was modified.
        /// </summary>
        private void DeleteParam_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var temppti = ((Button)sender).Tag as ParmTreeItem;

                if (temppti != null)
                {
                    var templistbox = this.GetGridListBox();

                    templistbox.SelectedIndex = 0;
                    if (templistbox.SelectedItem != null)
                    {
                        var tagvalue = templistbox.SelectedItem as TagNameValue;
                        if (tagvalue != null)
                        {
                            string fullpath = PathParsing.GetI0FromPath(temppti.ParPath) + "." + tagvalue.TagValue;

                            var toremove = new List<string>();
                            foreach (var r in this.Parms.ResultItems)
                            {
                                if (r.Key.Contains(fullpath))
                                {
                                    toremove.Add(r.Key);
                                }
                            }

                            foreach (string remove in toremove)
                            {
                                this.Parms.ResultItems.Remove(remove);
                            }

                            foreach (object o in temppti.Children)
                            {
                                var pt = o as ParmTreeItem;
                                if ((pt != null) && (pt.ParXPath == tagvalue.TagValue))
                                {
                                    this.RemoveAllParmItemChildren(pt);
                                    this.Parms.RemoveFromParmTreeItems(pt);
                                    temppti.Children.Remove(o);
                                    Utils.Utils.AddFilesEdited(this.FilesEdited, temppti, string.Empty, string.Empty);
                                    this.Parms.AddToParmTreeItems(temppti);
                                    break;
                                }
                            }

                            foreach (ParmItem pti in temppti.ParmItems)
                            {
                                if (pti.ParXPath == tagvalue.TagValue)
                                {
                                    this.Parms.RemoveFromParmItems(pti);
                                    pti.Parent.ParmItems.Remove(pti);
                                    Utils.Utils.AddFilesEdited(this.FilesEdited, temppti, string.Empty, string.Empty);
                                    this.Parms.AddToParmTreeItems(pti.Parent);
                                    break;
                                }
                            }


                            
                        }

                        LoadTemplateGridChildren(temppti, templistbox);

                        this.Parms.VerifyValidInputs(null);

                        this.DoUpload = true;
                        this.BuildParmDataGrid(temppti);
                        templistbox.SelectedIndex = 0;
                    }
                }
            }
            catch (Exception e1)
            {
                Utils.Utils.WriteException(e1);
            }
        }

        /// <summary>
        /// Event combo handler. It stores the chosen event's PathName in Dr and registers the item
        /// again as changed.
        /// </summary>
        private void EventItemSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var cmb = sender as ComboBox;
                if (cmb != null)
                {
                    var pi = cmb.Tag as ParmItem;

                    if (pi != null)
                    {
                        var eventitem = cmb.SelectedItem as EventItem;
                        if (eventitem != null)
                        {
                            this.Items.Remove(pi);
                            this.FilesEdited.Remove(pi.ParPath);
                            pi.Dr = eventitem.PathName;
                            this.ParameterUpdated(cmb, pi);
                        }
                    }
                }
            }
            catch (Exception e1)
            {
                Utils.Utils.WriteException(e1);
            }
        }

        /// <summary>
        /// Returns the last ListBox directly inside parmEditGrid, matched by exact type, or a new
        /// unattached ListBox when there is none.
        /// </summary>
        private ListBox GetGridListBox()
        {
            var templistbox = new ListBox();
            foreach (UIElement ctrl in this.parmEditGrid.Children)
            {
                if (ctrl.GetType() == typeof(ListBox))
                {
                    templistbox = (ListBox)ctrl;
                }
            }

            return templistbox;
        }

        /// <summary>
        /// Import combo handler. ValidatePathName normalises the chosen result's path into Dr, and
        /// shared copies are updated. A plain value item whose new link is empty also loses its
        /// value.
        /// </summary>
        private void Im_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var cmb = sender as ComboBox;
                if (cmb != null)
                {
                    var pi = cmb.Tag as ParmItem;
                    if (pi != null)
                    {
                        var resultitem = cmb.SelectedItem as ResultItem;
                        if (resultitem != null)
                        {
                            this.Items.Remove(pi);
                            this.FilesEdited.Remove(pi.ParPath);

                            string newresult = PathParsing.ValidatePathName(resultitem.PathName, resultitem.ParXPath, resultitem.Instance);

                            pi.Dr = newresult; 

                            this.Parms.UpdateSharedParameters(pi);

                            if (!pi.At.Contains("REF") && newresult == string.Empty)
                            {
                                pi.Val = string.Empty;
                            }

                            this.ParameterUpdated(cmb, pi);
                        }
                    }
                }
            }
            catch (Exception e1)
            {
                Utils.Utils.WriteException(e1);
            }
        }

        /// <summary>
        /// Applies a foreground brush to a ComboBox or TextBox. Other element types are left
        /// unchanged.
        /// </summary>
        private void UpdateUserControlColor(object usercontrol, Brush color)
        {
            var combo = usercontrol as ComboBox;

            if (combo != null)
            {
                combo.Foreground = color;
                return;
            }

            var text = usercontrol as TextBox;

            if (text != null)
            {
                text.Foreground = color;
            }
        }

        /// <summary>
        /// First half of the edit pattern. For a tree node, RemoveTreeNodes removes a sibling
        /// branch and the node's file entry is dropped. For a parameter item, the item is dropped
        /// from Items and its file from FilesEdited, so ParameterUpdated can add each back exactly
        /// once.
        /// </summary>
        private void RemoveParameterUpdated(object updatedparameter)
        {
            // Remove Parameter form tree and items
            var p = updatedparameter as ParmTreeItem;
            if (p != null)
            {

                this.RemoveTreeNodes(p);

                this.FilesEdited.Remove(p.ParPath);

            }
            else
            {
                var pi = updatedparameter as ParmItem;

                if (pi != null)
                {
                    this.Items.Remove(pi);
                    this.FilesEdited.Remove(pi.ParPath);
                }
            }
        }

        /// <summary>
        /// Second half of the edit pattern. The file is marked as edited. A tree node has its
        /// subtree registered, is coloured as changed and sets DoUpload; a parameter item is
        /// registered with the manager and appended to Items. When valid is true, the control is
        /// coloured and the manager is told of the change. The window title gets its asterisk, and
        /// Modbus paths run the duplicate register check.
        /// </summary>
        private void ParameterUpdated(object usercontrol, object updatedparameter, bool valid = true)
        {
            Utils.Utils.AddFilesEdited(this.FilesEdited, updatedparameter, string.Empty, string.Empty);

            string px = string.Empty;
            string xpath = string.Empty;
            var pt = updatedparameter as ParmTreeItem;
            if (pt != null)
            {
                this.AddItemsToSave(pt);
                px = pt.ParPath;
                xpath = pt.ParXPath;
                if (valid)
                {
                    pt.FontColor = Utils.Utils.changedBrush;
                }

                this.DoUpload = true;
            }
            else
            {
                var pi = updatedparameter as ParmItem;
                if (pi != null)
                {
                    this.Parms.AddToParmItems(pi);
                    this.Items.Add(pi);
                    px = pi.ParPath;
                    xpath = pi.ParXPath;
                    if (valid)
                    {
                        pi.FontColor = Utils.Utils.changedBrush;
                    }
                }
            }

            if(valid)
            { 
                this.UpdateUserControlColor(usercontrol, Utils.Utils.changedBrush);
                this.Parms.UpdateParmItemChanged(updatedparameter);
            }
            this.UpdateMeterWindow(this.Parms.Meter.Name);

            if (px.Contains("Modbus"))
            {
                this.ValidateParameters();
            }
        }

        /// <summary>
        /// Rebuilds unitNames from the UnitService.properties file in the meter's configuration
        /// folder. Parms must already be set.
        /// </summary>
        private void LoadUnitNameTable()
        {
            this.unitNames = new Hashtable();

            string filename = Utils.Utils.GetDevicesMeterConfigurationFolder(this.Parms.Meter.Name) + "\\AFB\\UnitService\\Lang\\UnitService.properties";
            Utils.Utils.ReturnUniCodeLine(ref this.unitNames, filename);
        }

        /// <summary>
        /// PhyClass combo handler. Val takes the chosen class, the linked result item gets the new
        /// class, and the grid is rebuilt so unit combos that depend on this class reload their
        /// lists.
        /// </summary>
        private void PhysicalUnitCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var cb = sender as ComboBox;
                if (cb != null)
                {
                    var pi = cb.Tag as ParmItem;
                    if (pi != null)
                    {
                        var ut = cb.SelectedItem as UnitType;
                        if (ut != null)
                        {
                            this.RemoveParameterUpdated(pi);

                            pi.Val = ut.Value;
                            this.ParameterUpdated(cb, pi);

                            this.Refreshparmitems(pi);

                            this.BuildParmDataGrid(pi.Parent);
                        }
                    }
                }
            }
            catch (Exception e1)
            {
                Utils.Utils.WriteException(e1);
            }
        }
        /// <summary>
        /// Finds the first result linked to this parameter, removes it from the dictionary, sets
        /// its Ph to the new class and adds it again through AddToResultItems. The loop stops right
        /// after this, because the dictionary it enumerates has changed.
        /// </summary>
        private void Refreshparmitems(ParmItem phpval)
        {
            foreach (ResultItem result in this.Parms.ResultItems.Values)
            {
                if (result.LinkXPath == phpval.ParXPath)
                {
                    this.Parms.ResultItems.Remove(result.ParXPath);
                    result.Ph = phpval.Val;
                    this.Parms.AddToResultItems(result, false);
                    break;
                }
            }
        }

        /// <summary>
        /// Refills the combos in the current grid without rebuilding it. Import combos get the
        /// results for the class held by their linked parameter, and the result whose name equals
        /// Val is selected. UnitClass combos are refilled by SetupUnitComboBox. Handlers are
        /// detached during the refill, so it does not count as an edit.
        /// </summary>
        private void RefreshComboBoxes()
        {
            foreach (UIElement o in this.parmEditGrid.Children)
            {
                var c = o as ComboBox;
                if (c != null)
                {
                    var temppi = c.Tag as ParmItem;
                    if (temppi != null)
                    {
                        var parmitem = temppi;

                        if (parmitem != null)
                        {
                            if (parmitem.Usage == "Import")
                            {
                                c.SelectionChanged -= this.Im_SelectionChanged;
                                // ItemsSource is cleared before Items.Add, because WPF throws when
                                // items are changed directly while ItemsSource is set.
                                c.ItemsSource = null;

                                var ppiall = this.Parms.GetParmItemByXPath(parmitem.LinkXPath);
                                List<ResultItem> results = this.Parms.GetResultsByPh(ppiall.Val, true, string.Empty);
                                if (results.Count > 0)
                                {
                                    foreach (ResultItem result in results)
                                    {
                                        c.Items.Add(result);
                                        if (parmitem.Val == result.Name)
                                        {
                                            c.SelectedItem = result;
                                        }
                                    }
                                }
                                c.SelectionChanged += this.Im_SelectionChanged;
                            }
                            else if (parmitem.Type == "UnitClass")
                            {
                                c.SelectionChanged -= this.Uc_SelectionChanged;
                                c.ItemsSource = null;

                                this.SetupUnitComboBox(c, parmitem);
                                c.SelectionChanged += this.Uc_SelectionChanged;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the first queued entry for the class. The loop ends right after the removal,
        /// because the list it enumerates has changed.
        /// </summary>
        private void RemoveUnitsByClass(string utclass)
        {
            foreach (UnitTypes temp in this.UnitItems)
            {
                if (temp.Class == utclass)
                {
                    this.UnitItems.Remove(temp);
                    break;
                }
            }
        }

        /// <summary>
        /// LostFocus commit for value text boxes. Input is accepted when it is a valid number
        /// within the Rn range, or whenever the parameter is String32 or String64. Unchanged text
        /// returns without marking anything as changed. Rejected input in an editable box turns the
        /// text red, and the stored value stays as it was.
        /// </summary>
        private void UpdateTextBox(object sender, RoutedEventArgs e)
        {
            try
            {
                var dataTextBox = sender as TextBox;
                if (dataTextBox != null)
                {
                    var parmitem = dataTextBox.Tag as ParmItem;
                    if (parmitem != null)
                    {
                        // && binds tighter than ||, so the string types bypass both the number
                        // check and the range check.
                        if (Utils.Utils.IsValidTextBoxNumber(dataTextBox.Text) && ParameterParsing.RangeCheck(dataTextBox.Text, parmitem.Rn) || (parmitem.Type == "String32" || parmitem.Type == "String64"))
                        {
                            if (!dataTextBox.IsReadOnly)
                            {
                                // To not update ParameterChanged Status
                                if (dataTextBox.Text != parmitem.Val)
                                {
                                    string oldval = parmitem.Val;

                                    this.RemoveParameterUpdated(parmitem);
                                    parmitem.Val = dataTextBox.Text;

                                    // Update the spool piece minimums
                                    this.Parms.UpdateSharedParameters(parmitem);

                                    this.ParameterUpdated(dataTextBox, parmitem);

                                    // When this parameter supplies its parent's label (LrPar
                                    // without "@" equals the last ParXPath segment), the parent
                                    // node is renamed to match the new value.
                                    if (parmitem.Parent.LrPar.Replace("@", string.Empty) ==
                                        parmitem.ParXPath.Remove(0, parmitem.ParXPath.LastIndexOf("/") + 1))
                                    {
                                        string reflabel = parmitem.Parent.LrParRef;

                                        string globalLinkXPath = parmitem.Parent.XPath;
                                        globalLinkXPath = globalLinkXPath.Remove(globalLinkXPath.IndexOf("/"));

                                        // The label template is read from properties, using the
                                        // first XPath segment and the parent's LrParRef as the
                                        // key.
                                        string labelresult = (string) this.Parms.properties[globalLinkXPath + "\\" + reflabel];
                                        // The manager entry for the parent is removed before the
                                        // rename and added back once the name has changed.
                                        this.Parms.RemoveFromParmTreeItems(parmitem.Parent);
                                        if (!string.IsNullOrEmpty(parmitem.Val))
                                        {
                                            // The greedy groups capture the text from the last "{"
                                            // that has a "}" after it up to the last "}". Example:
                                            // the template "Register {0}" with value "Flow" gives
                                            // "Register Flow". Without braces, the value alone
                                            // becomes the name.
                                            var r = new System.Text.RegularExpressions.Regex(@".*({.*}).*");
                                            if (r.IsMatch(labelresult))
                                            {
                                                string cleanlabel = r.Match(labelresult).Groups[1].Value;
                                                string finalcleanlabel = labelresult.Replace(cleanlabel, parmitem.Val);
                                                parmitem.Parent.ChildName = finalcleanlabel;
                                                parmitem.Parent.Name = finalcleanlabel;
                                            }
                                            else
                                            {
                                                parmitem.Parent.ChildName = parmitem.Val;
                                                parmitem.Parent.Name = parmitem.Val;

                                            }
                                        }

                                        this.Parms.AddToParmTreeItems(parmitem.Parent);

                                        // Results under the parent's path get the old name segment
                                        // replaced in their FullName. For example, "I01.Old.Value"
                                        // becomes "I01.New.Value" when the value changes from Old
                                        // to New.
                                        foreach (ResultItem ri in this.Parms.ResultItems.Values)
                                        {
                                            string plabel = parmitem.ParXPath.Remove(parmitem.ParXPath.LastIndexOf("/"));
                                            if (ri.ParXPath.Contains(plabel))
                                            {
                                                string resultname = ri.FullName;

                                                ri.FullName = resultname.Replace("." + oldval + ".",
                                                                                     "." + parmitem.Val + ".");
                                            }
                                        }
                                    }

                                    parmitem.FontColor = Utils.Utils.changedBrush;
                                    
                                    // A changed text value can create or resolve duplicate
                                    // register numbers, so the duplicate check runs after every
                                    // accepted change.
                                    this.ValidateParameters();
                                    dataTextBox.Foreground = parmitem.FontColor;
                                }

                                return;
                            }
                        }

                        if (!dataTextBox.IsReadOnly)
                        {
                            dataTextBox.Foreground = Brushes.Red;
                        }
                    }
                }
            }
            catch (Exception e1)
            {
                Utils.Utils.WriteException(e1);
            }


        }

        /// <summary>
        /// Checks that the Modbus register items of the currently chosen branches have unique
        /// values within each instance. The key is "&lt;I0x&gt;.&lt;value&gt;", so "40001" in I01
        /// and in I02 do not clash, while two "40001" values in I01 both become bad items. Items
        /// without a conflict get the default colour and leave the bad list, and the manager is
        /// notified. Bad items are painted with the removed-link brush at the end, which also
        /// repaints a first occurrence that was reset earlier in the same pass. Returns false while
        /// any bad item remains.
        /// </summary>
        public bool ValidateParameters()
        {
            bool valid = true;
            var seenItems = new Dictionary<string, ParmItem>();
            foreach (DictionaryEntry parlocation in this.Parms.Listofparmitems)
            {
                var pi = parlocation.Value as ParmItem;

                // When the grandparent's DefaultValue equals the parent's Lr, the branch holding
                // this register is the active choice.
                if (pi != null && pi != null && (PathParsing.IsModbusRegister(pi.ParXPath) &&
                    pi.Parent.Parent.DefaultValue == pi.Parent.Lr))
                {
                    string key = PathParsing.GetI0FromPath(pi.ParPath) + "." + pi.Val;
                    if (seenItems.ContainsKey(key))
                    {
                        ParmItem temp = seenItems[key];
                        if (!this.baditems.Contains(temp))
                        {
                            this.baditems.Add(temp);
                        }

                        if (!this.baditems.Contains(pi))
                        {
                            this.baditems.Add(pi);
                        }
                    }
                    else
                    {
                        if (this.baditems.Contains(pi))
                        {
                            this.baditems.Remove(pi);
                            this.Parms.UpdateParmItemChanged(pi);
                        }

                        pi.FontColor = Utils.Utils.defaultBrush;
                        seenItems.Add(key, pi);
                    }
                }
            }

            if (this.baditems.Count > 0)
            {
                valid = false;
            }

            foreach (ParmItem pit in this.baditems)
            {
                pit.FontColor = Utils.Utils.removedDRBrush;
                this.Parms.UpdateParmItemChanged(pit);
            }

            return valid;
        }

        /// <summary>
        /// Remembers the selected tree item and shows its node. The unit service node, whose Lr is
        /// compared case-insensitively, gets the units view. Any other node first has its event
        /// message values checked, then gets the parameter grid. OriginalSource is used because the
        /// Selected event bubbles up from nested items.
        /// </summary>
        private void TreeViewItem_Selected(object sender, RoutedEventArgs e)
        {
            var item = e.OriginalSource as TreeViewItem;

            if (item != null)
            {
                this.lastSelectedTreeViewItem = item;

                var pti = item.Header as ParmTreeItem;

                if (pti != null)
                {
                    if (pti.Lr.ToUpper() == "UNITSERVICE")
                    {
                        this.BuildUnitsDataGrid(pti);
                        return;
                    }
                    // set Modbus Enum Values
                    this.Parms.CheckForEventMessages(pti);
                    this.BuildParmDataGrid(pti);
                }
            }
        }

        /// <summary>
        /// Unit combo handler. It stores the chosen unit in Un and registers the item as changed;
        /// this handler does not touch the value itself.
        /// </summary>
        private void U_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var cb = sender as ComboBox;
                if (cb != null)
                {
                    var pi = cb.Tag as ParmItem;
                    if (pi != null)
                    {
                        var ut = cb.SelectedItem as UnitType;
                        if (ut != null)
                        {
                            this.RemoveParameterUpdated(pi);
                            pi.Un = ut.Value;
                            this.ParameterUpdated(cb, pi);
                        }
                    }
                }
            }
            catch (Exception e1)
            {
                Utils.Utils.WriteException(e1);
            }
        }

        /// <summary>
        /// UnitClass combo handler. It stores the chosen unit in Val and rebuilds the grid.
        /// </summary>
        private void Uc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var cb = sender as ComboBox;
                if (cb != null)
                {
                    var pi = cb.Tag as ParmItem;
                    if (pi != null)
                    {
                        var ut = cb.SelectedItem as UnitType;
                        if (ut != null)
                        {
                            this.RemoveParameterUpdated(pi);
                            pi.Val = ut.Value;
                            this.ParameterUpdated(cb, pi);
                            this.BuildParmDataGrid(pi.Parent);
                        }
                    }
                }
            }
            catch (Exception e1)
            {
                Utils.Utils.WriteException(e1);
            }
        }

        /// <summary>
        /// Default-unit combo handler in the units view. The class entry is taken off the queue,
        /// and OldUnit and DefaultUnit are set for the conversion. Affected values are then
        /// converted, their files marked as edited, and the new default written to unitdefvalues.
        /// OldUnit is set to the new unit before the entry is queued again, so a further change
        /// converts from it. Example: PhTemp going from UnGradCelsius to UnGradFahrenheit converts
        /// between those two, then stores UnGradFahrenheit in both fields.
        /// </summary>
        private void Units_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var ut = (UnitType)e.AddedItems[0];
                var ut2 = (UnitTypes)((ComboBox)sender).Tag;

                if (!this.FilesEdited.Contains(this.Paths + "\\UnitService\\I01\\UnitService.par"))
                {
                    this.FilesEdited.Add(this.Paths + "\\UnitService\\I01\\UnitService.par");
                }

                this.UnitItems.Remove(ut2);

                ut2.OldUnit = ut2.DefaultUnit;
                ut2.DefaultUnit = ut.Value;
                this.DoUpload = true;

                var ritems = new List<UnitTypes> { ut2 };
                List<ParmItem> convertedvalues = this.Parms.UpdateUnitValues(ritems);
                this.Parms.unitdefvalues[ut2.Class] = ut2.DefaultUnit;

                foreach (ParmItem pi in convertedvalues)
                {
                    if (!this.FilesEdited.Contains(pi.ParPath))
                    {
                        this.FilesEdited.Add(pi.ParPath);
                    }
                }

                this.Items.AddRange(convertedvalues);
                ut2.OldUnit = ut.Value;
                this.UnitItems.Add(ut2);
            }
            catch (Exception e1)
            {
                Utils.Utils.WriteException(e1);
            }
        }

        /// <summary>
        /// Lists the tree's AFB instances that are not system blocks, for the add/remove dialog.
        /// The system list is the built-in names plus the meter's SFB names, compared in upper case
        /// against each root node's XPath. Module is the instance token without "I0"; for example,
        /// "I02" gives "2". System nodes are left out of the result.
        /// </summary>
        public ObservableCollection<AFBFile> GetAllAFBs()
        {
            var afbfiles = new ObservableCollection<AFBFile>();

            var machine = new List<string>
                              {
                                  "DENSVISC",
                                  "GEOMCORR",
                                  "AUDITTRAIL",
                                  "EVENTSERVICE",
                                  "FDMAN",
                                  "IPROT",
                                  "USERS",
                                  "UNITSERVICE",
                                  "TIMECRON",
                                  "MEASTOOLS",
                                  "NGQIO",
                                  "SYSTEM",
                                  "PEG",
                                  "CORENGQ"
                              };
            var continerexisited = new List<string>
                                       {
                                           "DENSVISC",
                                           "GEOMCORR",
                                           "CORENGQ",
                                           "AUDITTRAIL",
                                           "EVENTSERVICE",
                                           "FDMAN",
                                           "IPROT",
                                           "MEASTOOLS",
                                           "NGQIO",
                                           "PEG",
                                           "SYSTEM",
                                           "TIMECRON",
                                           "UNITSERVICE",
                                           "USERS"
                                       };

            foreach (AFBFile sfb in this.Meter.SFBs)
            {
                if (!machine.Contains(sfb.Name.ToUpper()))
                {
                    machine.Add(sfb.Name.ToUpper());
                }

                if (!continerexisited.Contains(sfb.Name.ToUpper()))
                {
                    continerexisited.Add(sfb.Name.ToUpper());
                }
            }

            foreach (ParmTreeItem pti in this.Parms.Root.Children)
            {
                var afbfile = new AFBFile();

                string io = PathParsing.GetI0FromPath(pti.ParPath);
                string displayfile = PathParsing.GetAFBNameFromFilePath(pti.ParPath);
                afbfile.Name = displayfile;
                afbfile.ProperName = pti.Name;


                afbfile.Module = io.Replace("I0", string.Empty);

                if (continerexisited.Contains(pti.XPath.ToUpper()))
                {
                    afbfile.FontStyle = FontStyles.Italic;
                    afbfile.Color = Brushes.DimGray;
                }
                else
                {
                    afbfile.Match = true;
                    afbfiles.Add(afbfile);
                }
            }

            return afbfiles;
        }

        /// <summary>
        /// Opens the add/remove AFB dialog and applies the result. The dialog offers the meter's
        /// AFBs that are not system blocks and have an AFBSFBPath. On OK, each added AFB gets its
        /// parameter and definition files registered, and measurement AFBs receive the shared I01
        /// values for their instance. Removals go through RemoveAFB. Both sets of choices are
        /// merged into the pending lists by Name and Module without duplicates, and
        /// MeterTypesUpdated is raised.
        /// </summary>
        private void AddAFB_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var meterafbs = new ObservableCollection<AFBFile>();
                var allafbs = new ObservableCollection<AFBFile>();
                var machine = new List<string>
                                  {
                                      "DENSVISC",
                                      "GEOMCORR",
                                      "AUDITTRAIL",
                                      "EVENTSERVICE",
                                      "FDMAN",
                                      "IPROT",
                                      "USERS",
                                      "UNITSERVICE",
                                      "TIMECRON",
                                      "MEASTOOLS",
                                      "NGQIO",
                                      "SYSTEM",
                                      "PEG",
                                      "CORENGQ"
                                  };
                meterafbs = this.GetAllAFBs();

                foreach (AFBFile afb in this.Meter.AFBs)
                {
                    if (!machine.Contains(afb.Name.ToUpper()))
                    {
                        if (afb.AFBSFBPath != string.Empty)
                        {
                            afb.ProperName = this.Parms.LoadNameLR(afb.Name, afb.Name);
                            allafbs.Add(afb);
                        }
                    }
                }

                var f = new frmAddRemoveAFBS { MeterAFBS = meterafbs, AllAFBS = allafbs, PreAFBsToAdd = this.AFBsToAdd, PreAFBsToRemove = this.AFBsToRemove };
                f.Init();
                // ShowDialog returns a nullable bool, so only an explicit true applies the
                // changes.
                if (f.ShowDialog() == true)
                {
                    if (f.AFBSToAdd.Count > 0)
                    {
                        this.DoUpload = true;

                        // Add AFBs
                        foreach (AFBFile afb in f.AFBSToAdd)
                        {
                            string io = PathParsing.GetI0String(afb.Module);
                            // The parameter file path is "<ParmFilePath>\<name>\<I0x>\<name>.par"
                            // and the definition path is "<ParmFilePath>\<name>\<name>.def". The
                            // .par path is then converted to forward slashes.
                            string dir =
                                this.Parms.ParmFilePath + "\\" + afb.Name + "\\" + io + "\\" + afb.Name + ".par";
                            string dir2 = this.Parms.ParmFilePath + "\\" + afb.Name + "\\" + afb.Name + ".def";
                            dir = dir.Replace('\\', '/');
                            Utils.Utils.AddAFB(afb.Name, afb.Module, this.Meter.Name, this.Parms, this.FilesEdited,
                                               dir, dir2);
                            if (afb.Name.Contains(@"MeasAppl"))
                            {
                                // Every shared parameter of the new instance is matched to its I01
                                // counterpart, and the manager copies that counterpart into the
                                // instance.
                                foreach (DictionaryEntry item in this.Parms.Listofparmitems)
                                {
                                    var tempparm = item.Value as ParmItem;
                                    if (tempparm != null && (tempparm.ParPath.Contains(io) && tempparm.SharedParameter))
                                    {
                                        string paharname = (Utils.Utils.ConvertParNameToTagName(tempparm.ParXPath, "I01"));
                                        if (this.Parms.Listofparmitems.ContainsKey(paharname))
                                        {
                                            var pathangle1 =
                                                this.Parms.Listofparmitems[paharname] as ParmItem;
                                            if (pathangle1 != null)
                                            {
                                                int instance = PathParsing.GetI0NumberFromPath(io);
                                                this.Parms.UpdateSharedParameters(pathangle1, false, instance);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    if (f.AFBSToRemove.Count > 0)
                    {
                        // Remove AFBs
                        this.RemoveAFB(f.AFBSToRemove);
                    }

                    // Check list after try to change values back.
                    Utils.Utils.CompareBeforeAndAfter(f.AFBSToRemove, this.AFBsToAdd);

                    Utils.Utils.CompareBeforeAndAfter(f.AFBSToAdd, this.AFBsToRemove);

                    foreach (AFBFile afb in f.AFBSToAdd)
                    {
                        // contains stays true only when no pending entry has the same Name and
                        // Module, and only then is the AFB appended.
                        bool contains = true;
                        foreach (AFBFile listafb in this.AFBsToAdd)
                        {
                            if (listafb.Name == afb.Name && listafb.Module == afb.Module)
                            {
                                contains = false;
                                break;
                            }
                        }

                        if (contains)
                        {
                            this.AFBsToAdd.Add(afb);
                        }
                    }

                    foreach (AFBFile afb in f.AFBSToRemove)
                    {
                        bool contains = true;
                        foreach (AFBFile listafb in this.AFBsToRemove)
                        {
                            if (listafb.Name == afb.Name && listafb.Module == afb.Module)
                            {
                                contains = false;
                                break;
                            }
                        }

                        if (contains)
                        {
                            this.AFBsToRemove.Add(afb);
                        }
                    }

                    this.RaiseMeterTypesChanged();
                }
            }
            catch (Exception e1)
            {
                Utils.Utils.WriteException(e1);
            }
        }

        private void RaiseMeterTypesChanged()
        {
            if (this.MeterTypesUpdated != null)
            {
                this.MeterTypesUpdated(this, null);
            }
        }

        /// <summary>
        /// Removes AFB instances from the tree and from every manager lookup. For each AFB, the
        /// root children are scanned from the end. The first whose ParPath contains
        /// "&lt;name&gt;.par" and the I0 token of its module is detached, together with its tree
        /// items, parameter items, results, event messages and event signals. Module text that is
        /// not a number counts as module 1. Afterwards inputs are validated, DoUpload is set and
        /// the meter is flagged to reload parameters.
        /// </summary>
        public void RemoveAFB(List<AFBFile> afbstoremove)
        {
            try
            {
                foreach (AFBFile remove in afbstoremove)
                {
                    for (int i = this.Parms.Root.Children.Count - 1; i >= 0; i--)
                    {
                        int module = 1;

                        int parsedmodule;
                        if (int.TryParse(remove.Module, out parsedmodule))
                        {
                            module = parsedmodule;
                        }

                        var pti = (ParmTreeItem)this.Parms.Root.Children[i];

                        string displayfile = PathParsing.GetI0String(module);
                        if (pti.ParPath.Contains(remove.Name + ".par") && pti.ParPath.Contains(displayfile))
                        {
                            this.Parms.Root.Children.Remove(pti);

                            var ptis = new List<string>();
                            // Keys are collected first and removed in a second loop, because
                            // removing from a table while enumerating it throws.
                            foreach (DictionaryEntry item in this.Parms.Listofparmtreeitems)
                            {
                                var tempitem = (ParmTreeItem)item.Value;
                                if (tempitem.ParPath.Contains(remove.Name + ".par") && tempitem.ParPath.Contains(displayfile))
                                {
                                    ptis.Add((string)item.Key);
                                }
                            }

                            foreach (string di in ptis)
                            {
                                if (this.Parms.Listofparmtreeitems[di] != null)
                                {
                                    this.Parms.Listofparmtreeitems.Remove(di);
                                }
                            }

                            ptis = new List<string>();
                            foreach (DictionaryEntry item in this.Parms.Listofparmitems)
                            {
                                var tempitem = (ParmItem)item.Value;
                                if (tempitem.ParPath.Contains(remove.Name + ".par") && tempitem.ParPath.Contains(displayfile))
                                {
                                    ptis.Add((string)item.Key);
                                }
                            }

                            foreach (string di in ptis)
                            {
                                if (this.Parms.Listofparmitems[di] != null)
                                {
                                    this.Parms.Listofparmitems.Remove(di);
                                }
                            }

                            ptis = new List<string>();

                            foreach (KeyValuePair<string, ResultItem> item in this.Parms.ResultItems)
                            {
                                ResultItem tempitem = item.Value;
                                if (tempitem.PathName.Contains(remove.Name) && tempitem.PathName.Contains(displayfile))
                                {
                                    ptis.Add(item.Key);
                                }
                            }

                            foreach (string di in ptis)
                            {
                                if (this.Parms.ResultItems.ContainsKey(di))
                                {
                                    this.Parms.ResultItems.Remove(di);
                                }
                            }


                            // Iterating from the end keeps the indexes still to be visited valid
                            // after each removal.
                            for (int i2 = this.Parms.EventMessages.Count - 1; i2 >= 0; i2--)
                            {
                                EventItem eih = this.Parms.EventMessages[i2];
                                if (eih.PathName.Contains(remove.Name) && eih.PathName.Contains(displayfile))
                                {
                                    this.Parms.EventMessages.Remove(eih);
                                }
                            }

                            for (int i2 = this.Parms.EventSignals.Count - 1; i2 >= 0; i2--)
                            {
                                EventItem eih = this.Parms.EventSignals[i2];
                                if (eih.PathName.Contains(remove.Name) && eih.PathName.Contains(displayfile))
                                {
                                    this.Parms.EventSignals.Remove(eih);
                                }
                            }

                            
                            // For each AFB, only the first matching root node is removed.
                            break;
                        }
                    }
                }

                this.Parms.VerifyValidInputs(this.AFBsToRemove);
                this.DoUpload = true;

                this.Meter.ReloadParms = true;
            }
            catch (Exception e1)
            {
                Utils.Utils.WriteException(e1);
            }
        }
        #endregion
        #endregion

        #region Copy Methods
        /// <summary>
        /// Copy is always available. The executed handler ignores sources that are not tree items
        /// bound to a node.
        /// </summary>
        private void CopyParmTreeItem_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CopyParmTreeItem_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var item = e.OriginalSource as TreeViewItem;

            if (item != null)
            {
                var pti = item.Header as ParmTreeItem;
                if (pti != null)
                {
                    this.currentCopyParmTreeItem = pti;
                }
            }
        }

        /// <summary>
        /// Paste is enabled only when a node has been copied and the target tree item's node has
        /// the same XPath, so values go only onto nodes of the same kind.
        /// </summary>
        private void PasteParmTreeItem_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            bool canexecute = false;
            if (this.currentCopyParmTreeItem != null)
            {
                TreeViewItem item = e.OriginalSource as TreeViewItem;

                if (item != null)
                {
                    var tempparmtreeitem = item.Header as ParmTreeItem;

                    if ((tempparmtreeitem != null) && (tempparmtreeitem.XPath == this.currentCopyParmTreeItem.XPath))
                    {
                        canexecute = true;
                    }
                }
            }

            e.CanExecute = canexecute;
        }

        /// <summary>
        /// Pastes the copied node onto the target. It then reloads live values for the target and
        /// its subtree, validates inputs and registers all of the target's items for saving.
        /// </summary>
        private void PasteParmTreeItem_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.currentCopyParmTreeItem != null)
            {
                TreeViewItem item = e.OriginalSource as TreeViewItem;

                if (item != null)
                {
                    var tempparmtreeitem = item.Header as ParmTreeItem;

                    if ((tempparmtreeitem != null) && (tempparmtreeitem.XPath == this.currentCopyParmTreeItem.XPath))
                    {
                        this.Copy(this.currentCopyParmTreeItem, tempparmtreeitem);
                        this.Parms.LoadLiveValuesFromDefFile(tempparmtreeitem);
                        this.LoadChildLiveValues(tempparmtreeitem);
                        this.Parms.VerifyValidInputs(null);
                        this.AddItemsToSave(tempparmtreeitem);
                    }
                }
            }
        }

        /// <summary>
        /// Copies a subtree's values onto a node with the same XPath. A differing choice is
        /// switched first: the target's DefaultValue is set and the matching branch is swapped in.
        /// Children are matched by ParXPath and copied recursively. A child missing under an Array
        /// or ArrayOfChoices is created from the template with the same template number and then
        /// copied; children still without a match are skipped. Parameter items are copied last.
        /// </summary>
        private void Copy(ParmTreeItem copyparmitem, ParmTreeItem pasteparmitem)
        {
            if ((copyparmitem.Type == "Choice") && (copyparmitem.DefaultValue != pasteparmitem.DefaultValue))
            {
                // Change the choice and paste the corrected template children
                pasteparmitem.DefaultValue = copyparmitem.DefaultValue;

                var clearparmItem = new ParmTreeItem();

                // The choice item whose Lr equals the new default is the branch to attach. When
                // none matches, a blank node is used.
                foreach (ParmTreeItem c in pasteparmitem.ChoiceItems)
                {
                    if (c.Lr == pasteparmitem.DefaultValue)
                    {
                        clearparmItem = c;
                        break;
                    }
                }

                this.RemoveTreeNodes(clearparmItem);
                this.AddTreeNodes(clearparmItem);
                this.DoUpload = true;
            }

            foreach (ParmTreeItem pti in copyparmitem.Children)
            {
                copyparmitem.Children.IndexOf(pti);

                var found = false;
                foreach (ParmTreeItem pti2 in pasteparmitem.Children)
                {
                    if (pti.ParXPath == pti2.ParXPath)
                    {
                        found = true;
                        this.Copy(pti, pti2);
                        break;
                    }
                }

                if (!found)
                {
                    if ((pti.Parent.Type == "ArrayOfChoices") || (pti.Parent.Type == "Array"))
                    {
                        // Make new template item
                        int number = PathParsing.GetTemplateNumber(pti.ParXPath);
                        this.Parms.LoadTemplateParmItem(pasteparmitem, null, false, false, false, number);

                        // Check whether the new template item was created
                        foreach (ParmTreeItem pti2 in pasteparmitem.Children)
                        {
                            if (pti.ParXPath == pti2.ParXPath)
                            {
                                found = true;
                                this.Copy(pti, pti2);
                                break;
                            }
                        }
                    }
                }
            }

            this.CopyParmItems(copyparmitem, pasteparmitem);
        }

        /// <summary>
        /// For each item, copies Val, Un and Dr to the target item with the same ParXPath. At and
        /// St are copied only when they differ, and then their write flags are set. Items without a
        /// counterpart are skipped.
        /// </summary>
        private void CopyParmItems(ParmTreeItem copyparmitem, ParmTreeItem pasteparmitem)
        {
            foreach (ParmItem pi in copyparmitem.ParmItems)
            {
                foreach (ParmItem pi2 in pasteparmitem.ParmItems)
                {
                    if (pi.ParXPath == pi2.ParXPath)
                    {
                        pi2.Val = pi.Val;
                        pi2.Un = pi.Un;
                        pi2.Dr = pi.Dr;
                        if (pi2.At != pi.At)
                        {
                            pi2.At = pi.At;
                            pi2.WriteAt = true;
                        }

                        if (pi2.St != pi.St)
                        {
                            pi2.St = pi.St;
                            pi2.WriteSt = true;
                        }

                        break;
                    }
                }
            }
        }
        

        #endregion

    }
}
