using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using PrireRia.Meters;
using PrireRia.Utils;
using Path = System.IO.Path;

namespace PrireRia.Parm
{
    /// <summary>
    /// The loading steps the other pieces of ParmTreeManager call: the enums of a .def file, the
    /// parameter nodes of a .par file, results of one group of a .def file, array names, choice
    /// sub-items, user information, node order, units and moving imported par files into place.
    /// </summary>
    public partial class ParmTreeManager
    {
        #region Def enums

        /// <summary>Loads every EnumDef of a .def file into ParameterEnums under "AFB.EnumName" (values named Ex_n).</summary>
        private void LoadParmTreeEnums(XmlDocument def)
        {
            if (def == null || def.DocumentElement == null)
                return;
            string afb = def.DocumentElement.Name;
            foreach (XmlNode enumDef in def.SelectNodes("//*[@Type='EnumDef']"))
            {
                var values = new List<ParameterEnum>();
                foreach (XmlNode v in enumDef.ChildNodes)
                {
                    if (v.NodeType != XmlNodeType.Element)
                        continue;
                    string text = v.InnerText;
                    values.Add(new ParameterEnum { EnumNumberString = v.Name, EnumVal = text, TranslatedEnumVal = properties.ContainsKey(text) ? (string)properties[text] : text });
                }
                ParameterEnums[afb + "." + enumDef.Name] = values;
            }
        }

        #endregion Def enums

        #region Par file

        /// <summary>
        /// Loads the node nodeName under the AFB root of a .par file into the tree. "Parameter" brings the AFB's
        /// other root groups along (e.g. NGQIO's IOC, which the IO tab and reports read as NGQIO/IOC/...), all
        /// but the optional nodes LoadPar loads by name (PP, Communication, Input).
        /// </summary>
        private void LoadParmTreeItemFromParFile(XmlDocument parDoc, string parFile, string nodeName)
        {
            XmlElement root = parDoc.DocumentElement;
            if (root == null)
                return;
            if (nodeName == "Parameter")
                foreach (XmlNode group in root.ChildNodes)
                    if (group.NodeType == XmlNodeType.Element && !new[] { "Parameter", "PP", "Communication", "Input" }.Contains(group.Name))
                        LoadParmTreeItemFromParFile(parDoc, parFile, group.Name);
            XmlNode parmNode = root.SelectSingleNode(nodeName);
            if (parmNode == null)
                return;
            // One AFB item per instance (par file) under Root.
            ParmTreeItem afbItem = Root.Children.OfType<ParmTreeItem>().FirstOrDefault(c => c.XPath == root.Name && c.ParPath == parFile);
            if (afbItem == null)
            {
                afbItem = new ParmTreeItem { Name = LoadNameLR(root.Name, root.Name), XPath = root.Name, ParXPath = root.Name, ParPath = parFile, DefPath = DefFile.BaseURI, Type = "AFB", Parent = Root };
                Root.Children.Add(afbItem);
                AddToParmTreeItems(afbItem);
            }
            var nodeItem = new ParmTreeItem
            {
                XPath = root.Name + "/" + nodeName,
                ParXPath = root.Name + "/" + nodeName,
                ParPath = parFile,
                DefPath = DefFile.BaseURI,
                Parent = afbItem,
                Name = LoadNameLR(root.Name + "/" + nodeName, nodeName)
            };
            afbItem.Children.Add(nodeItem);
            AddToParmTreeItems(nodeItem);
            LoadParmParameters(nodeItem.Name, parmNode, nodeItem, nodeItem.XPath);
        }

        /// <summary>Same as LoadParmTreeItemFromParFile for the optional nodes (PP, Communication, Input).</summary>
        private void LoadParmTreeItemFromParFileNodeName(XmlDocument parDoc, string parFile, string nodeName)
        {
            if (parDoc.DocumentElement != null && parDoc.DocumentElement.SelectSingleNode(nodeName) != null)
                LoadParmTreeItemFromParFile(parDoc, parFile, nodeName);
        }

