/*
 * Reads a FARC XML file and decides which user levels may change a parameter or user entry. Load
 * walks the file once with a forward-only reader. It keeps Mode and Description, turns each child
 * of Versions into an AFBFile, and records every element under FBs as a FarcNode keyed by its
 * slash-joined path. CheckIfValid then uses Mode and a node's UsR or Rn attributes to grant or
 * refuse access. Separately, GetUsRByPath reads UsR through a cached static document, and
 * FixInvalidAFBs / WriteFARCToAFB write user lists back into the parameter files and save them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PrireRia.Meters;
using PrireRia.Utils;
using System.IO;
using System.Xml;

namespace PrireRia.Parm
{
    public class FarcManager
    {
        /// <summary>
        /// Static, so all instances and the static GetUsRByPath share it. GetUsRByPath reloads it
        /// only when it holds a different file than the one it needs.
        /// </summary>
        public static XmlDocument FarcDocument = new XmlDocument();
        public string Mode
        {
            get;
            set; 
        }
        public string Description
        {
            get;
            set; 
        }
        /// <summary>
        /// Maps each FBs element's path (e.g. "A/B" for B inside A) to its FarcNode. A path that
        /// occurs twice makes Hashtable.Add throw.
        /// </summary>
        public Hashtable FarcNodes;
        public List<AFBFile> AFBs
        {
            get;
            set;
        }
        public FarcManager()
        {
            FarcNodes = new Hashtable();
            AFBs = new List<AFBFile>();
            // Replaces the shared document with an empty one. Its BaseURI is then empty, so the
            // next GetUsRByPath call always loads its file again.
            FarcDocument = new XmlDocument();
        }
        /// <summary>
        /// Mode, Description, Versions and FBs are matched by element name at any depth. The
        /// Versions and FBs readers consume their whole section and stop at its end tag, so Load
        /// carries on after it.
        /// </summary>
        public void Load(string filename)
        {
            string path = string.Empty;
            string val = string.Empty; 
            using (XmlReader reader = XmlReader.Create(filename))
            { 
             while (reader.Read())
               {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (reader.Name)
                        {
                            case "Mode":
                                // ReadInnerXml returns the element's inner markup and moves the
                                // reader past the element's end.
                                Mode = reader.ReadInnerXml(); 
                                break;
                            case "Description":
                                Description = reader.ReadInnerXml();
                                break;
                            case "Versions":
                                LoadVersions(reader);
                                break;
                            case "FBs":
                                LoadFBs(reader);
                                break;
                        }
                        break;
                    case XmlNodeType.Text:
                        break;
                    case XmlNodeType.EndElement:
                        break;
                }
              }
            }
        }
        /// <summary>
        /// Adds a FarcNode for each element until the end tag of AR. Each element's name is
        /// appended to the running path, which is never shortened here.
        /// </summary>
        private void LoadUserNodes(XmlReader reader, string path)
        {
            string currentnode = path; 
            bool isFinished = false;
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (currentnode == string.Empty)
                            currentnode = reader.Name;
                        else
                            currentnode = currentnode + "/" + reader.Name;
                        FarcNode node = new FarcNode();
                        node.Name = reader.Name;
                        node.Path = currentnode;
                        if (reader.HasAttributes)
                        {
                            node.UsR = reader.GetAttribute("UsR");
                            node.F = reader.GetAttribute("F");
                            node.Rn = reader.GetAttribute("Rn");
                        }
                        FarcNodes.Add(currentnode, node);
                        break;

                    case XmlNodeType.EndElement:
                        if (reader.Name == "AR")
                            isFinished = true;
                        break;

                    case XmlNodeType.Text:
                        break;
                }
                if (isFinished)
                    break;
            }
        }
        /// <summary>
        /// Called with the reader on the Versions start tag. Every element read after it starts a
        /// new AFBFile named after that element, until the Versions end tag.
        /// </summary>
        private void LoadVersions(XmlReader reader)
        {
            string path = string.Empty;
            bool isFinished = false;
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        AFBFile afbfile = new AFBFile();
                        afbfile.Name = reader.Name;

                        // Moves to the first Version element inside the current one. ReadInnerXml
                        // then takes its text as the version and steps past it.
                        reader.ReadToDescendant("Version");
                        afbfile.Version = reader.ReadInnerXml();
                        AFBs.Add(afbfile);
                        break;

                    case XmlNodeType.EndElement:
                        if (reader.Name == "Versions")
                            isFinished = true;
                        break;

                    case XmlNodeType.Text:
                        break;
                }
                if (isFinished)
                    break;
            }
        }
        #region FARC Check 
        /// <summary>
        /// Rn is read as a sign and a name. With "+x" the entry is valid only when value contains
        /// x; with "-x" it is valid only when value lacks x. A null Rn, or one with neither sign,
        /// gives false.
        /// </summary>
        public bool CheckIfUserValid(FarcNode node, string value)
        {
            bool isvalid = false;
            if (node.Rn != null && node.Rn.Contains("+"))
            {
                string addnode = node.Rn.Replace("+", string.Empty);
                if (value.Contains(addnode))
                    isvalid = true;
                else
                    isvalid = false;
            }
            // This check runs after the "+" check, so when Rn holds both signs this result is the
            // one returned.
            if (node.Rn != null && node.Rn.Contains("-"))
            {
                string removenode = node.Rn.Replace("-", string.Empty);
                if (value.Contains(removenode))
                    isvalid = false;
                else
                    isvalid = true; 

            }
            return isvalid;  
        }
        /// <summary>
        /// In MINIMUM mode an empty UsR allows everyone. A UsR naming FAUT allows FAUT or SSW, and
        /// one naming SSW allows only SSW, so SSW ranks above FAUT. Any other UsR, or any mode
        /// other than MINIMUM or EXACT, gives false.
        /// </summary>
        public bool CheckIfParmValid(FarcNode node, string securitytype)
        {
            bool isvalid = false;
            // Commas are removed before the comparisons below, so the security type is compared as
            // one joined word.
            securitytype = securitytype.Replace(",", string.Empty); 
            if (Mode.ToUpper() == "MINIMUM")
            {
                if (string.IsNullOrEmpty(node.UsR))
                    isvalid = true;
                else if (node.UsR.ToUpper().Contains("FAUT"))
                {
                    if (securitytype.ToUpper() == "FAUT" || securitytype.ToUpper() == "SSW")
                        isvalid = true;
                    else
                        isvalid = false; 
                }
                else if (node.UsR.ToUpper().Contains("SSW"))
                {
                    if (securitytype.ToUpper() == "SSW")
                        isvalid = true;
                    else
                        isvalid = false;
                }
            }
            else if (Mode.ToUpper() == "EXACT")
            {
                // In EXACT mode the security type only has to appear somewhere in UsR, ignoring
                // case. For example, "SSW" matches a UsR of "FAUT,SSW".
                if (node.UsR != null && node.UsR.ToUpper().Contains(securitytype.ToUpper()))
                    isvalid = true;
                else
                    isvalid = false; 
            }
            return isvalid;  
        }
        /// <summary>
        /// Nodes whose path starts with the Users segment are checked against value through Rn. All
        /// other nodes are checked against the security type through UsR and Mode.
        /// </summary>
        public bool CheckIfValid(FarcNode node, string securitytype, string value = "")
        {
            bool isvalid = false;
            if (node.Path.Split('/')[0] != "Users")
            {
                isvalid = CheckIfParmValid(node, securitytype); 
            }
            else
            {
                isvalid = CheckIfUserValid(node, value); 
            }
            return isvalid; 
        }
        #endregion
        /// <summary>
        /// Called on the FBs start tag. For &lt;FBs&gt;&lt;A&gt;&lt;B/&gt;&lt;/A&gt;&lt;/FBs&gt;, A
        /// is stored as "A" and B as "A/B". The path then drops B at once, drops A at A's end tag,
        /// and the FBs end tag stops the loop.
        /// </summary>
        private void LoadFBs(XmlReader reader)
        {
            string currentnode = string.Empty;
            bool isFinished = false;
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (currentnode == string.Empty)
                            currentnode = reader.Name;
                        else
                            currentnode = currentnode + "/" + reader.Name;
                        FarcNode node = new FarcNode();
                        node.Name = reader.Name;
                        node.Path = currentnode;
                        if (reader.HasAttributes)
                        {
                            node.UsR = reader.GetAttribute("UsR");
                            node.F = reader.GetAttribute("F");
                            node.Rn = reader.GetAttribute("Rn");
                        }
                        FarcNodes.Add(currentnode, node);
                        // An empty element such as <B/> has no EndElement node, so its segment has
                        // to be popped here or later siblings would be nested under it.
                        if (reader.IsEmptyElement)
                        {
                            if (currentnode.Contains('/'))
                                currentnode = currentnode.Remove(currentnode.LastIndexOf('/')); 
                            else 
                                currentnode = string.Empty;
                        }
                        break;

                    case XmlNodeType.EndElement:
                        if (reader.Name == "FBs")
                            isFinished = true;
                        else
                        {
                            if (currentnode.Contains('/'))
                                currentnode = currentnode.Remove(currentnode.LastIndexOf('/'));
                            else
                                currentnode = string.Empty;
                        }
                        break;

                    case XmlNodeType.Text:
                        break;
                }
                if (isFinished)
                    break;
            }
        }
        /// <summary>
        /// Returns the UsR attribute of FARC/FBs/path in the meter's FARC file. It returns an empty
        /// string when the inputs are missing, the file or node does not exist, the node has no
        /// UsR, or an exception is logged.
        /// </summary>
        public static string GetUsRByPath(string path, string metername)
        {
            string usr = string.Empty; 
            try
            {
                if (!string.IsNullOrEmpty(path) && (metername != null))
                {
                    string parloc = Utils.Utils.GetFarcPath(metername); 
                    if (!string.IsNullOrEmpty(parloc) && File.Exists(parloc))
                    {
                        // BaseURI is a file URI with forward slashes, so the path is converted
                        // before comparing. The file is parsed only when the cached document came
                        // from elsewhere.
                        if (!FarcDocument.BaseURI.Contains(parloc.Replace('\\', '/')))
                        {
                            FarcDocument = new XmlDocument();
                            FarcDocument.XmlResolver = null;
                            FarcDocument.Load(parloc);
                        }
                        XmlNode node = FarcDocument.SelectSingleNode("FARC/FBs/" + path);
                        if (node != null)
                            if (node.Attributes != null)
                                if (node.Attributes["UsR"] != null)
                                    usr = node.Attributes["UsR"].Value; 
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.Utils.WriteException(ex, ""); 
            }
            return usr; 
        }
        public IEnumerable<string> FixInvalidAFBs(List<ParmValue> invalidvalues, ParmTreeManager parmtreemanager)
        {
            // Deferred query: the invalid values are grouped by ParPath and re-evaluated each time
            // the result is enumerated.
            IEnumerable<string> paths = (from d in invalidvalues where d != null select d.ParPath).Distinct();
            foreach (string afbpath in paths)
            {
                List<ParmValue> values = (from iv in invalidvalues where iv != null && iv.ParPath == afbpath select iv).ToList();
                // A file is rewritten only when it exists and has at least one value. Paths that
                // fail these checks are still part of the returned sequence.
                if (!string.IsNullOrEmpty(afbpath) && (System.IO.File.Exists(afbpath)) && parmtreemanager != null && values != null && values.Count > 0)
                {
                    WriteFARCToAFB(afbpath, values, parmtreemanager);
                }
            }
            return paths; 
        }
        /// <summary>
        /// Rewrites one parameter file in two steps per value. First it applies the +/- user string
        /// from GetAllUsers, then it sets UsR to the value followed by the tree item's user keys.
        /// The file is saved only when no exception occurs before the save.
        /// </summary>
        public void WriteFARCToAFB(string parlocation, List<ParmValue> tempvalues, ParmTreeManager ptm)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                if (System.IO.File.Exists(parlocation))
                {
                    using (System.IO.FileStream fs = new System.IO.FileStream(parlocation, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
                    {
                        XmlTextReader xmlreader = new XmlTextReader(parlocation, fs); 
                        // With no resolver, external DTDs and entities referenced by the file are
                        // not fetched.
                        xmlreader.XmlResolver = null;
                        doc.Load(xmlreader);
                        foreach (ParmValue pv in tempvalues)
                        {
                                string tagname = Utils.Utils.ConvertParNameToTagName(pv.Name, parlocation);
                            ParmTreeItem pti;
                            if (ptm.Listofparmitems.ContainsKey(tagname))
                            {
                                string addstring = ((ParmItem)ptm.Listofparmitems[tagname]).GetAllUsers(pv.Value);
                                // The text from the first '/' onward is kept and prefixed with
                                // '/'. "Root/A/B" becomes "//A/B", an XPath that searches the
                                // whole document. A name without '/' makes Remove throw, which
                                // ends the method in the catch.
                                string name = "/" + pv.Name.Remove(0, pv.Name.IndexOf('/'));
                                XmlNode node = doc.DocumentElement.SelectSingleNode(name);
                                // In a Users file the user list lives in the Val child as
                                // comma-separated text, not in a UsR attribute.
                                if (parlocation.Contains("Users.par"))
                                {
                                    if (addstring.Contains("+"))
                                    {
                                        XmlNode valuenode = node.SelectSingleNode("Val");
                                        // A "+name" string puts the name at the front of the list:
                                        // "u2" becomes "u1,u2".
                                        string newvaluestring = addstring.Replace("+", string.Empty);
                                        if (string.IsNullOrEmpty(valuenode.InnerText))
                                            valuenode.InnerText = newvaluestring;
                                        else
                                            valuenode.InnerText = newvaluestring + ',' + valuenode.InnerText; 
                                    }
                                    else if (addstring.Contains("-"))
                                    {
                                        XmlNode valuenode = node.SelectSingleNode("Val");
                                        string newvaluestring = addstring.Replace("-", string.Empty);
                                        // Every entry equal to the name is dropped. Val "u1,u2,u1"
                                        // with "-u1" becomes "u2".
                                        string[] vals = valuenode.InnerText.Split(',');
                                        string newvals = string.Empty;
                                        for (int i = 0; i < vals.Length; i++)
                                        {
                                            if (vals[i] != newvaluestring)
                                            {
                                                if (newvals == string.Empty)
                                                    newvals = vals[i];
                                                else
                                                    newvals = newvals + ',' + vals[i];
                                            }
                                        }
                                        valuenode.InnerText = newvals; 
                                    }
                                }
                                else
                                {
                                    if (node.Attributes["UsR"] != null)
                                    {
                                        string uservalue = node.Attributes["UsR"].Value;
                                        // An empty user string leaves an existing UsR unchanged
                                        // and adds no attribute.
                                        if (addstring != string.Empty)
                                            node.Attributes["UsR"].Value = addstring;
                                    }
                                    else
                                    {
                                        if (addstring != string.Empty)
                                        {
                                            XmlAttribute attrib = doc.CreateAttribute("UsR");
                                            attrib.Value = addstring;
                                            node.Attributes.SetNamedItem(attrib);
                                        }
                                    }
                                }
                            }
                            // This step runs after the one above. For files other than Users, when
                            // both strings are non-empty, this concatenation is what ends up in
                            // UsR.
                            pti = (ParmTreeItem)ptm.Listofparmtreeitems[Utils.Utils.ConvertParNameToTagName(pv.Name, parlocation)];
                            if (pti != null)
                            {
                                string concatstring = string.Empty;
                                // Example: value "FAUT" with user keys k1 and k2 gives
                                // "FAUT,k1,k2"; an empty value gives "k1,k2".
                                if (pv.Value != string.Empty)
                                    concatstring = pv.Value;
                                foreach (ParmSuperUser psu in pti.Users)
                                {
                                    if (concatstring != string.Empty)
                                        concatstring = concatstring + "," +psu.Key;
                                    else
                                        concatstring = psu.Key;
                                }
                                string removename = "/" + pv.Name.Remove(0, pv.Name.IndexOf('/'));
                                XmlNode node = doc.DocumentElement.SelectSingleNode(removename);
                                if (node.Attributes["UsR"] != null)
                                {
                                    string uservalue = node.Attributes["UsR"].Value;
                                    if (concatstring != string.Empty)
                                        node.Attributes["UsR"].Value = concatstring;
                                }
                                else
                                {
                                    if (concatstring != string.Empty)
                                    {
                                        XmlAttribute attrib = doc.CreateAttribute("UsR");
                                        attrib.Value = concatstring;
                                        node.Attributes.SetNamedItem(attrib);
                                    }
                                }
                            }
                        }
                    }
                        // The save starts only after the read stream has closed, because the file
                        // is opened again here to be overwritten.
                        using (System.IO.TextWriter tw = new System.IO.StreamWriter(parlocation, false, UpperCaseUTF8Encoding.UpperCaseUTF8))
                        {
                            doc.Save(tw);
                        }
                    
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and swallowed. A failure before the save leaves the file
                // as it was.
                Utils.Utils.WriteException(ex, ""); 
            }
 
        }
    }
}
