/*
 * Lookups over the loaded parameter tree and its flat tables, plus the import, version, unit and
 * user helpers around them. Path lookups take the path number from an item's ParXPath and index
 * the PathConfigurations that GetPathConfiguration returns, and UpdatePairedParameter writes
 * through Listofparmitems. GetParmItemByXPath and GetParmTreeItemByXPath walk down from Root one
 * path segment at a time, matching ParXPath (or XPath) and the instance text in ParPath. Several
 * methods share DefFile: GetParmValueItems may reload it, GetTemplateUsage reads whatever is
 * loaded, and GetOrderOfUnitNodes loads the unit table into it. InitParmUsers fills ParmUsers and
 * LoggedInSuperUser, which LoadUserInfoParmItem hands to Utils.GetUsers when parameters are
 * loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Serialization;

using PrireRia.Utils;
using PrireRia.Meters;
using Midafen.Languages;
using C1.C1Zip;


namespace PrireRia.Parm
{
    public partial class ParmTreeManager
    {
        /// <summary>
        /// Copies this item's value to the PathsPaired entry of the path paired with its own, in
        /// the same instance. The path number comes from the "_n" in ParXPath, so an item of Path_3
        /// reads Paths[2].
        /// </summary>
        public void UpdatePairedParameter(ParmItem pi)
        {
            PathConfigurations pc = this.GetPathConfiguration(pi);
            string i0 = PathParsing.GetI0FromPath(pi.ParPath);
            int i0num = PathParsing.GetI0NumberFromPath(i0);
            int templatenum = PathParsing.GetTemplateNumber(pi.ParXPath);
            // PairedPath is a zero-based index (GetPairedPathLabel uses it directly on Paths),
            // while the PathsPaired elements are numbered from 1, hence the +1. Example:
            // PairedPath 0 in instance I01 gives the key
            // "MeasAppl$I01$Parameter$PathPairs$PathsPaired$PathsPaired_1".
            int pairedpathnumber = pc.Paths[templatenum - 1].PairedPath + 1;
            string lookuppath = string.Format("MeasAppl${0}$Parameter$PathPairs$PathsPaired$PathsPaired_{1}", i0, pairedpathnumber);
            // When the paired entry was never loaded into Listofparmitems, nothing is changed.
            if (Listofparmitems.ContainsKey(lookuppath))
            {
                ParmItem pi2 = (ParmItem)Listofparmitems[lookuppath];
                pi2.Val = pi.Val;  // this will cause a property change and the UI will be updated
                // Flags the copy as changed and colours it with changedBrush, so the paired entry
                // is marked the same way as a value the user edited.
                pi2.ValueChanged = true;
                pi2.FontColor = Utils.Utils.changedBrush;
            }
        }

        /// <summary>
        /// Label of the path paired with this item's path, or an empty string when the path is
        /// unpaired (PairedPath -1) or its number is beyond the configured paths. Example: an item
        /// of Path_2 whose Paths[1].PairedPath is 0 gets Paths[0].PathLabel.
        /// </summary>
        public string GetPairedPathLabel(ParmItem pi)
        {
            string ret = string.Empty;
            PathConfigurations pc = this.GetPathConfiguration(pi);
            int templatenum = PathParsing.GetTemplateNumber(pi.ParXPath);
            if (pc.Paths.Count >= templatenum)
            {
                int pairednumber = pc.Paths[templatenum - 1].PairedPath;
                if (pairednumber != -1)
                {
                    ret = pc.Paths[pairednumber].PathLabel;
                }
            }
            return ret;
        }

        /// <summary>
        /// Zero-based index of the paired path, or -1 both when the path is unpaired and when its
        /// number exceeds Paths.Count.
        /// </summary>
        public int GetPairedPath(ParmItem pi)
        {
            int pairednumber = -1;
            PathConfigurations pc = this.GetPathConfiguration(pi);
            int templatenum = PathParsing.GetTemplateNumber(pi.ParXPath);
            if (pc.Paths.Count >= templatenum)
            {
                pairednumber = pc.Paths[templatenum - 1].PairedPath;
            }
            return pairednumber;
        }

        /// <summary>
        /// Label of the item's own path, e.g. Paths[2].PathLabel for Path_3; the name passed in is
        /// returned when the path number exceeds Paths.Count.
        /// </summary>
        public string GetPathLabel(ParmItem pi, string name)
        {
            string ret = name;
            PathConfigurations pc = this.GetPathConfiguration(pi);
            int templatenum = PathParsing.GetTemplateNumber(pi.ParXPath);
            if (pc.Paths.Count >= templatenum)
            {
                ret = pc.Paths[templatenum - 1].PathLabel;
            }
            return ret;
        }

        /// <summary>
        /// Calls UpdateSharedParameters(pi, false, -1) for each ParmItem in Listofparmitems;
        /// entries of any other type are skipped.
        /// </summary>
        public void SingleHeadTwinSonicCheck()
        {
            foreach (DictionaryEntry de in this.Listofparmitems)
            {
                if (de.Value is ParmItem)
                {
                    ParmItem pi = de.Value as ParmItem;
                    this.UpdateSharedParameters(pi, false, -1);
                }
            }
        }

        /// <summary>
        /// Collects parameters depth-first into the caller's list (the same list is returned), each
        /// node's subtree before its own items; ChoiceItems are not visited.
        /// </summary>
        public List<ParmItem> GetAllParmItems(List<ParmItem> parmlist, ParmTreeItem root)
        {
            foreach (ParmTreeItem ti in root.Children)
            {
                this.GetAllParmItems(parmlist, ti);
            }

            foreach (ParmItem pi in root.ParmItems)
            {
                // Rewrites the items in place: a ParPath such as
                // "...\M1\AFB\MeasAppl\I01\MeasAppl.par" for meter M1 becomes
                // "...\rootimport\AFB\MeasAppl\I01\MeasAppl.par", and DefPath the same, so the
                // tree keeps these paths after the call.
                if (pi.ParPath.Contains("\\" + Meter.Name + "\\"))
                {
                    pi.ParPath = pi.ParPath.Replace("\\" + Meter.Name + "\\", "\\rootimport\\");
                    pi.DefPath = pi.DefPath.Replace("\\" + Meter.Name + "\\", "\\rootimport\\");
                }

                parmlist.Add(pi);
            }
            return parmlist;
        }

        /// <summary>
        /// Collects tree items whose Usage contains filter and registers each with
        /// AddToParmTreeItems; the search follows Children only, not ChoiceItems.
        /// </summary>
        public List<ParmTreeItem> GetAllParmTreeItems(List<ParmTreeItem> parmtreelist, ParmTreeItem root, string filter, List<string> dontgetlist)
        {
            foreach (ParmTreeItem ti in root.Children)
            {
                bool addthisone = true;
                // Any dontgetlist entry found anywhere in the XPath prunes the whole subtree,
                // because the recursion below is skipped as well.
                foreach (string xpathdontget in dontgetlist)
                {
                    if (ti.XPath.Contains(xpathdontget))
                    {
                        addthisone = false;
                        break;
                    }
                }

                if (addthisone)
                {
                    // An empty filter matches every item that has a non-null Usage, since every
                    // string contains the empty string.
                    if (ti.Usage != null && ti.Usage.Contains(filter))
                    {
                        parmtreelist.Add(ti);
                        this.AddToParmTreeItems(ti);
                    }
                    this.GetAllParmTreeItems(parmtreelist, ti, filter, dontgetlist);
                }
            }
                
            return parmtreelist;
        }

        /// <summary>
        /// Number of the first "_digits" in ParXPath:
        /// "MeasAppl/Parameter/DSP/GainValue/Path_3/GainValue_A" gives 3, and a path with no
        /// underscore followed by digits gives 0.
        /// </summary>
        public int GetNumberFromPath(ParmTreeItem pti)
        {
            int number = 0;
            Regex exp = new Regex("(_([0-9]+))");
            if (exp.IsMatch(pti.ParXPath))
            {
                number = Convert.ToInt32(exp.Match(pti.ParXPath).Groups[2].Value);
            }

            return number;
        }
        
        /// <summary>
        /// Key values of every PhyClasses/PhyClass in the meter's AFB\UnitService\PhyUnitConv.xml,
        /// in document order.
        /// </summary>
        public List<string> GetOrderOfUnitNodes()
        {
            List<string> unitlist = new List<string>();
            string filepath = Utils.Utils.GetDevicesMeterConfigurationFolder(this.Meter.Name) + "\\AFB\\UnitService\\PhyUnitConv.xml";
            FileStream fs = new FileStream(filepath, FileMode.Open, FileAccess.Read, FileShare.Read);
            XmlTextReader xtr = new XmlTextReader(filepath, fs);

            try
            {
                // The unit table is loaded into DefFile itself, so after this call DefFile holds
                // PhyUnitConv.xml and not the .def file loaded before.
                this.DefFile.Load(xtr);
                // SelectChildren(localName, namespaceURI) matches a root element named PhUnSrv
                // whose namespace URI is "DOU".
                XPathNodeIterator nodeIter = this.DefFile.CreateNavigator().SelectChildren("PhUnSrv", "DOU");
                nodeIter.MoveNext();
                if (nodeIter.Current != null)
                {

                    XPathNodeIterator ekeyIter = nodeIter.Current.Select("PhyClasses/PhyClass/Key");
                    ekeyIter.MoveNext();
                    // Count is the total number of Key nodes, and MoveNext was already called
                    // once, so each pass reads Current and then advances.
                    for (int i = 0; i < ekeyIter.Count; i++)
                    {
                        if (ekeyIter.Current != null)
                        {
                            unitlist.Add(ekeyIter.Current.Value);
                        }
                        ekeyIter.MoveNext();
                    }

                }

            }
            catch (Exception ex)
            {
                // A load or parse failure is logged and the keys read so far are returned.
                Utils.Utils.WriteException(ex, "");
            }
            finally
            {
                // The finally closes the file stream on success and failure alike; the
                // XmlTextReader reads through this stream.
                fs.Flush();
                fs.Close();
                fs.Dispose();
            }

            return unitlist;
        }

        /// <summary>
        /// Version of the meter's AFB named like the file, else of the SFB of that name, else an
        /// empty string. Example: "...\MeasAppl\I01\MeasAppl.par" looks up "MeasAppl".
        /// </summary>
        public string GetParVersionNumberFromMeter(string filepath)
        {
            string ret = string.Empty;
            string name = System.IO.Path.GetFileNameWithoutExtension(filepath);
            foreach (AFBFile s in this.Meter.AFBs)
            {
                if (s.Name == name)
                {
                    ret = s.Version;
                    break;
                }
            }

            // An AFB match with an empty Version also falls through to the SFB search.
            if (ret == string.Empty)
            {
                foreach (AFBFile s in this.Meter.SFBs)
                {
                    if (s.Name == name)
                    {
                        ret = s.Version;
                        break;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Reads the header.tbs file two folders above the given par file and returns
        /// the date string stored in it
        /// </summary>
        /// <returns></returns>
        public string GetParVersionNumber(string filepath)
        {
            // Drops the file name and then the instance folder: "...\MeasAppl\I01\MeasAppl.par"
            // becomes "...\MeasAppl", so the file read is "...\MeasAppl\header.tbs".
            filepath = filepath.Remove(filepath.LastIndexOf("\\"));
            filepath = filepath.Remove(filepath.LastIndexOf("\\"));
            filepath += "\\header.tbs";

            string versionstring = string.Empty;
            string date = string.Empty;
            //Read from header.tbs and get date string. TBaseTab 14/02/13
            if (File.Exists(filepath))
            {
                using (BinaryReader wReader = new BinaryReader(File.Open(filepath, FileMode.Open)))
                {
                    // The loop runs once per two bytes of stream length, so a 100-byte file gives
                    // 50 calls of ReadChar.
                    for (int i = 0, Len = (int)wReader.BaseStream.Length; i < Len; i += 2)
                    {
                        char c = wReader.ReadChar();
                        versionstring += c;
                    }
                }
                // The first 24 characters are skipped; fewer than 24 read characters make Remove
                // throw.
                versionstring = versionstring.Remove(0, 24);
                // The result is the text before the first 0x1A character; without one it stays the
                // whole remainder after the 24 skipped characters. A missing file gives an empty
                // string.
                foreach (char x in versionstring)
                {
                    if (x == 0x1A)
                    {
                        versionstring = date;
                        break;
                    }
                    else
                    {
                        date += x;
                    }

                }               
            }
            return versionstring;
        }

        /// <summary>
        /// Gets a ParmItem based on the XPath specified. Like X2CProject1/MeasAppl/
        /// </summary>
        /// <param name="xpath"></param>
        /// <param name="defpath">Determine if we're looking at the XPath to the template</param>
        /// <param name="choice">Some amount of drilling into ParmItems contains Choice nodes in the path</param>
        /// <param name="instance">I01</param>
        /// <returns></returns>
        public ParmItem GetParmItemByXPath(string xpath, bool defpath = false, bool choice = true, string instance = "I01")
        {
            // Never returns null: a fresh item named "NOTFOUND" on failure, a fresh item named
            // "FOUND" when the whole path ends at a tree item, and the real ParmItem only when the
            // last matched segment is a parameter.
            ParmItem RetPI = new ParmItem();
            RetPI.Name = "NOTFOUND";
            string[] arrayofnodes = xpath.Split(new char[] { '/' });
            bool doneloop = false;
            // parmtree starts true, so at the first segment only tree children are searched and
            // the ParmItems of Root are never examined.
            bool parmtree = true;
            int currentnode = -1;
            string currentxpath = string.Empty;
            ParmTreeItem LockedRoot = this.Root;

            while (!doneloop)
            {
                ++currentnode;
                if (currentnode == arrayofnodes.Length)
                {
                    break;
                }

                // currentxpath grows one segment per pass: "MeasAppl", "MeasAppl/Parameter",
                // "MeasAppl/Parameter/General"... and is compared whole with each candidate's
                // path.
                currentxpath += arrayofnodes[currentnode];
                List<ParmTreeItem> parmlist = new List<ParmTreeItem>();
                foreach (ParmTreeItem pti in LockedRoot.Children)
                {
                    parmlist.Add(pti);
                }

                // With choice set, choice items of the current level are candidates too, so paths
                // that pass through a Choice node can resolve.
                if (choice)
                {
                    foreach (ParmTreeItem pti in LockedRoot.ChoiceItems)
                    {
                        parmlist.Add(pti);
                    }
                }
 

                foreach (ParmTreeItem child in parmlist)
                {
                    if (defpath)
                    {
                        // The instance test is a substring test on the file path, e.g. "I01" in
                        // "...\MeasAppl\I01\MeasAppl.par".
                        if (child.XPath == currentxpath && child.ParPath.Contains(instance))
                        {
                            LockedRoot = child;
                            parmtree = true;
                            if (currentnode == (arrayofnodes.Length-1))
                            {
                                doneloop = true;
                                RetPI.Name = "FOUND";
                                break;
                            }
                            break;
                        }
                    }
                    else
                    {
                        if (child.ParXPath == currentxpath && child.ParPath.Contains(instance))
                        {
                                LockedRoot = child;
                                parmtree = true;
                                if (currentnode == (arrayofnodes.Length-1))
                                {
                                    doneloop = true;
                                    RetPI.Name = "FOUND";
                                    
                                    break;
                                }
                                break;
                            }
                    }
                }

                // Parameters are searched only when no tree child matched this segment. Example:
                // for "MeasAppl/Parameter/General/SerialNumber" the first three segments descend
                // through tree items and the last is found among the ParmItems of General.
                if (!parmtree)
                {
                    foreach (ParmItem pi in LockedRoot.ParmItems)
                    {
                        if (defpath)
                        {
                            if (pi.XPath == currentxpath && pi.ParPath.Contains(instance))
                            {
                                RetPI = pi;
                                doneloop = true;
                                break;
                            }
                            
                        }
                        else
                        {
                            if (pi.ParXPath == currentxpath && pi.ParPath.Contains(instance))
                            {
                                RetPI = pi;
                                doneloop = true;
                                break;
                            }                            
                        }

                    }
                }


                // An unmatched segment does not stop the walk; the next pass searches the same
                // level with the longer path, so only an item whose path contains that segment
                // text can match afterwards.
                parmtree = false;
                currentxpath += "/";
            }

            return RetPI;
        }

        /// <summary>
        /// Gets a ParmTreeItem based on the XPath specified. Like X2CProject1/MeasAppl/
        /// </summary>
        /// <param name="xpath"></param>
        /// <param name="defpath">Determine if we're looking at the XPath to the template</param>
        /// <param name="io">Instance the item must belong to, like I01</param>
        /// <returns></returns>
        public ParmTreeItem GetParmTreeItemByXPath(string xpath,  bool defpath = false, string io = "I01")
        {
            // Like GetParmItemByXPath but over Children only (no ChoiceItems), returning the tree
            // item itself or a fresh item named "NOTFOUND".
            ParmTreeItem RetPTI = new ParmTreeItem(){ Name = "NOTFOUND"};

            string[] arrayofnodes = xpath.Split(new char[] { '/' });
            
            bool doneloop = false;
            int currentnode = -1;
            string currentxpath = string.Empty;
            // The path needs at least two segments. With "Parameter" second, the first pass
            // already compares "X/Parameter" with the children of Root, so the AFB level is not
            // matched on its own.
            if (arrayofnodes[1] == "Parameter")
            {
                currentnode = currentnode+1;
                currentxpath += arrayofnodes[0] + "/";
            }
            ParmTreeItem LockedRoot = this.Root;

            while (!doneloop)
            {
                ++currentnode;
                if (currentnode == arrayofnodes.Length)
                {
                    break;
                }

              
                currentxpath += arrayofnodes[currentnode];

                foreach (ParmTreeItem pti in LockedRoot.Children)
                {
                    // With defpath set but io not in ParPath, the else branch still compares
                    // ParXPath with the instance test.
                    if (defpath && pti.ParPath.Contains(io))
                    {
                        if (pti.XPath == currentxpath)
                        {
                            LockedRoot = pti;
                            if (currentnode == (arrayofnodes.Length - 1))
                            {
                                doneloop = true;
                                RetPTI = pti;                                
                                break;
                            }
                            break;
                        }
                    }
                    else
                    {
                        if (pti.ParXPath == currentxpath && pti.ParPath.Contains(io))
                        {
                            LockedRoot = pti;
                            if (currentnode == (arrayofnodes.Length - 1))
                            {
                                doneloop = true;
                                RetPTI = pti;
                                break;
                            }
                            break;
                        }
                    }

                }

            
                currentxpath += "/";
            }

            return RetPTI;
        }
        
        /// <summary>
        /// Parses a DefFile to find all the Children of an Element that matches a specific list of Rs or all if the Rn is String.Empty
        /// </summary>
        /// <param name="p"></param>
        public List<ParmValue> GetParmValueItems(ParmItem p)
        {
            // Values allowed for a parameter: the Er element below the item's .def node holds a
            // path to a list node, and each element child of that node is one value.
            List<ParmValue> retitems = new List<ParmValue>();

            try
            {
                // DefFile is reloaded only when its BaseURI differs from the item's DefPath, so
                // repeated calls for one .def file reuse the loaded document.
                if (DefFile.BaseURI != @"file:///" + p.DefPath)
                {
                    DefFile.Load(p.DefPath);
                }

                XmlNode node = DefFile.SelectSingleNode(p.XPath + "//Er");
                string firstrootnode = p.XPath.Remove(p.XPath.IndexOf('/'));
                // The Er text, with every "@~." removed, is taken relative to the first segment of
                // the item's XPath. Example: XPath "MeasAppl/Parameter/X" and Er text
                // "@~.Lists/Modes" give "MeasAppl/Lists/Modes".
                string bigpath = firstrootnode + @"/" + node.InnerText.Replace("@~.", string.Empty);
                XmlNode childnode = DefFile.SelectSingleNode(bigpath);
                string[] allowedrns = p.Rn.Split(new char[] { ',' });

                foreach (XmlNode cn in childnode.ChildNodes)
                {
                    if (cn.NodeType == XmlNodeType.Element)
                    {
                        ParmValue pv = new ParmValue() { DefPath = p.DefPath, Value = cn.InnerText };
                        // The display name comes from properties under "root\value", e.g.
                        // "MeasAppl\2"; when that key is missing the Name is null.
                        pv.Name = (string)properties[firstrootnode + @"\" + pv.Value];
                        // Rn is a comma list of allowed values: "1,3" keeps only the values whose
                        // text is exactly "1" or "3", and an empty Rn keeps all.
                        if (p.Rn == string.Empty || allowedrns.Contains(pv.Value))
                        {
                            retitems.Add(pv);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // No Er node, no list node or an XPath without '/' throws; the error is logged and
                // the values gathered so far are returned.
                Utils.Utils.WriteException(ex, "");
            }

            return retitems;
        }

        /// <summary>
        /// Finds the element to insert after: walks back from currentnode in orderofnodes to the
        /// nearest earlier name whose phyClass element (a phyClass with a Val child of that text)
        /// exists in pardoc, and returns that phyClass's parent.
        /// </summary>
        public XmlNode GetPreviousXMLNode(XmlDocument pardoc, string currentnode, List<string> orderofnodes)
        {
            XmlNode retnode = null;
            int idx = orderofnodes.IndexOf(currentnode);
            // Example: order [A, B, C] and currentnode C tries B, then A. The result is null when
            // currentnode is not listed, is first, or no earlier entry is present in pardoc.
            while (idx != -1)
            {
                idx--;
                if (idx == -1)
                {
                    break;
                }

                XmlNode node = pardoc.SelectSingleNode("//phyClass[Val='" + orderofnodes[idx] + "']");
                if (node != null)
                {
                    retnode = node.ParentNode;
                    break;
                }
            }

            return retnode;
        }

        /// <summary>
        /// Result items of physical class ph that the user may pick: Usage "Import" and
        /// system-module results are left out, and the Unassigned entry goes first when unassign is
        /// set.
        /// </summary>
        public List<ResultItem> GetResultsByPh(string ph, bool unassign = true, string fltcondition = "", bool reallist = false)
        {
            List<ResultItem> avresults = new List<ResultItem>();
            List<ResultItem> trueavresults = new List<ResultItem>();

            if (unassign)
            {
                this.CreateUnassignedResultItem(avresults);
            }

            // Every "Prot=" is stripped before splitting, so "Prot=A,Prot=B" becomes the list A,
            // B, matched against each FltProperty stripped the same way.
            fltcondition = fltcondition.Replace("Prot=", string.Empty);
            string[] goodfltcondition = fltcondition.Split(new char[] { ',' });
            foreach (ResultItem ri in this.ResultItems.Values)
            {
                bool systemconfig = false;
                if (PathParsing.SystemModule.IsMatch(ri.DisplayRootNode))
                {
                    systemconfig = true;
                }

                if (ri.Ph == ph && ri.Usage != "Import" && systemconfig == false)
                {
                    string trueflt = ri.FltProperty.Replace("Prot=", string.Empty); 

                    //For MeasAppl>Path_1, MeasAppl>Path_(x). They are name in the par file as Path_1 (TM320), Path_2 (TM330), Path_(x)
                    //So we need to use the I0# to add a 1, 2, 3, 4, 5 or 6
                    if (ri.FullName != "Unassigned")
                        ri.PathName = PathParsing.ValidatePathName(ri.PathName, ri.ParXPath, ri.Instance);

                    //Add if the fltProperties match
                    if (goodfltcondition.Contains(trueflt))
                    {
                        avresults.Add(ri);
                    }
                    else if (fltcondition == string.Empty)
                    {
                        avresults.Add(ri);
                    }
                    else if (goodfltcondition.Contains(trueflt))
                    {
                        avresults.Add(ri);
                    }
                }                
            }

            // reallist keeps only the entries marked AddToImport, the Unassigned entry included
            // only when it is marked.
            if (reallist)
            {
                foreach (ResultItem ri in avresults)
                {
                    if (ri.AddToImport)
                    {
                        trueavresults.Add(ri);
                    }
                }
            }
            else
            {
                trueavresults = avresults;
            }
            return trueavresults;
        }

        /// <summary>
        /// Usage attribute of the node's first child node, or empty; when that child is whitespace
        /// or a comment its Attributes are null and the result is empty too.
        /// </summary>
        public string GetNodeTemplateUsage(XmlNode templatenode)
        {
            string usage = string.Empty;
            // XmlNodeList's indexer returns null past the end, so a node with no children passes
            // the ChildNodes[0] check and gives an empty string.
            if (templatenode != null && templatenode.ChildNodes != null && templatenode.ChildNodes[0] != null
                && templatenode.ChildNodes[0].Attributes != null && templatenode.ChildNodes[0].Attributes["Usage"] != null )
            {
                usage = templatenode.ChildNodes[0].Attributes["Usage"].InnerText;
            }
            return usage;
        }

        /// <summary>
        /// Same as GetNodeTemplateUsage for the node at xpath in whatever document DefFile holds at
        /// the time.
        /// </summary>
        public string GetTemplateUsage(string xpath)
        {
            string usage = string.Empty;
            XmlNode defnode = this.DefFile.SelectSingleNode(xpath);

            if (defnode != null && defnode.ChildNodes != null && defnode.ChildNodes[0] != null
                && defnode.ChildNodes[0].Attributes != null && defnode.ChildNodes[0].Attributes["Usage"] != null)
            {
                usage = defnode.ChildNodes[0].Attributes["Usage"].InnerText;
            }
            return usage;
        }

        /// <summary>
        /// Copies every .par file under the folder, subfolders included, to the export folder as
        /// flat files: name.xml for instance I01, name_I0n.xml otherwise, the naming MoveParFiles
        /// takes apart again on import.
        /// </summary>
        public void GroupParFiles(DirectoryInfo di)
        {
            string[] files = Directory.GetFiles(di.ToString(), "*.par", SearchOption.AllDirectories);
            foreach (string s in files)
            {
                string filename = System.IO.Path.GetFileNameWithoutExtension(s);
                // The digit comes from the first "I0<digit>" in the full path; a path without one
                // gives "" and so the suffix "_I0".
                string i0num = System.Text.RegularExpressions.Regex.Match(s, @"I0([0-9])").Groups[1].Value;
                string addi0num = string.Empty;

                if (i0num != "1")
                {
                    addi0num = "_I0" + i0num;
                }

                //Clean the file up before opening it.
                Utils.Utils.XmlCleanSave(s);

                // XmlCleanSave rewrites the source file in place before the copy; File.Copy with
                // true overwrites an existing export file.
                File.Copy(s, Utils.Utils.GetDevicesMeterConfigurationFolder(string.Empty) + "\\export\\" + filename + addi0num + ".xml", true);
            }
        }


        /// <summary>
        /// Imports a set of par files
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public Utils.ImportResponse ImportParams(string foldername, ref string filename)
        {
            // Canceling returns Canceled with the manager untouched; otherwise the manager is
            // cleared, the import folder is emptied and the archive unpacked into it, then the
            // unit system of the import is compared with the meter's.
            Utils.ImportResponse retresponse = Utils.ImportResponse.Failed;
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.FileName = string.Empty; // Default file name
            dlg.DefaultExt = ".par"; // Default file extension
            dlg.Filter = "Par Files (.par)|*.par"; // Filter files by extension

            if (this.Meter != null && this.Meter.Preferences != null
                && this.Meter.Preferences.ParametersFolder != null
                && this.Meter.Preferences.ParametersFolder != string.Empty)
            {
                dlg.InitialDirectory = this.Meter.Preferences.ParametersFolder;
            }
           

            // Show open file dialog box
            bool? result = dlg.ShowDialog();

            // Process open file dialog box results
            if (result == true)
            {
                try
                {                    
                    // ClearManager runs before the unpack, so the tree is already empty when the
                    // unpack fails and Failed is returned.
                    this.ClearManager();
                    
                    string usefilename = dlg.FileName;
                    filename = dlg.FileName;
                    Utils.Utils.WriteDebug("Importing Configuration File = " + dlg.FileName);
                    // Deletes and recreates the import folder, so nothing from an earlier import
                    // stays mixed with the new files.
                    Utils.Utils.DeleteFolderAndRecreate(Meter.Name,"\\" + foldername, true);
                    result = UnZipParFiles(usefilename, foldername);
                }
                catch (Exception ex)
                {
                    result = false;
                    Utils.Utils.WriteException(ex, "");
                }

                // Success is set before the unit check, so an error there is only logged and the
                // import still counts as successful.
                if (result == true)
                {
                    retresponse = Utils.ImportResponse.Success;
                    try
                    {
                        //Get the measAppl file
                        string impfile = Utils.Utils.GetDevicesMeterConfigurationFolder(this.Meter.Name) + "\\" + foldername + "\\MeasAppl\\I01\\MeasAppl.par";
                        XmlDocument impxdoc = new XmlDocument();
                        // With a null XmlResolver no external DTD or entity is fetched while
                        // loading.
                        impxdoc.XmlResolver = null;
                        impxdoc.Load(impfile);

                        string cdisplaymetric = Utils.Utils.UnitsMetric;
                        XmlNode vxnode = impxdoc.SelectSingleNode("MeasAppl/Parameter/VParameter/VoSLowLimit/Val");

                        double res;
                        bool impgotval = false;
                        if (double.TryParse(vxnode.InnerText, out res))
                        {
                            // A VoSLowLimit below 600 counts as metric and 600 or more as US; the
                            // AFB file of the meter is classified the same way below.
                            if (res < 600)
                            {
                                cdisplaymetric = Utils.Utils.UnitsMetric;
                            }
                            else
                            {
                                cdisplaymetric = Utils.Utils.UnitsUS;
                            }
                            impgotval = true;
                        }                        

                        string afbfile = Utils.Utils.GetDevicesMeterConfigurationFolder(this.Meter.Name) + @"\AFB\MeasAppl\I01\MeasAppl.par";
                        XmlDocument afbxdoc = new XmlDocument();
                        afbxdoc.XmlResolver = null;
                        afbxdoc.Load(afbfile);

                        string cdisplayafb = Utils.Utils.UnitsMetric;
                        XmlNode vxnodeafb = afbxdoc.SelectSingleNode("MeasAppl/Parameter/VParameter/VoSLowLimit/Val");

                        double resafb;
                        bool afbgotval = false;
                        if (double.TryParse(vxnodeafb.InnerText, out resafb))
                        {
                            if (resafb < 600)
                            {
                                cdisplayafb = Utils.Utils.UnitsMetric;
                            }
                            else
                            {
                                cdisplayafb = Utils.Utils.UnitsUS;
                            }
                            afbgotval = true;
                        }

                        // A mismatch is reported only when both values parsed, and the response
                        // names the units of the import. Example: imported 1400 (US) and AFB 300
                        // (metric) give UnitsMismatchUS.
                        if (cdisplayafb != cdisplaymetric && afbgotval && impgotval)
                        {
                            if (cdisplaymetric == Utils.Utils.UnitsUS)
                            {
                                retresponse = Utils.ImportResponse.UnitsMismatchUS;
                            }
                            else
                            {
                                retresponse = Utils.ImportResponse.UnitsMismatchMetric;
                            }
                        }                        
              
                    }
                    catch (Exception ex)
                    {
                        Utils.Utils.WriteException(ex, "");
                    }
                }
                else
                {
                    retresponse = Utils.ImportResponse.Failed;
                }
            }
            else
            {
                retresponse = Utils.ImportResponse.Canceled;
            }
    
            return retresponse;
        }

        /// <summary>
        /// Keeps reading until finding a value element in the xml file
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        private string GetSuperUserName(XmlReader reader, string user)
        {
            // Advances the forward-only reader to the next element named user, then SuperUser,
            // UserName and Val, and returns the text after Val. The reader is shared between
            // calls, so InitParmUsers must ask for U1 before U2.
            string newusername = string.Empty;
            try
            {
                reader.ReadToFollowing(user);
                reader.ReadToFollowing("SuperUser");
                reader.ReadToFollowing("UserName");
                reader.ReadToFollowing("Val");
                // Read steps onto the Val content; a missing element leaves the reader at the end
                // and the name empty, and any exception is logged with an empty result.
                reader.Read();
                newusername = reader.Value;
            }
            catch (Exception ex)
            {
                Utils.Utils.WriteException(ex, "");
            }
            return newusername; ;
        }

        /// <summary>
        /// Builds a manager on the document's NameTable with the namespaces in scope at the
        /// document's first element.
        /// </summary>
        private XmlNamespaceManager GetNameSpaceManager(XmlDocument xDoc)
        {
            XmlNamespaceManager xmlnsManager = new XmlNamespaceManager(xDoc.NameTable);
            XPathNavigator xNavigator = xDoc.CreateNavigator();

            xNavigator.MoveToFollowing(XPathNodeType.Element);
            IDictionary<string, string> nsDictionary = xNavigator.GetNamespacesInScope(XmlNamespaceScope.All);
            foreach (var item in nsDictionary)
            {
                xmlnsManager.AddNamespace(item.Key, item.Value);
            }

            return xmlnsManager;
        }
        /// <summary>
        /// Streams UserConf.xml and returns the Key of the User whose IsAdmin is "true"; with
        /// several admins the last one wins, and with none or on any error the result is empty.
        /// </summary>
        private string GetAdminName()
        {
            string adminname = string.Empty;
            try
            {
                string searchkey = string.Empty;
                XmlDocument xDoc = new XmlDocument();
                XmlNamespaceManager xmlnsManager = this.GetNameSpaceManager(xDoc);

                string filepath = this.ParmFilePath + "\\Users\\UserConf.xml";
                xDoc.Load(filepath);
                using (XmlReader reader = XmlReader.Create(filepath))
                {
                    reader.ReadToFollowing("Users");
                    reader.ReadToFollowing("User");

                    // Each User start clears the remembered key, so IsAdmin must follow Key inside
                    // the same User to be credited to it; reading stops at the closing Users tag.
                    while (reader.Read())
                    {
                        if (reader.IsStartElement() && reader.Name == "User")
                        {
                            searchkey = string.Empty;
                        }

                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            if (reader.Name == "Key")
                            {
                                reader.Read();
                                searchkey = reader.Value;
                            }
                            //get the adminkey
                            else if (reader.Name == "IsAdmin")
                            {
                                reader.Read();
                                if (reader.Value == "true")
                                {
                                    adminname = searchkey;
                                }
                            }
                        }

                        if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "Users")
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.Utils.WriteException(ex, "");
            }

            return adminname;
        }

        /// <summary>
        /// Sets HasUserRights from the meter's release version; when the comparison throws, the
        /// previous value is kept and the error logged.
        /// </summary>
        public void CheckUserRights()
        {
            //check the releaseversion, if it's version >= 2.08.00.0000, so all of those SW0490 versions greater than 0, that is, 3.xx and 2.xx, we activate the user levels, otherwise, N/A
            try
            {
                if (Utils.Utils.CompareVersions(this.Meter, new Version("02.08.00.0000"), true))
                {
                    this.HasUserRights = true;
                }
                else
                {
                    this.HasUserRights = false;
                }
                
            }
            catch(Exception ex)
            {
                Utils.Utils.WriteException(ex, "");
            }

           
        }

        /// <summary>
        /// Builds a new sharedparameters table, dropping any earlier entries. Hashtable.Add throws
        /// on a repeated key, so each path may be listed only once.
        /// </summary>
        private void InitSharedParameters()
        {
            this.sharedparameters = new Hashtable();
            this.sharedparameters.Add("MeasAppl/Parameter/General/CustomerID", true);
            this.sharedparameters.Add("MeasAppl/Parameter/General/SerialNumber", true);
            this.sharedparameters.Add("MeasAppl/Parameter/SpoolPiece/Diameter", true);
            this.sharedparameters.Add("MeasAppl/Parameter/SpoolPiece/MeterBodySerialNumber", true);
            this.sharedparameters.Add("MeasAppl/Parameter/SpoolPiece/PathLength/Path_x", true);
            this.sharedparameters.Add("MeasAppl/Parameter/SpoolPiece/PathAngle/Path_x", true);
            this.sharedparameters.Add("MeasAppl/Parameter/DSP/DetectMethod/DetectMethod_x", true);
            this.sharedparameters.Add("MeasAppl/Parameter/DSP/DetectThresh/DetectThresh_x", true);
            this.sharedparameters.Add("MeasAppl/Parameter/DSP/DetectCrit/DetectCrit_x", true);
            this.sharedparameters.Add("MeasAppl/Parameter/DSP/InvertedSig/InvertedSig_x", true);
            this.sharedparameters.Add("MeasAppl/Parameter/DSP/ZeroCross/ZeroCross_x", true);
            this.sharedparameters.Add("MeasAppl/Parameter/DSP/TransTFltMode", true);
            this.sharedparameters.Add("MeasAppl/Parameter/VParameter/VoSLowLimit", true);
            this.sharedparameters.Add("MeasAppl/Parameter/VParameter/VoSHighLimit", true);
            this.sharedparameters.Add("MeasAppl/Parameter/DSP/ReceiveDelay/ReceiveDelay_x", true);
            this.sharedparameters.Add("MeasAppl/Parameter/DSP/SNRLimit", true);
            this.sharedparameters.Add("MeasAppl/Parameter/DSP/GainMode/GainMode_x", true);
            this.sharedparameters.Add("MeasAppl/Parameter/DSP/GainValue/Path_x/GainValue_A", true);
            this.sharedparameters.Add("MeasAppl/Parameter/DSP/GainValue/Path_x/GainValue_B", true);
            this.sharedparameters.Add("MeasAppl/Parameter/DSP/BStartFreq", true);
            this.sharedparameters.Add("MeasAppl/Parameter/DSP/BStopFreq", true);
            this.sharedparameters.Add("MeasAppl/Parameter/DSP/BNumSBPulses", true);
            this.sharedparameters.Add("MeasAppl/Parameter/DSP/BNumFreq", true);
            this.sharedparameters.Add("MeasAppl/Parameter/DSP/BNumTransFreq", true);
            this.sharedparameters.Add("MeasAppl/Parameter/DSP/BNumCMBPulses", true);
            this.sharedparameters.Add("MeasAppl/Parameter/DSP/BNumRepetit", true);
            this.sharedparameters.Add("MeasAppl/Parameter/DSP/DSPDiagnostics/SplDataTrDT", true);
            this.sharedparameters.Add("MeasAppl/Input/USM_GeomCorrInput/k_geometry_A", true);
            this.sharedparameters.Add("MeasAppl/Input/USM_GeomCorrInput/k_geometry_B", true);
            this.sharedparameters.Add("MeasAppl/Input/USM_GeomCorrInput/k_geometry_C", true);
            this.sharedparameters.Add("MeasAppl/Input/USM_GeomCorrInput/k_geometry_D", true);
            this.sharedparameters.Add("MeasAppl/Input/USM_GeomCorrInput/k_geometry", true);
            this.sharedparameters.Add("MeasAppl/Input/USM_GeomCorrInput/Status", true);
            
     
            
        }

        /// <summary>
        /// Rebuilds ParmUsers only when Users\I01\Users.par exists: the built-in Admin under
        /// "ADMIN", then U1 and U2 with names read from that file in this order.
        /// </summary>
        public void InitParmUsers(string username)
        {
            try
            {
                this.ParmUsers.Clear();
                XmlDocument xDoc = new XmlDocument();
                string filepath = this.ParmFilePath + @"\Users\I01\Users.par";
                if (File.Exists(filepath))
                {                
                    xDoc.Load(filepath);

                    ParmSuperUser adminpsu = new ParmSuperUser() { Key = "Admin", User = "Admin", IsAdmin = true };
                    this.ParmUsers.Add("ADMIN", adminpsu);

                    // A user matches by key or by name, without regard to case, e.g. "u2" matches
                    // key "U2". A later match overrides an earlier one, and with no match
                    // LoggedInSuperUser keeps its previous value.
                    if (username.ToUpper() == adminpsu.Key.ToUpper() || username.ToUpper() == adminpsu.User.ToUpper())
                    {
                        this.LoggedInSuperUser = adminpsu;
                    }

                    using (XmlReader reader = XmlReader.Create(filepath))
                    {
                        ParmSuperUser U1 = new ParmSuperUser();
                        U1.Key = "U1";
                        // Both calls read through one reader, so U2's lookup starts where U1's
                        // ended.
                        U1.User = this.GetSuperUserName(reader, "U1");
                        this.ParmUsers.Add("U1", U1);


                        if (username.ToUpper() == U1.Key.ToUpper() || username.ToUpper() == U1.User.ToUpper())
                        {
                            this.LoggedInSuperUser = U1;
                        }

                        ParmSuperUser U2 = new ParmSuperUser();
                        U2.Key = "U2";
                        U2.User = this.GetSuperUserName(reader, "U2");
                        this.ParmUsers.Add("U2", U2);


                        if (username.ToUpper() == U2.Key.ToUpper() || username.ToUpper() == U2.User.ToUpper())
                        {
                            this.LoggedInSuperUser = U2;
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
        /// Writes the whole tree as CSV, one line per parameter, starting from each child of Root
        /// with its display name as the path prefix.
        /// </summary>
        private void WriteOutParmTree()
        {
            try
            {
                using (StreamWriter sw = new StreamWriter(@"C:\Users\exampleuser\Desktop\TestExport.csv"))
                {
                    foreach (ParmTreeItem pti in this.Root.Children)
                    {
                        string currentuserfacingname = pti.Name;
                        this.WriteOutParmItems(sw, pti, currentuserfacingname);
                    }
                }

                
            }
            catch (Exception ex)
            {
                Utils.Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Each line holds the dotted display path (e.g.
        /// "MeasAppl.Parameter.General.SerialNumber"), ParXPath, SecurityType and the item's user
        /// names run together with no separator.
        /// </summary>
        private void WriteOutParmItems(StreamWriter sw, ParmTreeItem pti, string currentuserfacingname)
        {
            try
            {
                foreach (ParmItem pi in pti.ParmItems)
                {
                    string currentpath = currentuserfacingname + "." + pi.Name;
                    string firstfew = currentpath + "," + pi.ParXPath + "," + pi.SecurityType + ",";

                    string users = string.Empty;
                    foreach (ParmSuperUser au in pi.Users)
                    {
                        users += au.User;
                    }

                    firstfew += users;
                    sw.WriteLine(firstfew);
                }

                foreach (ParmTreeItem child in pti.Children)
                {
                    string currentpath = currentuserfacingname + "." + child.Name;
                    this.WriteOutParmItems(sw, child, currentpath);
                }

                // A choice item whose Name equals that of a child was written by the loop above,
                // so it is skipped to keep that subtree from being written twice.
                foreach (ParmTreeItem child in pti.ChoiceItems)
                {
                    bool duplicatechoicenode = false;
                    foreach (ParmTreeItem child2 in pti.Children)
                    {
                        if (child2.Name == child.Name)
                        {
                            duplicatechoicenode = true;
                            break;
                        }
                    }

                    if (duplicatechoicenode == false)
                    {
                        string currentpath = currentuserfacingname + "." + child.Name;    
                        this.WriteOutParmItems(sw, child, currentpath);
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.Utils.WriteException(ex, "");
            }
        }
    }
}
