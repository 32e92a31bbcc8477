/*
 * Builds the in-memory parameter model of a device from its parameter directory, pairing each
 * module's XML definition (.def) file with the parameter (.par) file of every instance folder.
 * InitParmTree walks the module and instance folders, loads the language properties, and passes
 * each complete def/par pair to LoadPar. LoadPar loads the def document into the shared DefFile
 * field and then fills tree items, event messages, event signals and result items.
 * LoadParmParameters descends a par node's children and looks each one up in DefFile by its def
 * XPath, turning it into a leaf ParmItem, a nested ParmTreeItem, a choice option, a live-value
 * ResultItem or an event item. Display names come from LoadNameLR reading the properties table,
 * which is why InitParmTree calls LoadProperties before LoadPar; most failures are logged through
 * Utils.WriteException and loading moves on.
 */
using System;
using System.IO;
using System.Xml;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using PrireRia.Meters;
using Path = System.IO.Path;
using PrireRia.Utils;

namespace PrireRia.Parm
{
    /// <summary>
    /// The ParmTreeManager class is used to read the contents of a device's par files.
    /// The parmTreeManager's 4 main properties are Listofparmitems, Listofparmtreeitems, eventMessages, and results.
    /// ParmTreeItems and ParmItems are loaded into Listofparmitems and Listofparmtreeitems, respectively.  
    /// These items, properties that do not change after a verification process is performed, are then loaded into the ParmTreePanel in WPFParmTree.
    /// ParmItems and ParmTreeItems are the same, except for the Children and ChildItems property, additional properties are added to ParmItems that are used
    /// when the parm tree is displayed.  All Parm items are relative to a par file path, 
    /// so the path names of the par files must be included with the parmitem to make it to be unique,
    /// that's why the Listofparmitems and Listofparmtreeitems are both hashtables, unique keys are needed to store these.
    /// This class is mostly specific for Sonic, but it could be extended to be used for other devices in the future.
    /// </summary>
    public partial class ParmTreeManager
    {
        /// <summary>
        /// This method initializes the parmtree manager using the properities of that instrument and all par files loaded into the manager by using the InitParmTree method.
        /// </summary>
        /// <param name="excludedir"></param>
        /// <param name="bw"></param>
        public void InitParmTree(List<string> excludedir = null, BackgroundWorker bw = null)
        {
            // Declared outside the loops so it holds the par path of whichever instance is
            // currently being processed.
            string parfilepath = string.Empty;

            // This outer try covers directory enumeration and the two default loads; an exception
            // here is logged and ends the whole load, while per-instance failures are caught
            // further in.
            try
            {
                // ParmFilePath is the root folder: each subfolder is one module whose folder name
                // is its uid, with the def file directly inside it and par files in instance
                // subfolders.
                var parmFile = new DirectoryInfo(ParmFilePath);
                // The default units and default par data are loaded once, before any module folder
                // is read.
                LoadDefUnits();
                LoadDefPar();
                // Progress accumulates across all modules and instances and is only reported when
                // a BackgroundWorker is given.
                int progress = 0;

                foreach (DirectoryInfo d in parmFile.GetDirectories())
                {
                    // A null exclusion list loads every module; otherwise a folder is skipped when
                    // its name is in the list, compared exactly with List.Contains.
                    if (excludedir == null || !excludedir.Contains(d.Name))
                    {
                        string uid = d.Name;
                        // The def path is built from the folder name, e.g. folder "Flow" gives
                        // "<root>\Flow\Flow.def"; the paths are joined with backslashes.
                        string deffilepath = d.FullName + "\\" + uid + ".def";
                        string tag = string.Empty;

                        // A non-empty language prefix becomes a file-name suffix, e.g. prefix "de"
                        // gives tag "_de".
                        if (Meter.Preferences.LanguagePrefix != string.Empty)
                        {
                            tag = "_" + Meter.Preferences.LanguagePrefix;
                        }

                        // With tag "_de" this looks for "<root>\Flow\Lang\Flow_de.properties";
                        // when that file is missing it falls back to the untagged
                        // "Flow.properties", which is checked again further down.
                        string langprop = d.FullName + "\\Lang\\" + uid + tag + ".properties";
                        if (!File.Exists(langprop))
                        {
                            tag = string.Empty;
                            langprop = d.FullName + "\\Lang\\" + uid + tag + ".properties";
                        }

                        // Only instance folders named "I" followed by exactly two digits are read,
                        // e.g. "I01" or "I12"; "I1", "I100" and "i01" do not match because the
                        // pattern is anchored and case-sensitive.
                        var regex = new Regex(@"^I[0-9][0-9]$");
                        // The increment is 100 divided by the number of module folders with
                        // integer division, e.g. 3 modules give 33; it is added once for every
                        // instance whose par file is loaded, not once per module.
                        int progressincrement = parmFile.GetDirectories().Count() != 0 ? 100 / parmFile.GetDirectories().Count() : 0;
                       
                        // Every subfolder of the module is visited, but only those matching the
                        // instance pattern are processed.
                        foreach (DirectoryInfo i in d.GetDirectories())
                        {
                            if (regex.IsMatch(i.Name))
                            {
                                try
                                {
                                    // The par file in an instance folder has the module's name,
                                    // e.g. "<root>\Flow\I01\Flow.par".
                                    parfilepath = i.FullName + "\\" + uid + ".par";

                                    if (langprop != null && parfilepath != null)
                                    {
                                        // The full load path needs the properties file, the def
                                        // file and the par file all present.
                                        if (File.Exists(langprop) && File.Exists(deffilepath) && File.Exists(parfilepath))
                                        {
                                            // Properties are loaded before LoadPar so that the
                                            // label lookups made while parsing find this module's
                                            // names.
                                            LoadProperties(langprop);

                                            // The def file is opened read-only with read sharing
                                            // only to test its length; LoadPar reopens it, which
                                            // the shared read access allows.
                                            using (FileStream str = new FileStream(deffilepath, FileMode.Open, FileAccess.Read, FileShare.Read))
                                            {
                                                try
                                                {
                                                    // An empty def file is skipped without loading and
                                                    // without advancing progress.
                                                    if (File.Exists(parfilepath) && (str.Length != 0))
                                                    {
                                                        // The folder name is passed as the module name;
                                                        // LoadPar uses it to leave out the PP section for
                                                        // some modules.
                                                        LoadPar(parfilepath, deffilepath, uid);

                                                        if (bw != null)
                                                        {
                                                            progress += progressincrement;
                                                            bw.ReportProgress(progress);
                                                        }
                                                    }
                                                }
                                                catch (Exception innerex)
                                                {
                                                    // A failure while loading one instance is logged and
                                                    // the loop continues with the next instance folder.
                                                    Utils.Utils.WriteException(innerex, "");
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // When the def or par file is missing, the labels are
                                            // still loaded if the properties file exists.
                                            if (File.Exists(langprop))
                                            {
                                                LoadProperties(langprop);
                                            }

                                            // A module folder named "UnitService" in any letter
                                            // case is loaded by its own loader, which needs only
                                            // the par file.
                                            if (File.Exists(parfilepath) && uid.ToUpper() == "UNITSERVICE")
                                            {
                                                LoadUnitServiceParFile(parfilepath);
                                            }
                                        }
                                    }
                                }
                                catch (Exception instex)
                                {
                                    // Exceptions in path building or file checks for one instance
                                    // are logged here so the other instances still load.
                                    Utils.Utils.WriteException(instex, "");
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs any failure from the folder walk or the default loads; the items loaded
                // before it stay in place.
                Utils.Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// The LoadPar method is the main method for reading the contents of a par file into a parmtreemanger
        /// It loads the par file contents and the def file information necessary into parmtreeitems
        /// The par xml document is the main xml document used in reading par information
        /// The info from the par xml document is searched for in the def doc, the information is loaded from the def doc and added to a ParmTreeITem
        /// ParmTreeItems can be either a node with children, or a parameter item containing no children.
        /// The parameter information is added to the Listofparmtreeitems hashtable.
        /// The parameter information containing no children is added to the Listofparmitems hashtable.
        /// </summary>        
        public void LoadPar(string parFile, string defFile, string afbName)
        {
            // The try sits inside both using statements, so the stream and reader are disposed
            // when the method returns, whether normally or after a logged exception.
            using (var defFileStream = new FileStream(defFile, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (XmlTextReader defxmlreader = new XmlTextReader(defFile, defFileStream))
            try
            {
                // DefFile is shared state: later steps (LoadChoiceItem, IsChildlessParmItem,
                // LoadParmParameters) query it, so it must hold this module's def document before
                // any par node is processed.
                DefFile.Load(defFile);
                XmlDocument parXmlDoc = new XmlDocument();
                // With no resolver, external resources such as DTDs referenced by the par file are
                // not fetched while loading.
                parXmlDoc.XmlResolver = null;

                // An empty def file stops here, so nothing from this par file is added.
                if (File.Exists(parFile) && (defFileStream.Length != 0))
                {
                    parXmlDoc.Load(parFile);
                    DefFile.Load(defFile);
                    // Enumerations are loaded from the def document before any par item, ahead of
                    // the items that are then built from it.
                    LoadParmTreeEnums(DefFile);
                    // The par sections are read in a fixed order: "Parameter" first, then "PP",
                    // "Communication" and "Input".
                    LoadParmTreeItemFromParFile(parXmlDoc, parFile, "Parameter");

                    // The PP section is skipped for the modules named exactly "GasQuality" and
                    // "MeasTools".
                    if (afbName != "GasQuality" && afbName != "MeasTools")
                    {
                        LoadParmTreeItemFromParFileNodeName(parXmlDoc, parFile, "PP");
                    }

                    LoadParmTreeItemFromParFileNodeName(parXmlDoc, parFile, "Communication");
                    LoadParmTreeItemFromParFileNodeName(parXmlDoc, parFile, "Input");
                    // The instance identifier taken from the par path is passed to every def-file
                    // loader below so that their path names are qualified by instance.
                    string io = PathParsing.GetI0FromPath(parFile);
                    // Passing null makes the event loader start from the module's own Events node.
                    LoadEventMessagesFromDefFile(defFile, null, io);
                    LoadEventSignalsFromDefFile(defFile, io);
                    // Results are collected from five named def sections in turn and then from the
                    // overload that takes no section name.
                    LoadResultsFromDefFile(defFile, "Results", io);
                    LoadResultsFromDefFile(defFile, "Diagnostics", io);
                    LoadResultsFromDefFile(defFile, "Output", io);
                    LoadResultsFromDefFile(defFile, "Input", io);
                    LoadResultsFromDefFile(defFile, "EmuDiags", io);
                    LoadResultsFromDefFile(defFile, io);
                }
            }
            catch (Exception ex)
            {
                // Any failure while loading this pair is logged and the caller moves on to the
                // next instance.
                Utils.Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// The LoadChoiceItem method loads the options of a choice parameter from the def file into the ChoiceItems of the ParmTreeItem.
        /// Nested choices are loaded recursively, other options get their sub choice items loaded.
        /// </summary>
        /// <param name="p">The choice ParmTreeItem.</param>
        /// <param name="rootnode">The def node of the choice; looked up by the XPath of the item when null.</param>
        public void LoadChoiceItem(ParmTreeItem p, XmlNode rootnode)
        {
            // Without a loaded def document, no choice options are added.
            if (DefFile != null)
            {
                if (rootnode == null)
                {
                    // When no def node is passed, the item's def XPath is looked up; if nothing
                    // matches, the choice keeps no options.
                    rootnode = DefFile.SelectSingleNode(p.XPath);
                }
            
                if (rootnode != null)
                {
                    // Each child of the choice's def node describes one selectable option.
                    foreach (XmlNode childnode in rootnode)
                    {
                        string nodename = childnode.Name;
                        string newxpath = p.XPath + "/" + childnode.Name;
                        string type = LoadNodeAttribute(childnode, "Type");
                        string usage = LoadNodeAttribute(childnode, "Usage");

                        // Live values, imports and unit or physical classes are not options of the
                        // choice and are skipped.
                        if (usage != "Livevalue" && type != "UnitClass" && type != "PhyClass" && usage != "Import")
                        {
                            // An option extends the choice's paths by its node name, e.g. XPath
                            // "Flow/Mode" and node "Off" give "Flow/Mode/Off", and shares the
                            // choice's def and par files.
                            ParmTreeItem childnodept = new ParmTreeItem() { DefPath = p.DefPath, XPath = p.XPath + "/" + nodename, ParXPath = p.ParXPath + "/" + nodename, ParPath = p.ParPath, Parent = p };
                            childnodept.Lr = LoadNodeAttribute(childnode, "LabelRef");
                            childnodept.LrPar = LoadNodeAttribute(childnode, "LabelRefPar");
                            childnodept.LrParRef = LoadNodeAttribute(childnode, "LabelRefVar");
                            // The display name comes from the label reference and is then adjusted
                            // by SetArrayName without an index.
                            childnodept.Name = LoadNameLR(childnodept.XPath, childnodept.Lr);
                            childnodept.Type = type;
                            childnodept.Usage = usage;
                            childnodept.Name = SetArrayName(childnodept.ParXPath, childnodept.Name, false, 0);

                            if (childnodept.Type == "Array")
                            {
                                // The template check runs only for options of type Array.
                                childnodept.TemplateParent = CheckNodeIfTemplateItem(childnode);
                            }

                            // Users, enabled state and security type are copied from the choice,
                            // so an option is edited under the same rules as its choice.
                            childnodept.Users = p.Users;
                            childnodept.Enabled = p.Enabled;
                            childnodept.SecurityType = p.SecurityType;
                            p.ChoiceItems.Add(childnodept);

                            // When the par file has not yet recorded a selection for this choice
                            // (DefaultValue empty), its "Off" option becomes the shown child and
                            // the choice is registered again with it.
                            if (p.DefaultValue == string.Empty && childnodept.Usage == "Off")
                            {
                                p.Children.Add(childnodept);
                                AddToParmTreeItems(p);
                            }

                            // Recursively call this method again if the current choice item has more choice items.
                            if (childnodept.Type == "Choice")
                            {
                                // Nested choices recurse with the def node passed in, so no XPath
                                // lookup is needed at that level.
                                LoadChoiceItem(childnodept, childnode);
                            }

                            // Load Subchoice items and it's children.
                            if (childnodept.Type != "Choice")
                            {
                                // Load Subchoice items and it's children.
                                LoadSubChoiceItems(childnodept, childnode, string.Empty, false, false);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method is used for getting events from the def file (the located at the xpath /AFBName/Events) into a list of event messages.
        /// First it is checked if the eventmessages xml element is null.  If false, the eventmessages are loaded into the eventmessags property of the 
        /// parmtreemanger.
        /// The name of the eventMessages are taken from the language property file by searching 
        /// for the XPath of the event item to get the Label refernce; the label ref is used to locate the correct name in the
        /// language property file.
        /// </summary>
        /// <param name="defFilePath"></param>
        /// <param name="eventmessages"></param>
        public void LoadEventMessagesFromDefFile(string defFilePath, XmlNode eventmessages, string io)
        {
            // The module name is the def file's name without folder and extension, e.g.
            // "C:\x\Flow.def" gives "Flow", and is used both as the root element name and as the
            // label section.
            string afbname = Path.GetFileNameWithoutExtension(defFilePath);

            if (eventmessages == null)
            {
                // With no node given, the search starts at the Events element under the module's
                // root element; the XmlNode indexer returns the first child element with that
                // name.
                eventmessages = DefFile[afbname]["Events"];
            }

            if (eventmessages != null)
            {
                // Each child is either an event with a Type attribute or a grouping node that is
                // searched one level deeper.
                foreach (XmlNode eventmessage in eventmessages)
                {
                    if (eventmessage != null && eventmessage.Attributes != null && eventmessage.Attributes["Type"] != null)
                    {
                        // An Array event is expanded into one event item for each index in its
                        // range.
                        if (eventmessage.Attributes["Type"].Value == "Array")
                        {
                            // Both bounds of the index range are read as integers from the event's
                            // def attributes.
                            int minIndex = Convert.ToInt32(eventmessage.Attributes["MinIndex"].Value);
                            int minOccurs = Convert.ToInt32(eventmessage.Attributes["minOccurs"].Value);
                            // The label of the array node followed by a dot is the prefix for the
                            // full names of its entries.
                            string namenocounter = LoadNameLR(afbname, eventmessage.Name) + ".";
                            string fullname = GetFullName(eventmessage, afbname, namenocounter, string.Empty);
                            // Only the first child element is used as the template for every index
                            // of the array.
                            XmlNode childeventmessage = eventmessage.ChildNodes[0];
                            string xpath = GetNodeXpath(childeventmessage);

                            // The range is inclusive on both ends, e.g. MinIndex 1 and minOccurs 3
                            // give indexes 1, 2 and 3, so three items.
                            for (int i = minIndex; i <= minOccurs; i++)
                            {
                                var em = new EventItem { NodeName = childeventmessage.Name };
                                LoadEventItemNodeXMLElements(em, childeventmessage);
                                em.Name = LoadNameLR(xpath, em.Lr);
                                // SetArrayName with the index gives each entry its own name built
                                // from the shared label.
                                em.Name = SetArrayName(xpath, em.Name, true, i);
                                em.FullName = fullname + em.Name;
                                em.PathName = xpath;
                                // Slashes become dots, e.g. "Flow/Events/Err_x" becomes
                                // "Flow.Events.Err_x".
                                em.PathName = em.PathName.Replace("/", ".");

                                // Paths that do not already contain the instance get it inserted
                                // after the first segment, e.g. with io "I01" the path becomes
                                // "Flow.I01.Events.Err_x".
                                if (!em.PathName.Contains(io))
                                {
                                    int firstDot = em.PathName.IndexOf('.');
                                    em.PathName = em.PathName.Insert(firstDot, "." + io);

                                    // A trailing "_x" placeholder is replaced by the first run of
                                    // digits in the item's name, e.g. name "Error 3" turns
                                    // "...Err_x" into "...Err_3"; a name without digits leaves
                                    // "...Err_".
                                    if (em.PathName.EndsWith("_x"))
                                    {
                                        var arrayregex = new Regex("([0-9]+)");
                                        string arraynumber = arrayregex.Match(em.Name).Groups[1].Value;
                                        em.PathName = em.PathName.Replace("_x", "_" + arraynumber);
                                    }
                                }

                                em.XPath = xpath;
                                // Each index adds its own item, all sharing the same XPath but
                                // with different names and path names.
                                AddToEventMessages(em);
                            }
                        }
                        else if ((eventmessage.Attributes["Usage"] != null) && (eventmessage.Attributes["Usage"].Value == "Livevalue"))
                        {
                            // A Livevalue event that is not an array becomes a single event item.
                            var eventMessageItem = new EventItem();
                            string xpath = GetNodeXpath(eventmessage);
                            // The Ph, At, Un and Ab notes are read from the event's child
                            // elements, including the label reference used for the name below.
                            LoadEventItemNodeXMLElements(eventMessageItem, eventmessage); //Get Ph, At, Un, Ab notes.
                            eventMessageItem.NodeName = eventmessage.Name;
                            eventMessageItem.Name = eventmessage.Name;
                            eventMessageItem.Name = LoadNameLR(xpath, eventMessageItem.Lr);
                            string fullname = GetFullName(eventmessage, afbname, eventMessageItem.Name, string.Empty);
                            eventMessageItem.FullName = fullname;
                            eventMessageItem.PathName = xpath;

                            if (!eventMessageItem.PathName.Contains(io))
                            {
                                // Double slashes are collapsed before the slash-to-dot conversion
                                // so no empty segment appears in the dotted path.
                                eventMessageItem.PathName = eventMessageItem.PathName.Replace("//", "/");
                                eventMessageItem.PathName = eventMessageItem.PathName.Replace("/", ".");
                                int firstDot = eventMessageItem.PathName.IndexOf('.');

                                // A path without any dot is left unchanged here, since there is no
                                // first segment to insert the instance after.
                                if (firstDot != -1)
                                {
                                    // E.g. "Flow.Alarm" with io "I01" becomes "Flow.I01.Alarm".
                                    eventMessageItem.PathName = eventMessageItem.PathName.Insert(firstDot, "." + io);

                                    if (eventMessageItem.PathName.EndsWith("_x"))
                                    {
                                        var arrayregex = new Regex("([0-9]+)");
                                        string arraynumber = arrayregex.Match(eventMessageItem.Name).Groups[1].Value;
                                        eventMessageItem.PathName = eventMessageItem.PathName.Replace("_x", "_" + arraynumber);
                                    }
                                }
                            }

                            eventMessageItem.XPath = xpath;
                            AddToEventMessages(eventMessageItem);
                        }
                    }
                    else
                    {
                        // A node without a Type attribute is treated as a grouping node, and the
                        // search recurses with that node as the new root.
                        if (eventmessages.ChildNodes != null && eventmessages.ChildNodes.Count > 0)
                        {    // Go down another level in the heirarchy to find the event/warning messages.
                            LoadEventMessagesFromDefFile(defFilePath, eventmessage, io);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method loads the child liver values for the parmtreeitem specified into the result items.
        /// </summary>
        /// <param name="pti">The ParmTreeItem of the parent node.</param>
        public void LoadChildLiveValues(ParmTreeItem pti)
        {
            // if not instance root node/main tree, search for the liver value in the root node. 
            LoadLiveValuesFromDefFile(pti);

            // Depth-first: the node's own live values are loaded before each child is visited, and
            // every call reparses the def file from the item's DefPath because no root node is
            // passed.
            foreach (ParmTreeItem child in pti.Children)
            {
                LoadChildLiveValues(child);
            }
        }
        
        /// <summary>
        /// This method loads the live values for a def file.  
        /// It can be given an argument for the parent node that will be searched to load the live value for.
        /// This method is used much like the LoadDefaultParmItems method.
        /// Live values are stored in ResultItems hashtable.
        /// </summary>
        /// <param name="pti">The ParmTreeItem of the parent node yet to be loaded.</param>
        /// <param name="rootnode">The XmlNode of the paraent node yet to be loaded.</param>
        /// <param name="updateri">Flag to specifiy whether to the result item should be updated.</param>
        public void LoadLiveValuesFromDefFile(ParmTreeItem pti, XmlNode rootnode = null, bool updateri = false)
        {
            try
            {
                // The module name from the def file's name is the label section for the first name
                // lookup below.
                string afbname = Path.GetFileNameWithoutExtension(pti.DefPath);

                if (rootnode == null)
                {
                    // With no root node given, a separate document is loaded from the item's def
                    // path instead of the shared DefFile, and the XPath is made absolute by a
                    // leading slash.
                    var xml = new XmlDocument();
                    xml.XmlResolver = null;
                    xml.Load(pti.DefPath);
                    rootnode = xml.SelectSingleNode("/" + pti.XPath);
                }

                if (rootnode != null)
                {
                    foreach (XmlNode childnode in rootnode.ChildNodes)
                    {
                        // Only children whose Usage attribute is "Livevalue" become result items.
                        if (childnode.Attributes != null && childnode.Attributes["Usage"] != null && childnode.Attributes["Usage"].InnerText == "Livevalue")
                        {
                            var resultItem = new ResultItem();
                            resultItem.NodeName = childnode.Name;
                            // The result's def and par paths extend the parent's paths by the
                            // child's node name.
                            resultItem.XPath = pti.XPath + "/" + resultItem.NodeName;
                            resultItem.ParXPath = pti.ParXPath + "/" + resultItem.NodeName;
                            string afbName = Utils.Utils.GetAFBNameByModule(resultItem.ParXPath, Meter.AFBs, Meter.SFBs);
                            resultItem.AFBName = afbName;
                            string i0 = PathParsing.GetI0FromPath(pti.ParPath);
                            resultItem.Instance = i0;

                            // Results are keyed by instance and par path, e.g. "I01" and
                            // "Flow/Vol" give "I01.Flow/Vol"; an existing key is skipped unless
                            // updateri asks for the item to be rebuilt.
                            if (!ResultItems.ContainsKey(i0 + "." + resultItem.ParXPath) || updateri)
                            {
                                // The Lr, Ph, Un and At child elements are copied; Lr also gives a
                                // first display name from the module's label section.
                                foreach (XmlNode node in childnode)
                                {
                                    switch (node.Name)
                                    {
                                        case "Lr":
                                            resultItem.Lr = node.InnerXml;
                                            resultItem.Name = LoadNameLR(afbname, resultItem.Lr);
                                            break;
                                        case "Ph":
                                            resultItem.Ph = node.InnerXml;
                                            break;
                                        case "Un":
                                            resultItem.Un = node.InnerXml;
                                            break;
                                        case "At":
                                            resultItem.At = node.InnerXml;
                                            break;
                                    }
                                }

                                resultItem.FullName = GetFullName(childnode, afbname, resultItem.Name, string.Empty);
                                // The root node is the par path's first segment, e.g.
                                // "Flow/Vol/Rate" gives "Flow"; the path always has a slash
                                // because it was built with one above.
                                resultItem.RootNode = resultItem.ParXPath.Remove(resultItem.ParXPath.IndexOf('/'));
                                // E.g. "Flow/Vol/Rate" becomes "Flow.Vol.Rate" before the instance
                                // is inserted further down.
                                resultItem.PathName = resultItem.ParXPath.Replace("/", ".");
                                resultItem.Type = "Livevalue";
                                // Ph and Un are read again by XPath, replacing the values copied
                                // in the loop above.
                                resultItem.Ph = LoadXMLElement(resultItem.XPath, "Ph", "");
                                resultItem.Un = LoadXMLElement(resultItem.XPath, "Un", "");

                                // A Ph value containing "^." is a link to another parameter, so
                                // the linked parameter's current value replaces Ph when it is in
                                // Listofparmitems and LinkXPath records the linked path.
                                if (CheckDefNodeExists(resultItem.XPath, "Ph").Contains("^."))
                                {
                                    string parxpath = LoadParXMLElement(resultItem.XPath, "Ph", resultItem.ParXPath);
                                    string parname = Utils.Utils.ConvertParNameToTagName(parxpath, pti.ParPath);
                                    resultItem.LinkXPath = parxpath;

                                    if (Listofparmitems.ContainsKey(parname))
                                    {
                                        var parmPhItem = (ParmItem)Listofparmitems[parname];
                                        if (parmPhItem != null)
                                        {
                                            resultItem.Ph = parmPhItem.Val;
                                        }
                                    }
                                }

                                // The same link handling as for Ph is applied to the unit, without
                                // recording a link path.
                                if (CheckDefNodeExists(resultItem.XPath, "Un").Contains("^."))
                                {
                                    string parname = Utils.Utils.ConvertParNameToTagName(LoadParXMLElement(resultItem.XPath, "Un", resultItem.ParXPath), pti.ParPath);

                                    if (Listofparmitems.ContainsKey(parname))
                                    {
                                        var parmUnItem = (ParmItem)Listofparmitems[parname];
                                        if (parmUnItem != null)
                                        {
                                            resultItem.Un = parmUnItem.Val;
                                        }
                                    }
                                }

                                // These attributes are read from the def by XPath; Type replaces
                                // the "Livevalue" set above with the node's own Type attribute.
                                resultItem.AppUnit = LoadAttribute(resultItem.XPath, "AppUnit");
                                resultItem.Usage = LoadAttribute(resultItem.XPath, "Usage");
                                resultItem.Type = LoadAttribute(resultItem.XPath, "Type");
                                resultItem.FltProperty = LoadAttribute(resultItem.XPath, "FltProperty");
                                resultItem.FltCondition = LoadAttribute(resultItem.XPath, "FltCondition");
                                // The name is looked up again, now in the section of the XPath's
                                // first segment.
                                resultItem.Name = LoadNameLR(resultItem.XPath, resultItem.Lr);
                                // The parent's par path drops the last segment, e.g.
                                // "Flow/Vol/Rate" gives "Flow/Vol", and is turned into the
                                // tree-item key.
                                string parxpath2 = resultItem.ParXPath.Remove(resultItem.ParXPath.LastIndexOf('/'));
                                string parname2 = Utils.Utils.ConvertParNameToTagName(parxpath2, pti.ParPath);
                                var parentptb = (ParmTreeItem)Listofparmtreeitems[parname2];

                                // When the parent tree item is registered, the full name is built
                                // from it; otherwise the name from GetFullName above is kept.
                                if (parentptb != null)
                                {
                                    resultItem.FullName = GetFullNameFromParmItem(parentptb, resultItem.Name);
                                }

                                // The instance is inserted after the first segment when missing,
                                // e.g. "Flow.Vol.Rate" with instance "I01" becomes
                                // "Flow.I01.Vol.Rate".
                                if (!resultItem.PathName.Contains(resultItem.Instance))
                                {
                                    int firstDot = resultItem.PathName.IndexOf('.');
                                    resultItem.PathName = resultItem.PathName.Insert(firstDot, "." + resultItem.Instance);
                                }

                                // The root segment is used both as section and as label key to get
                                // the root's display name.
                                resultItem.DisplayRootNode = LoadNameLR(resultItem.RootNode, resultItem.RootNode);
                                // The updateri flag is passed on so that an existing result can be
                                // replaced rather than skipped.
                                AddToResultItems(resultItem, updateri);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// This method loads a label reference from the properties for an xpath referece.
        /// </summary>
        /// <param name="xpath"></param>
        /// <param name="lr"></param>
        /// <returns></returns>
        public string LoadNameLR(string xpath, string lr)
        {
            // The label section is the path's first segment, e.g. "Flow/Vol/Rate" gives "Flow"; a
            // path without a slash is used whole.
            string modxpath = xpath;
            if (xpath.Contains("/"))
            {
                modxpath = xpath.Remove(xpath.IndexOf('/'));
            }

            // Labels are keyed as section, backslash, reference, e.g. "Flow\VolRate".
            string name = (string)properties[modxpath + "\\" + lr];

            if (string.IsNullOrEmpty(name))
            {
                // A second lookup tries the same key with "_LR" appended, e.g. "Flow\VolRate_LR".
                name = (string)properties[modxpath + "\\" + lr + "_LR"]; ;

                if (string.IsNullOrEmpty(name))
                {
                    // When neither key has a non-empty label, the reference itself is returned, so
                    // a missing label shows the raw reference text.
                    name = lr;
                }
            }

            return name;
        }
        #region "private methods"

        /// <summary>
        /// Check the leaf nodes.
        /// </summary>
        /// <param name="node">Node to check.</param>
        /// <param name="currentpath">Current path</param>
        /// <returns>True/False</returns>
        private bool CheckLeafNodes(XmlNode node, string currentpath)
        {   
            // A node counts as a leaf only when it has children and its last child is one of the
            // value elements; e.g. <Rate><Val/><Un/></Rate> is a leaf, while a node ending in a
            // nested group is not.
            bool valid = false;

            // Check any node greater than or equal to a childless leaf node.
            if (node.ChildNodes.Count > 0)
            {
                // Only the last child is compared against these names; children before it are not
                // examined.
                string[] accepted = { "Val", "Un", "Dr", "St", "At" };

                foreach (string s in accepted)
                {
                    if (s == node.LastChild.Name)
                    {
                        valid = true;
                        break;
                    }
                }
            }

            return valid;
        }

        /// <summary>
        /// Check if the provided node is in fact a parm node.
        /// </summary>
        /// <param name="node">Node to check.</param>
        /// <param name="currentpath">Current xpath path.</param>
        /// <returns>True/False</returns>
        private bool IsParmNode(XmlNode node, string currentpath)
        {
            // True for a node that has children and is not itself a value element; text content
            // counts as a child, so <Val>5</Val> is rejected by name and an empty <Rate/> by
            // having no children.
            bool valid = true;
            string[] accepted = { "Val", "Un", "Dr", "St", "At" };
            
            if (node.HasChildNodes)
            {
                foreach (string s in accepted)
                {
                    if (node.Name == s)
                    {
                        valid = false;
                        break;
                    }
                }
            }
            else
            {
                valid = false;
            }

            return valid;
        }

        /// <summary>
        /// Check if the node is in fact a childless parm node.
        /// </summary>
        /// <param name="node">Node to check.</param>
        /// <param name="currentpath">Current xpath path.</param>
        /// <returns>True/False</returns>
        private bool IsChildlessParmItem(XmlNode node, string currentpath)
        {
            // The def node is looked up at the def path plus the par node's name, e.g.
            // "Flow/Setup" and "Mode" give "Flow/Setup/Mode".
            bool valid = true;
            string xpath = currentpath + "/" + node.Name;
            XmlNode newnode = DefFile.SelectSingleNode(xpath);
            bool restricted = false;

            // Only a def node with a Usage of "Import" or "Param" counts as a childless parameter;
            // a missing def node or Usage attribute gives false.
            if (newnode != null && newnode.Attributes.Count > 0 && newnode.Attributes["Usage"] != null)
            {
                string[] accepted = { "Import", "Param" };

                foreach (string s in accepted)
                {
                    if (newnode.Attributes["Usage"].Value == s)
                    {
                        restricted = true;
                        break;
                    }
                }

                if (!restricted)
                {
                    valid = false;
                }
            }
            else
            {
                valid = false;
            }

            return valid;
        }

        /// <summary>
        /// Recursive method used to build the respective assembly of the device's parameters according to 
        /// the loaded .par file.
        /// </summary>
        /// <param name="parentName"></param>
        /// <param name="parmNode"></param>
        /// <param name="currentRootNode"></param>
        /// <param name="currentpath"></param>
        public void LoadParmParameters(string parentName, XmlNode parmNode, ParmTreeItem currentRootNode, string currentpath)
        {
            // Parse the device's .par file.
            foreach (XmlNode node in parmNode.ChildNodes)
            {       
                // Computed once per node because both branch tests below use it.
                bool childlessparmnode = IsChildlessParmItem(node, currentpath);

                // Parameter nodes, and nodes the def marks as Import or Param, go into the first
                // branch; all other nodes are handled as choice options or as def-typed items
                // further down.
                if (IsParmNode(node, currentpath) || childlessparmnode == true)
                {
                    // Leaves become ParmItems; parameter nodes that are not leaves become
                    // ParmTreeItems and are descended into.
                    if (CheckLeafNodes(node, currentpath) || childlessparmnode == true)
                    {
                        // ParXPath follows the par document, while XPath follows the def document;
                        // they differ inside arrays, where par names carry indexes.
                        string xpath = currentRootNode.ParXPath + "/" + node.Name;
                        string modxpath = currentpath + "/" + node.Name;

                        // Under an Array parent, the def path is derived from the par path with
                        // ConvertNodeName.
                        if (currentRootNode.Type == "Array")
                        {
                            modxpath = ConvertNodeName(xpath);
                        }

                        var parmItem = new ParmItem()
                        {
                            ParXPath = xpath,
                            XPath = modxpath,
                            DefPath = DefFile.BaseURI,
                            ParPath = currentRootNode.ParPath,
                            Parent = currentRootNode,
                        };

                        // Only items whose def path contains "MeasAppl" and appears in
                        // sharedparameters are flagged as shared.
                        if (parmItem.XPath.Contains("MeasAppl") && sharedparameters.ContainsKey(parmItem.XPath))
                        {
                            parmItem.SharedParameter = true;
                        }
        
                        XmlNode newnode = DefFile.SelectSingleNode(modxpath);
                        parmItem.Usage = LoadNodeAttribute(newnode, "Usage");
                        parmItem.Type = LoadNodeAttribute(newnode, "Type");
                        parmItem.FltProperty = LoadNodeAttribute(newnode, "FltProperty");
                        parmItem.FltCondition = LoadNodeAttribute(newnode, "FltCondition");
                        // Def values are loaded first and par values second, so the par node's
                        // values are applied last.
                        LoadParmItemXMLValues(newnode, parmItem, true);  // Load Def node information into the parm item.
                        LoadParmItemXMLValues(node, parmItem, false);  // Load Parm node information into the parm item.
                        // Ph and Un are resolved against links between the par and def nodes, with
                        // the currently loaded value passed in.
                        parmItem.Ph = XmlParsing.GetLinkedValue(node, newnode, "Ph", parmItem.Ph);
                        parmItem.Un = XmlParsing.GetLinkedValue(node, newnode, "Un", parmItem.Un);
                        parmItem.Name = LoadNameLR(parmItem.XPath, parmItem.Lr);

                        // Reference Domain values.
                        if (newnode != null && parmItem.At.Contains("REF"))
                        {
                            // For items whose At contains "REF", the reference domain Rn is read
                            // through the def node's Ph value.
                            string ph = GetTrueNodeValue(newnode, "Ph");
                            parmItem.Rn = XmlParsing.CheckedLinkValue(newnode, ph, "Rn");
                        }

                        LoadUserInfoParmItem(node, parmItem, "");

                        // A leaf directly under a choice records its display name as the choice's
                        // current value.
                        if (currentRootNode.Type == "Choice")
                        {
                            currentRootNode.DefaultValue = parmItem.Name;
                        }

                        // AFB name isn't an array item.
                        parmItem.Name = SetArrayName(parmItem.ParXPath, parmItem.Name, false, 0);

                        // Update the name of the parent choice.
                        if (parmItem.Parent.LrPar != string.Empty)
                        {
                            // LrPar names the child whose value fills the parent's label, e.g.
                            // "@Tag" becomes "Tag"; LrParRef is the label key, looked up in the
                            // section of the parent XPath's first segment.
                            string xpath2 = parmItem.Parent.LrPar.Replace("@", string.Empty);
                            string lr = parmItem.Parent.LrParRef;
                            string xpath3 = parmItem.Parent.XPath;
                            xpath3 = xpath3.Remove(xpath3.IndexOf("/"));
                            string name = (string)properties[xpath3 + "\\" + lr];

                            // The parent is renamed only by the child whose last par segment
                            // matches that name and whose value is not empty.
                            if (parmItem.ParXPath.Remove(0, parmItem.ParXPath.LastIndexOf('/') + 1) == xpath2 && !string.IsNullOrEmpty(parmItem.Val))
                            {
                                // The pattern captures a braced placeholder, e.g. label "Channel
                                // {n}" with value "2" captures "{n}" and yields "Channel 2".
                                var regexget = new Regex(@".*({.*}).*");
                                
                                if (name != null && regexget.IsMatch(name))
                                {
                                    var match = regexget.Match(name);
                                    var replacewith = match.Groups[1].Value;
                                    string name3 = name.Replace(replacewith, parmItem.Val);

                                    // Name of choice parent.
                                    parmItem.Parent.ChildName = name3;
                                    parmItem.Parent.Name = name3;  // Name of choice parent.
                                }
                                else
                                {
                                    // Without a label or a placeholder in it, the child's value
                                    // alone becomes the parent's name.
                                    parmItem.Parent.ChildName = parmItem.Val;
                                    parmItem.Parent.Name = parmItem.Val;  // Name of choice parent.
                                }
                            }
                        }

                        // The item is added both to its parent's list and to the manager-wide
                        // parameter lookup.
                        currentRootNode.ParmItems.Add(parmItem);
                        AddToParmItems(parmItem);
    
                        // For the instrument type item, the text of its enum value is appended to
                        // the display name of the item three levels up, e.g. "Meter - X".
                        if (parmItem.XPath.Contains(Utils.Utils.InstrumentTypePath))
                        {
                            string val = Utils.Utils.GetEnumValue(this, parmItem);
                            ParmTreeItem rootnode = parmItem.Parent.Parent.Parent;
                            rootnode.DisplayName = rootnode.Name + " - " + val;
                        }

                        // A Modbus "Name" element with a value becomes its parent's display name.
                        if (parmItem.XPath.Contains("Modbus") && parmItem.XPath.EndsWith("/Name") && !string.IsNullOrEmpty(parmItem.Val))
                        {
                            parmItem.Parent.DisplayName = parmItem.Val;
                        }
                    }
                    else
                    {
                        // A parameter node that is not a leaf becomes a tree item whose children
                        // are loaded by the recursive call below.
                        string xpath = currentRootNode.ParXPath + "/" + node.Name;
                        string modxpath = currentpath + "/" + node.Name;

                        // Under Array and ArrayOfChoices parents, ConvertNodeName maps the
                        // def-side path so the def lookup finds the array's template node.
                        if (currentRootNode.Type == "Array" || currentRootNode.Type == "ArrayOfChoices")
                        {
                            modxpath = ConvertNodeName(modxpath);
                        }

                        XmlNode newnode = DefFile.SelectSingleNode(modxpath);
                        string type = LoadNodeAttribute(newnode, "Type");

                        ParmTreeItem parmTreeItem = new ParmTreeItem()
                        {
                            ParXPath = xpath,
                            XPath = modxpath,
                            DefPath = DefFile.BaseURI,
                            ParPath = currentRootNode.ParPath,
                            Type = type
                        };
                        
                        parmTreeItem.Usage = LoadNodeAttribute(newnode, "Usage");
                        parmTreeItem.Lr = LoadNodeAttribute(newnode, "LabelRef");
                        parmTreeItem.LrPar = LoadNodeAttribute(newnode, "LabelRefPar");
                        parmTreeItem.LrParRef = LoadNodeAttribute(newnode, "LabelRefVar");
                        parmTreeItem.Parent = currentRootNode;
                        parmTreeItem.Name = LoadNameLR(parmTreeItem.XPath, parmTreeItem.Lr);

                        // An empty label result is retried with the par node's name as the label
                        // key.
                        if (parmTreeItem.Name == string.Empty)
                        {
                            parmTreeItem.Name = LoadNameLR(parmTreeItem.XPath, node.Name);
                        }

                        // Array bounds and the template flag are read only for array types.
                        GetArrayAttributes(parmTreeItem, newnode);
                        LoadUserInfoParmTreeItem(node, parmTreeItem, "");

                        // Load noted maps as choice items.
                        if (parmTreeItem.Type == "Choice")
                        {
                            // A choice gets all its options from its def node before its par
                            // children are visited.
                            LoadChoiceItem(parmTreeItem, newnode);
                        }

                        // Remove an option from a choice item should it exist in the par file.
                        if (currentRootNode.Type == "Choice")
                        {
                            // At most one child that is unnamed, "Unused" or "Off" by name or
                            // usage is removed; the break is required because removing from the
                            // list inside its foreach would fail on the next iteration.
                            foreach (ParmTreeItem child in currentRootNode.Children)
                            {
                                if (child.Name == string.Empty || child.Name == "Unused" || child.Name.ToUpper() == "OFF" || child.Usage.ToUpper() == "OFF")
                                {
                                    currentRootNode.Children.Remove(child);
                                    break;
                                }
                            }

                            // Set the default value of a choice item.
                            if (currentRootNode.Children.Count == 0)
                            {
                                // A choice left with no children takes this item's label reference
                                // as its default, and the tree-item entry is replaced with
                                // currentRootNode.
                                currentRootNode.DefaultValue = parmTreeItem.Lr;
                                ParmTreeItem pt = (ParmTreeItem)Listofparmtreeitems[Utils.Utils.ConvertParNameToTagName(currentRootNode.ParXPath, currentRootNode.ParPath)];

                                if (currentRootNode.DefaultValue != pt.DefaultValue)
                                {
                                    Listofparmtreeitems.Remove(Utils.Utils.ConvertParNameToTagName(currentRootNode.ParXPath, currentRootNode.ParPath));
                                    Listofparmtreeitems.Add(Utils.Utils.ConvertParNameToTagName(currentRootNode.ParXPath, currentRootNode.ParPath), currentRootNode);
                                }

                                // After this step the choice's key maps to currentRootNode whether
                                // or not the default values differed.
                                Listofparmtreeitems.Remove(Utils.Utils.ConvertParNameToTagName(currentRootNode.ParXPath, currentRootNode.ParPath));
                                Listofparmtreeitems.Add(Utils.Utils.ConvertParNameToTagName(currentRootNode.ParXPath, currentRootNode.ParPath), currentRootNode);
                            }
                        }

                        // The index taken from the path is used by SetArrayName together with the
                        // parent's template flag.
                        int num = GetNumberFromPath(parmTreeItem);
                        parmTreeItem.Name = SetArrayName(parmTreeItem.ParXPath, parmTreeItem.Name, parmTreeItem.Parent.TemplateParent, num);

                        // A choice that already has a child keeps only that option: later subtrees
                        // are recorded in BadImportValues and are neither attached nor descended
                        // into.
                        if (currentRootNode.Type == "Choice" && currentRootNode.Children.Count > 0)
                        {
                            BadImportValues.Add(currentRootNode);
                        }                        
                        else
                        {
                            // Otherwise the subtree is attached, registered, and descended with
                            // its def XPath as the new current path.
                            currentRootNode.Children.Add(parmTreeItem);
                            AddToParmTreeItems(parmTreeItem);
                        
                            // Recursive call searching for more child nodes.
                            LoadParmParameters(string.Empty, node, parmTreeItem, parmTreeItem.XPath);
                        }
                    }
                }
                else
                {
                    // Handle a choice option.
                    if (currentRootNode.Type == "Choice")
                    {    
                        // A node that is not a parameter node, under a choice, is taken as the
                        // choice's selected option.
                        string xpath = currentRootNode.ParXPath + "/" + node.Name;
                        string modxpath = currentpath + "/" + node.Name;

                        // Within this method the option item is neither attached to a parent nor
                        // added to Listofparmitems; its label reference sets the choice's default
                        // below.
                        ParmItem parmItem = new ParmItem()
                        {
                            ParXPath = xpath,
                            XPath = modxpath,
                            DefPath = DefFile.BaseURI,                            
                            ParPath = currentRootNode.ParPath
                        };
                        
                        XmlNode newnode = DefFile.SelectSingleNode(modxpath);
                        parmItem.Type = LoadNodeAttribute(newnode, "Type");
                        parmItem.Lr = LoadNodeAttribute(newnode, "LabelRef");
                        parmItem.Usage = LoadNodeAttribute(newnode, "Usage");
                        parmItem.FltProperty = LoadNodeAttribute(newnode, "FltProperty");
                        parmItem.FltCondition = LoadNodeAttribute(newnode, "FltCondition");
                        parmItem.Name = LoadNameLR(parmItem.XPath, parmItem.Lr);
                        parmItem.Name = SetArrayName(parmItem.ParXPath, parmItem.Name, false, 0);
                        LoadUserInfoParmItem(node, parmItem, "");
 
                        if (currentRootNode.Type == "Choice")
                        {
                            // The choice's default becomes the option's label reference, and the
                            // registered entry is replaced when its stored default differs.
                            currentRootNode.DefaultValue = parmItem.Lr;
                            ParmTreeItem pt = (ParmTreeItem)Listofparmtreeitems[Utils.Utils.ConvertParNameToTagName(currentRootNode.ParXPath, currentRootNode.ParPath)];

                            if (currentRootNode.DefaultValue != pt.DefaultValue)
                            {
                                Listofparmtreeitems.Remove(Utils.Utils.ConvertParNameToTagName(currentRootNode.ParXPath, currentRootNode.ParPath));
                                Listofparmtreeitems.Add(Utils.Utils.ConvertParNameToTagName(currentRootNode.ParXPath, currentRootNode.ParPath), currentRootNode);
                            }
                        }
                    }
                    else
                    {
                        // Other non-parameter nodes are classified by the Type and Usage
                        // attributes of their def node.
                        string xpath = currentRootNode.ParXPath + "/" + node.Name;
                        string modxpath = currentpath + "/" + node.Name;

                        XmlNode newnode = DefFile.SelectSingleNode(modxpath);
                        string type = LoadNodeAttribute(newnode, "Type");
                        string usage = LoadNodeAttribute(newnode, "Usage");

                        ParmTreeItem parmTreeItem = new ParmTreeItem()
                        {
                            ParXPath = xpath,
                            XPath = modxpath,
                            DefPath = DefFile.BaseURI,
                            ParPath = currentRootNode.ParPath,
                            Type = type,
                            Usage = usage
                        };
                        
                        parmTreeItem.Lr = LoadNodeAttribute(newnode, "LabelRef");
                        parmTreeItem.LrPar = LoadNodeAttribute(newnode, "LabelRefPar");
                        parmTreeItem.LrParRef = LoadNodeAttribute(newnode, "LabelRefVar");
                        parmTreeItem.Name = LoadNameLR(parmTreeItem.XPath, parmTreeItem.Lr);

                        // AFB name isn't part of an array.
                        parmTreeItem.Name = SetArrayName(parmTreeItem.ParXPath, parmTreeItem.Name, false, 0);
                        parmTreeItem.Parent = currentRootNode;
                        GetArrayAttributes(parmTreeItem, newnode);
                        LoadUserInfoParmTreeItem(node, parmTreeItem, "");

                        // Live values become result items unless their type marks them as events.
                        if (usage == "Livevalue" && type != "EventSignal" && type != "EventMessage")
                        {
                            var resultItem = new ResultItem() { XPath = modxpath, ParXPath = xpath };
                            string afbName = Utils.Utils.GetAFBNameByModule(xpath, Meter.AFBs, Meter.SFBs);
                            resultItem.AFBName = afbName;

                            // The root node is the par path's first segment, and its label gives
                            // the display root name.
                            resultItem.RootNode = resultItem.ParXPath.Remove(resultItem.ParXPath.IndexOf('/'));
                            string displayrootnode = LoadNameLR(resultItem.RootNode, resultItem.RootNode);
                            string i0 = PathParsing.GetI0FromPath(currentRootNode.ParPath);
                            resultItem.Instance = i0;
                         
                            // The result path is built from the par path and the instance taken
                            // from the parent's par path.
                            resultItem.PathName = PathParsing.ConvertXPathToResultPath(resultItem.ParXPath, i0);
                          
                            LoadResultItemNodeXMLElements(resultItem, newnode);
                            resultItem.AppUnit = LoadNodeAttribute(newnode, "AppUnit");
                            // The def's Ph may point to another parameter; when that parameter is
                            // loaded, its value becomes the result's Ph and its path becomes
                            // LinkXPath.
                            string parseValFromDef1 = LoadParXMLElement(modxpath, "Ph", xpath);
                            string parseValFromDef1Name = Utils.Utils.ConvertParNameToTagName(parseValFromDef1, currentRootNode.ParPath);
                            var parmTreeItem2 = (ParmItem)Listofparmitems[parseValFromDef1Name];

                            if (parmTreeItem2 != null)
                            {
                                resultItem.LinkXPath = parseValFromDef1;
                                resultItem.Ph = parmTreeItem2.Val;
                            }

                            resultItem.Usage = usage;
                            resultItem.Type = type;
                            resultItem.FltProperty = LoadAttribute(modxpath, "FltProperty");
                            resultItem.FltCondition = LoadAttribute(modxpath, "FltCondition");
                            resultItem.Name = LoadNameLR(modxpath, resultItem.Lr);
                            // The full name is built from the parent tree item plus the result's
                            // label name.
                            resultItem.FullName = GetFullNameFromParmItem(parmTreeItem.Parent, resultItem.Name);
                            resultItem.NodeName = node.Name;
                            resultItem.DisplayRootNode = displayrootnode;
                            AddToResultItems(resultItem, false);
                        }
                        else
                        {
                            // Items that are not live values are sorted by def type into event
                            // signals, event messages or template array entries.
                            switch (parmTreeItem.Type)
                            {
                                case "EventSignal":
                                    var eventSignalItem = new EventItem() { XPath = modxpath };
                                    LoadEventItemNodeXMLElements(eventSignalItem, newnode);
                                    eventSignalItem.Name = LoadNameLR(modxpath, eventSignalItem.Lr);
                                    eventSignalItem.NodeName = node.Name;
                                    eventSignalItem.FullName = GetFullNameFromParmItem(parmTreeItem.Parent, eventSignalItem.Name);
                                    string i01 = PathParsing.GetI0FromPath(parmTreeItem.ParPath);
                                    eventSignalItem.PathName = PathParsing.ConvertXPathToResultPath(parmTreeItem.ParXPath, i01);
                                    // Event signals are kept unique by path name with a linear
                                    // scan of the list already loaded.
                                    bool noexist = true;

                                    foreach (EventItem c in EventSignals)
                                    {
                                        if (c.PathName == eventSignalItem.PathName)
                                        {
                                            noexist = false;
                                            break;
                                        }
                                    }

                                    if (noexist)
                                    {
                                        EventSignals.Add(eventSignalItem);
                                    }

                                    break;

                                case "EventMessage":
                                    var eventMessageItem = new EventItem() { XPath = modxpath };
                                    LoadEventItemNodeXMLElements(eventMessageItem, newnode);
                                    eventMessageItem.Name = LoadNameLR(modxpath, eventMessageItem.Lr);
                                    eventMessageItem.NodeName = node.Name;
                                    eventMessageItem.FullName = GetFullNameFromParmItem(parmTreeItem.Parent, eventMessageItem.Name);
                                    string i02 = PathParsing.GetI0FromPath(parmTreeItem.ParPath);
                                    eventMessageItem.PathName = PathParsing.ConvertXPathToResultPath(parmTreeItem.ParXPath, i02);
                                    // Event messages are added through AddToEventMessages, without
                                    // the path-name check used for signals.
                                    AddToEventMessages(eventMessageItem);
                                    break;

                                default:
                                    // Any other typed node is kept only when it is a template
                                    // parent, and it is not descended into.
                                    if (parmTreeItem.TemplateParent == true)
                                    {
                                        currentRootNode.Children.Add(parmTreeItem);
                                        AddToParmTreeItems(parmTreeItem);
                                    }
                                    break;
                            }
                        }
                    }
                }
            }

            // Check for default data values.
            CheckForDefNodes(currentRootNode, currentpath);
        }
        
        /// <summary>
        /// The GetArrayAttributes method provides the entire set of attributes for the ParmTreeItem specified.
        /// </summary>
        /// <param name="p">The ParmTeeItem to get the attributes for.</param>
        /// <param name="defnode">The XmlNode to get the attributes from.</param>
        private void GetArrayAttributes(ParmTreeItem p, XmlNode defnode)
        {
            // Only Array and ArrayOfChoices items carry bounds and the template flag.
            if (p.Type == "Array" || p.Type == "ArrayOfChoices")
            {
                p.TemplateParent = CheckNodeIfTemplateItem(defnode);
                int v;
                // TryParse leaves a property unchanged when its attribute is missing or not a
                // number; e.g. minOccurs "4" sets MinOccurence to 4.
                if (Int32.TryParse(LoadNodeAttribute(defnode, "minOccurs"), out v))
                    p.MinOccurence = v;
                int k;
                if (Int32.TryParse(LoadNodeAttribute(defnode, "MaxIndex"), out k))
                    p.MaxIndex = k;
                int o;
                if (Int32.TryParse(LoadNodeAttribute(defnode, "MinIndex"), out o))
                    p.MinIndex = o;
            }
        }
        #endregion
    }
}