        /// <summary>Reads the unit choices of the UnitService .par file (its DUnits entries) into unitNames.</summary>
        private Hashtable LoadUnitServiceParFile(string parFile)
        {
            var doc = new XmlDocument();
            doc.Load(parFile);
            if (unitNames == null)
                unitNames = new Hashtable();
            foreach (XmlNode n in doc.SelectNodes("//UnitService/DUnits/*"))
                unitNames[n.Name] = n.InnerText;
            return unitNames;
        }

        #endregion Par file

        #region Results

        /// <summary>Loads the live values (results) below one group (Results, Diagnostics ...) of a .def file.</summary>
        private void LoadResultsFromDefFile(string defFile, string group, string io)
        {
            DefFile.Load(defFile);
            XmlElement root = DefFile.DocumentElement;
            XmlNode groupNode = root == null ? null : root.SelectSingleNode(group);
            if (groupNode == null)
                return;
            LoadResultEventNodes(groupNode, root.Name, false, group, string.Empty, -1, io);
        }

        #endregion Results

        #region Names

        /// <summary>
        /// The display name of an array element: a placeholder in braces in the label (e.g. "Path {No}")
        /// takes the element's number - templateNumber for template items, else the number of the
        /// element in its path (Name_n). A template item without placeholder gets the number appended;
        /// other names stay as they are.
        /// </summary>
        private string SetArrayName(string xpath, string name, bool templateItem, int templateNumber)
        {
            if (string.IsNullOrEmpty(name))
                return name;
            int number = templateItem ? templateNumber : PathParsing.GetTemplateNumber(xpath);
            var placeholder = new System.Text.RegularExpressions.Regex(@"\{[^}]*\}");
            if (placeholder.IsMatch(name))
                return number > 0 || templateItem ? placeholder.Replace(name, number.ToString(System.Globalization.CultureInfo.InvariantCulture)) : name;
            return templateItem ? name + " " + number.ToString(System.Globalization.CultureInfo.InvariantCulture) : name;
        }

        /// <summary>The names of the .def children of a tree item in .def order (the order nodes must have in the .par file).</summary>
        public List<string> OrderOfNodes(ParmTreeItem pti, bool liveValues, bool templates)
        {
            var order = new List<string>();
            XmlNode defNode = DefFile == null || pti == null ? null : DefFile.SelectSingleNode(pti.XPath);
            if (defNode == null)
                return order;
            foreach (XmlNode child in defNode.ChildNodes)
            {
                if (child.NodeType != XmlNodeType.Element)
                    continue;
                string usage = LoadNodeAttribute(child, "Usage");
                if (!liveValues && usage == "Livevalue")
                    continue;
                if (!templates && CheckNodeIfTemplateItem(child))
                    continue;
                order.Add(child.Name);
            }
            return order;
        }

        #endregion Names

        #region Choices and users

        /// <summary>Loads the choice sub-items of a tree item from its .def node (or the node given).</summary>
        private void LoadSubChoiceItems(ParmTreeItem p, XmlNode node, string name, bool template, bool liveValue)
        {
            XmlNode defNode = DefFile == null ? null : DefFile.SelectSingleNode(p.XPath + (string.IsNullOrEmpty(name) ? string.Empty : "/" + name));
            if (defNode == null)
                return;
            foreach (XmlNode child in defNode.ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Element && LoadNodeAttribute(child, "Type") == "Choice")
                {
                    var choice = new ParmTreeItem { XPath = p.XPath + "/" + child.Name, ParXPath = p.ParXPath + "/" + child.Name, ParPath = p.ParPath, DefPath = p.DefPath, Parent = p, Type = "Choice" };
                    choice.Name = LoadNameLR(choice.XPath, LoadNodeAttribute(child, "LabelRef"));
                    LoadChoiceItem(choice, child);
                    p.Children.Add(choice);
                }
            }
        }

        /// <summary>
        /// Takes the security type (FAuT, SSw) and the users of a parameter from the UsR attribute of its
        /// node in the meter's .par file (what SetUserAttribute and the FARC fix write), so that the FARC
        /// check compares the meter's rights with the FARC.
        /// </summary>
        private void LoadUserInfoParmItem(XmlNode node, ParmItem item, string user)
        {
            bool hasuser;
            item.SecurityType = Utils.Utils.GetSecurityTypes(LoadNodeAttribute(node, "UsR"));
            item.Users = Utils.Utils.GetUsers(LoadNodeAttribute(node, "UsR"), ParmUsers, LoggedInSuperUser, out hasuser);
        }

