using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.IO;
using System.Xml.XPath;
using System.Globalization;
using System.Security.Cryptography;
using System.Collections;

using PrireRia.Utils;

namespace WPF.PL.WPFMain.Windows.Main.MeterConfig.IO
{
    public class AFB
    {
        public string ParFilePath { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Both documents stay empty when their file has zero length, so every later XPath lookup
        /// finds nothing and the parameter lists come out empty.
        /// </summary>
        private XmlDocument mParFile { get; set; }
        private XmlDocument mDefFile { get; set; }
        public string DRPath { get; set; }
        public AFBManager Parent { get; set; }
        public ObservableCollection<AFBTagDef> InputParameters { get; set; }
        public ObservableCollection<AFBTagDef> OutputParameters { get; set; }
        public ObservableCollection<AFBTagDef> AllParameters = new ObservableCollection<AFBTagDef>();
        /// <summary>
        /// Label strings keyed by Lr text, and by "&lt;name&gt;_LR" keys in GetTagLabelReference.
        /// </summary>
        public Hashtable Properties;

        public AFB(AFBManager parent, string parFile, string propertiesFile, string defFile)
        {
            Parent = parent;
            ParFilePath = parFile;
            Name = Path.GetFileNameWithoutExtension(parFile);
            // File name plus parent folder name, e.g. a par file X.par in folder I01 gives
            // "X.I01"; it prefixes every Dr_Name.
            DRPath = string.Format("{0}.{1}", Name, Directory.GetParent(parFile).Name);
            mParFile = new XmlDocument();
            FileStream f = new FileStream(ParFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            XmlTextReader r = new XmlTextReader(ParFilePath, f);
            try
            {
                // With no resolver, external resources referenced by the XML are not fetched while
                // loading.
                r.XmlResolver = null;
                // Loading a zero-length stream would raise an error for a missing root element, so
                // an empty file is left as an empty document.
                if (f.Length != 0)
                {
                    mParFile.Load(r);
                }
            }
            finally
            {
                r.Close();
            }
            mDefFile = new XmlDocument();
            Properties = new Hashtable();
            f = new FileStream(defFile, FileMode.Open, FileAccess.Read, FileShare.Read);
            r = new XmlTextReader(defFile, f);
            try
            {
                r.XmlResolver = null;
                if (f.Length != 0)
                {
                    mDefFile.Load(r);
                }
            }
            finally
            {
                r.Close();
            }
            // Properties must load first, because building the parameter lists looks up each
            // DisplayLabel in Properties.
            LoadProperties(propertiesFile);
            LoadInputParameters();
            LoadOutputParameters();
        }

        /// <summary>
        /// Write the input parameter values back to the par file.
        /// </summary>
        public void WriteInputParameters()
        {
            // Each input's XPath, recorded when the inputs were built, finds its par node again,
            // and the first Dr child under it receives the input's Dr. The whole document is then
            // saved over ParFilePath.
            foreach(AFBTagDef tag in InputParameters)
            {
                XPathNavigator navigator = mParFile.CreateNavigator().SelectSingleNode(tag.XPath);
                if (navigator != null)
                {
                    XPathNodeIterator iter = navigator.SelectChildren("Dr", string.Empty);
                    iter.MoveNext();
                    if (iter.Current != null)
                    {
                        iter.Current.SetValue(tag.Dr);
                    }
                }
            }
            mParFile.Save(ParFilePath);
        }

        /// <summary>
        /// Load the string properties (such as the parameter descriptions) for the selected language.
        /// </summary>
        /// <param name="propertiesFile">The full file path of the language properties file.</param>
        public void LoadProperties(string propertiesFile)
        {
            // A fresh table replaces the old one, so reloading for another language leaves no keys
            // from the previous file.
            Properties = new Hashtable();
            Utils.ReturnUniCodeLine(ref Properties,propertiesFile,"");            
        }

        public static string GetUniCodeValue(string line)
        {
            while (line.Contains(@"\u"))
            {
                int ind = line.IndexOf(@"\u");
                string val=line.Substring(ind+2, 4);
                char myChar = (char)int.Parse(val, System.Globalization.NumberStyles.AllowHexSpecifier);               
                line = line.Replace("\\u"+val, myChar.ToString());
            }
            return line;
        }

        /// <summary>
        /// Load the input parameters for this AFB.
        /// </summary>
        public void LoadInputParameters()
        {
            // Rebuilt empty on each call; stays empty when the root element named after the AFB,
            // or its Input child, is missing.
            InputParameters = new ObservableCollection<AFBTagDef>();
            if (mParFile != null && mParFile[Name] != null)
            {
                XmlNode inputList = mParFile[Name]["Input"];
                if (inputList != null)
                {
                    BuildInputParamsFromChildNodes("Input", inputList);
                }
            }            
        }

        /// <summary>
        /// Load the output parameters for this AFB.
        /// </summary>
        public void LoadOutputParameters()
        {
            OutputParameters = new ObservableCollection<AFBTagDef>();
            // The NGQIO AFB keeps its outputs under IOC rather than Output.
            string outputList = Name == "NGQIO" ? "IOC" : "Output";
            if (mParFile != null && mParFile[Name] != null)
            {
                XmlNode inputList = mParFile[Name][outputList];
                if (inputList != null)
                {
                    BuildOutputParamsFromChildNodes(outputList, inputList);
                }
            }            
        }

        /// <summary>
        /// Recurse the XML and store the individual entries in this AFB.
        /// </summary>
        public void BuildOutputParamsFromChildNodes(string parentName, XmlNode parent)
        {
            // Names and paths grow with depth. Tracing AFB "X" in folder I01 with
            // Output/Flow/Rate: at the top, parentName "Output" has no dot, so Flow's xpath is
            // X/Output/Flow. If Flow is not Livevalue and has children, the call recurses with
            // "X.Output.Flow", giving Rate the name "X.Output.Flow.Rate" and the xpath
            // X/Output/Flow/Rate. The xpath is looked up in the def file, which must mirror the
            // par structure.
            foreach (XmlNode node in parent.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Element)
                {
                    string xpath;
                    string name;
                    if (parentName.IndexOf(".") == -1)
                    {
                        name = node.LocalName;
                        xpath = Name + "/" + parentName.Replace('.', '/') + "/" + node.LocalName;
                    }
                    else
                    {
                        name = parentName + "." + node.LocalName;
                        xpath = parentName.Replace('.', '/') + "/" + node.LocalName;
                    }
                    string usage = GetTagDefUsage(xpath);
                    // Nodes that are not Livevalue but have children are descended into, and a
                    // node missing from the def file counts as not Livevalue. Livevalue nodes
                    // become outputs and are not descended into.
                    if (usage != "Livevalue" && node.ChildNodes.Count > 0)
                    {
                        string qualifiedParent = parentName;
                        if (!qualifiedParent.StartsWith(Name))
                        {
                            qualifiedParent = Name + "." + qualifiedParent;
                        }
                        BuildOutputParamsFromChildNodes(qualifiedParent + "." + node.LocalName, node);
                    }
                    if (usage == "Livevalue")
                    {
                        // The Lr text comes from the def file, not the par file; the output is
                        // built from the first Lr match.
                        string xpathLR = xpath + "/Lr";
                        XPathNodeIterator iter = mDefFile.CreateNavigator().Select(xpathLR);
                        iter.MoveNext();
                        if (iter.Current != null)
                        {
                            string Lr = iter.Current.Value;

                            // Dr_Name drops everything up to the first dot of parentName. In the
                            // trace above Rate gives "X.I01.Output.Flow.Rate"; for a top-level
                            // Livevalue Flow, IndexOf returns -1, so Substring(0) keeps "Output"
                            // and the result is "X.I01.Output.Flow".
                            AFBTagDef tagDef = new AFBTagDef(this, name) { Lr = Lr, Dr_Name = DRPath + "." + parentName.Substring(parentName.IndexOf(".") + 1) + "." + node.LocalName };
                            // A missing key gives a null label, because Hashtable returns null for
                            // absent keys.
                            tagDef.DisplayLabel = (string)Properties[tagDef.Lr];
                            OutputParameters.Add(tagDef);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recurse the XML and store the individual entries in this AFB.
        /// </summary>
        public void BuildInputParamsFromChildNodes(string parentName, XmlNode parent)
        {
            // Builds names and xpaths the same way as the output walk, but stops at nodes whose
            // def Usage is Import, which become inputs.
            foreach (XmlNode node in parent.ChildNodes)
            {
                string name;    // This is the name of this node, either temporary, or fully qualified
                string xpath;
                if (parentName.IndexOf(".") == -1)
                {
                    name = node.LocalName;
                    xpath = Name + "/" + parentName.Replace('.', '/') + "/" + node.LocalName;
                }
                else
                {
                    name = parentName + "." + node.LocalName;
                    xpath = parentName.Replace('.', '/') + "/" + node.LocalName;
                }
                string usage = GetTagDefUsage(xpath);
                if (usage != "Import" && node.ChildNodes.Count > 0)
                {
                    string qualifiedParent = parentName;
                    if (!qualifiedParent.StartsWith(Name))
                    {
                        qualifiedParent = Name + "." + qualifiedParent;
                    }
                    BuildInputParamsFromChildNodes(qualifiedParent + "." + node.LocalName, node);
                }
                else if (usage == "Import")
                {
                    string iXPath;
                    // At the top level parentName is "Input" and needs the AFB prefix; deeper
                    // levels are already qualified. Both cases give the node's xpath plus /Lr,
                    // e.g. X/Input/A/Speed/Lr.
                    if (!parentName.StartsWith(Name))
                    {
                        iXPath = Name + "/" + parentName.Replace('.', '/') + "/" + node.LocalName + "/Lr";
                    }
                    else
                    {
                        iXPath = parentName.Replace('.', '/') + "/" + node.LocalName + "/Lr";
                    }
                    XPathNodeIterator iter = mDefFile.CreateNavigator().Select(iXPath);
                    iter.MoveNext();
                    if (iter.Current != null)
                    {
                        string Lr = iter.Current.Value;
                        // An input whose par node has no Dr child keeps an empty Dr.
                        string Dr = string.Empty;
                        // Bah.  The wizard doesn't put everything in in the def file...
                        if (node["Dr"] != null)
                        {
                            Dr = node["Dr"].InnerText;
                        }
                        // Unlike outputs, Dr_Name holds only DRPath and the node's own name, e.g.
                        // "X.I01.Speed". XPath is stored so WriteInputParameters can find the node
                        // again.
                        AFBTagDef tagDef = new AFBTagDef(this, name) { Lr = Lr, Dr_Name = DRPath + "." + node.LocalName, Dr = Dr, XPath = xpath };
                        tagDef.DisplayLabel = (string)Properties[tagDef.Lr];
                        InputParameters.Add(tagDef);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the Usage attribute of the first def node matching xpath. The result is empty
        /// when the attribute is absent, so callers treat such nodes as neither Import nor
        /// Livevalue.
        /// </summary>
        private string GetTagDefUsage(string xpath)
        {
            string val = string.Empty;
            XPathNodeIterator tmpIter = mDefFile.CreateNavigator().Select(xpath);
            tmpIter.MoveNext();
            if (tmpIter.Current != null)
            {
                val = tmpIter.Current.GetAttribute("Usage", string.Empty);
            }
            return val;
        }


    }

    /// <summary>
    /// Represents an input/output parameter of an AFB
    /// </summary>
    public class AFBTagDef
    {        
        public AFBTagDef(AFB parent, string name)
        { 
            Parent = parent;
            Name = name;
        }

        public AFB Parent { get; set; }
        public string Name { get; set; }
        public string Lr { get; set; }
        public string DisplayLabel { get; set; }
        public string Dr_Name { get; set; }
        public string Dr { get; set; }
        public string XPath { get; set; }        

        public string[] Foo { get { return new string[] { "Foo, Bar, Hello, Nurse!" }; } }

        /// <summary>
        /// Get the list of all the outputs from all the AFBs
        /// This is so that an item list can be generated for
        /// any of the wiring combo boxes.
        /// </summary>
        public ObservableCollection<AFBTagDef> Outputs { get { return Parent.Parent.Outputs; } }
        /// <summary>
        /// Prefixes the AFB name, e.g. "X.Flow" for a top-level parameter; nested names already
        /// start with the AFB name, giving "X.X.Output.Flow.Rate".
        /// </summary>
        public override string ToString()
        {
            return Parent.Name + '.' + Name;
        }
    }

    /// <summary>
    /// Manager for all the individual AFBs associated with a specific meter family.
    /// </summary>
    public class AFBManager : ObservableCollection<AFB>
    {
        public string AFBDirectory { get; set; }
        public ObservableCollection<AFBTagDef> Outputs { get; set; }
        public ObservableCollection<AFBTagDef> Inputs { get; set; }

        public SonicMeter Meter { get; set; }

        /// <summary>
        /// Get the list of input AFBs (not all the AFBs collection)
        /// </summary>
        public Collection<AFB> InputAFBs
        {
            // Built fresh on each get, so changing the returned collection does not change the
            // manager; an AFB is listed when it has at least one input.
            get { 
                Collection<AFB> afbs = new Collection<AFB>();
                foreach (AFB a in this)
                {
                    if (a.InputParameters.Count > 0)
                    {
                        afbs.Add(a);
                    }
                }
                return afbs;
            }
        }

        /// <summary>
        /// Get the list of output AFBs (not all the AFBs collection)
        /// </summary>
        public Collection<AFB> OutputAFBs
        {
            get
            {
                // Same as InputAFBs, but selects AFBs with at least one output.
                Collection<AFB> afbs = new Collection<AFB>();
                foreach (AFB a in this)
                {
                    if (a.OutputParameters.Count > 0)
                    {
                        afbs.Add(a);
                    }
                }
                return afbs;
            }
        }

        /// <summary>
        /// Static and shared by every manager, so GetOutputs filters it by meter through each tag's
        /// Parent.Parent.Meter. Contains compares by reference here, because AFBTagDef does not
        /// override Equals.
        /// </summary>
        public static ObservableCollection<AFBTagDef> AllOutputs = new ObservableCollection<AFBTagDef>();

        /// <summary>
        /// Leaves Meter, Outputs and Inputs null and loads no AFBs.
        /// </summary>
        public AFBManager() { }                

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="afbsPath">Full path name of the AFBs folder.</param>
        public AFBManager(SonicMeter meter, string afbsPath)
        {
            Meter = meter;
            AFBDirectory = afbsPath;
            Outputs = new ObservableCollection<AFBTagDef>();
            Inputs = new ObservableCollection<AFBTagDef>();
            // Must run last, because InitAFBs reads Meter.Preferences and fills Outputs and
            // Inputs.
            InitAFBs();
        }

        /// <summary>
        /// Return the appropriate AFB based on the domain name.
        /// </summary>
        public AFB GetAFBFromDomName(string dom)
        {
            // AFB names come from the par file name, so the I-folders of one meter share a name;
            // the first AFB added wins, and null is returned when none matches.
            return this.FirstOrDefault(a => a.Name == dom);
        }

        /// <summary>
        /// Return the AFB based on a given tag
        /// </summary>
        /// <param name="tag">The WPFIssTag to get the AFB for.</param>
        public AFB GetTagAFB(PrireRia.ISS.WPFIssTag tag)
        {
            AFB afb = null;
            try
            {
                // Tag names are parts joined by $: the text before the last $ is kept, and the
                // part before its first $ is the AFB name. E.g. "X$Flow$Rate" gives "X$Flow" and
                // then "X". A name with fewer than two $ makes Substring throw; the error is
                // logged and null is returned.
                string tagName1st = tag.Name.Substring(0, tag.Name.LastIndexOf("$"));
                string afbName = tagName1st.Substring(0, tagName1st.IndexOf("$"));
                afb = GetAFBFromDomName(afbName);
            }
            catch (Exception e)
            {
                Utils.WriteException(e, string.Empty);
            }
            return afb;
        }

        /// <summary>
        /// Get the label parameter reference based on the Tag given
        /// </summary>
        /// <param name="tag">The WPFIssTag to locate the parameter.</param>
        public string GetTagLabelReference(PrireRia.ISS.WPFIssTag tag)
        {
            string retVal = string.Empty;
            AFB afb = GetTagAFB(tag);
            if (afb != null)
            {
                // For "X$Flow$Rate" this keeps "X$Flow" and then "Flow", so the key is "Flow_LR".
                // The result is null for a missing key, and empty when no AFB matches.
                string tagNameLRRef = tag.Name.Substring(0, tag.Name.LastIndexOf("$"));
                tagNameLRRef = tagNameLRRef.Substring(tagNameLRRef.LastIndexOf("$")+1);
                retVal = afb.Properties[tagNameLRRef+"_LR"] as string;
            }
            return retVal;
        }

        /// <summary>
        /// Return a list of outputs supported by the specified meter.
        /// </summary>
        /// <param name="meter">Name of meter.</param>
        /// <returns>List of available outputs.</returns>
        public static List<AFBTagDef> GetOutputs(string meter)
        {
            return AllOutputs.Where(o => o.Parent.Parent.Meter.Name == meter).ToList();
        }

        /// <summary>
        /// Every output goes into this manager's Outputs; AllOutputs receives it only if that same
        /// instance is not already present.
        /// </summary>
        private void LoadOutputs(AFB afb)
        {            
            if (afb.OutputParameters != null)
            {
                foreach (AFBTagDef outParam in afb.OutputParameters)
                {
                    Outputs.Add(outParam);
                    if (!AllOutputs.Contains(outParam))
                    {
                        AllOutputs.Add(outParam);
                    }
                }
            }
        }
        /// <summary>
        /// Copies the AFB's inputs into Inputs in load order.
        /// </summary>
        private void LoadInputs(AFB afb)
        {
            if (afb.OutputParameters != null)
            {
                foreach (AFBTagDef outParam in afb.InputParameters)
                {
                    Inputs.Add(outParam);
                }
            }
        }

        /// <summary>
        /// Initialize this object with the information found in the AFBs folder.
        /// </summary>
        private void InitAFBs()
        {
            try
            {
                // Expected layout: <dir>/<M>/<M>.def, <dir>/<M>/Lang/<M>_<prefix>.properties,
                // falling back to <M>.properties, and <dir>/<M>/Ixx/<M>.par.
                DirectoryInfo dir = new DirectoryInfo(AFBDirectory);

                foreach (DirectoryInfo subdir in dir.GetDirectories())
                {
                    string meterName = subdir.Name;
                    string defFile = subdir.FullName + @"\" + meterName + ".def";
                    string code = string.Empty;
                    if (Meter.Preferences.LanguagePrefix != string.Empty)
                    {
                        code = "_" + Meter.Preferences.LanguagePrefix;
                    }
                    string propertyFile = subdir.FullName + @"\Lang\" + meterName + code + ".properties";
                    // Falls back to the file without a language code, e.g. Lang\M_de.properties
                    // becomes Lang\M.properties.
                    if (!File.Exists(propertyFile))
                    {
                        code = string.Empty;
                        propertyFile = subdir.FullName + @"\Lang\" + meterName + code + ".properties";
                    }
                    Regex rI = new Regex("^I[0-9][0-9]$");
                    foreach (DirectoryInfo subSubDir in subdir.GetDirectories())
                    {
                        if (rI.IsMatch(subSubDir.Name))
                        {
                            // An error while building one AFB skips it without logging, and the
                            // remaining folders still load.
                            try
                            {
                                string parFile = subSubDir.FullName + @"\" + meterName + ".par";
                                if (File.Exists(parFile))
                                {
                                    // This is the only case where all three files are found; we ignore the rest.
                                    if ( File.Exists(propertyFile) &&
                                         File.Exists(defFile))
                                    {
                                        AFB afb = new AFB(this, parFile, propertyFile, defFile);
                                        this.Add(afb);
                                        LoadInputs(afb);
                                        LoadOutputs(afb);
                                    }
                                }
                            }
                            catch (Exception) { }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors from reading the directories are logged and end the scan; AFBs already
                // added remain.
                Utils.WriteException(e, string.Empty);
            }
        }
    }
}