        private void LoadUserInfoParmTreeItem(XmlNode node, ParmTreeItem item, string user)
        {
            bool hasuser;
            item.SecurityType = Utils.Utils.GetSecurityTypes(LoadNodeAttribute(node, "UsR"));
            item.Users = Utils.Utils.GetUsers(LoadNodeAttribute(node, "UsR"), ParmUsers, LoggedInSuperUser, out hasuser);
        }

        #endregion Choices and users

        #region Units

        /// <summary>Loads the unit table (UnitService\PhyUnitConv.xml of the AFB folder) into unitDoc.</summary>
        public void LoadUnitNameTable()
        {
            unitDoc = new XmlDocument();
            unitDoc.Load(ParmFilePath + @"\UnitService\PhyUnitConv.xml");
        }

        /// <summary>The display name of a unit key in the unit table (its Name or Label element); the key when none.</summary>
        public string LoadUnitName(string xpath, string unitKey)
        {
            if (unitDoc == null)
                LoadUnitNameTable();
            XmlNode unit = unitDoc.SelectSingleNode(xpath + "[Key='" + unitKey + "']");
            if (unit == null)
                return unitKey;
            XmlNode name = unit.SelectSingleNode("Name") ?? unit.SelectSingleNode("Label");
            return name != null ? name.InnerText : unitKey;
        }

        #endregion Units

        #region Item lists

        /// <summary>Takes a parameter out of Listofparmitems (the reverse of AddToParmItems).</summary>
        public void RemoveFromParmItems(ParmItem p)
        {
            string key = Utils.Utils.ConvertParNameToTagName(p.ParXPath, p.ParPath);
            if (Listofparmitems.ContainsKey(key))
                Listofparmitems.Remove(key);
        }

        /// <summary>Takes a tree item out of Listofparmtreeitems (the reverse of AddToParmTreeItems).</summary>
        public void RemoveFromParmTreeItems(ParmTreeItem p)
        {
            string key = Utils.Utils.ConvertParNameToTagName(p.ParXPath, p.ParPath);
            if (Listofparmtreeitems.ContainsKey(key))
                Listofparmtreeitems.Remove(key);
        }

        /// <summary>
        /// Takes the physical class (Ph) of a parameter from the parameter its LinkXPath names (in the same
        /// instance). When that changes it, the tag name and value of the parameter come back so the caller
        /// can write it; otherwise a TagNameValue without a name.
        /// </summary>
        public TagNameValue RefreshParmItem(ParmItem p)
        {
            ParmItem linked = GetLinkedParmItem(p.LinkXPath ?? string.Empty, PathParsing.GetI0FromPath(p.ParPath));
            if (linked == null || linked.Val == p.Ph)
                return new TagNameValue();
            p.Ph = linked.Val;
            return new TagNameValue(Utils.Utils.ConvertParNameToTagName(p.ParXPath, p.ParPath) + "$Val", p.Val);
        }

        #endregion Item lists

        #region Import

        /// <summary>
        /// Moves the imported parameter files of a folder - what export writes: X.xml for instance I01,
        /// X_I0n.xml for the others - into parname\I0n\parname.par, the link table (parnames: file -> X or
        /// X_I0n) naming the AFB.
        /// </summary>
        private void MoveParFiles(Hashtable parnames, string foldername)
        {
            string folder = Utils.Utils.GetDevicesMeterConfigurationFolder(Meter.Name) + "\\" + foldername;
            foreach (string file in Directory.GetFiles(folder, "*.xml"))
            {
                string key = Path.GetFileName(file);
                string link = parnames.ContainsKey(key) ? (string)parnames[key] : Path.GetFileNameWithoutExtension(file);
                string parname = System.Text.RegularExpressions.Regex.Replace(link, "_I0[0-9]$", string.Empty);
                string io = PathParsing.GetI0FromPath(link.Replace('_', '\\'));
                string dest = folder + "\\" + parname + "\\" + io + "\\" + parname + ".par";
                Directory.CreateDirectory(Path.GetDirectoryName(dest));
                if (File.Exists(dest))
                    File.Delete(dest);
                File.Move(file, dest);
            }
        }

        #endregion Import
    }
}
