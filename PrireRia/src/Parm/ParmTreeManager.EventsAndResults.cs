/*
 * Builds event items, result items, template children and template parameter items by walking
 * definition XML, and creates missing elements in parameter documents. The recursive loaders
 * descend child nodes and carry three strings: a dotted display prefix built with LoadNameLR, an
 * XPath that uses "//" separators, and a path name with an instance segment inserted after its
 * first part. Items are registered through AddToEventMessages, which drops a repeated PathName,
 * and AddToResultItems, which keys on Instance plus ParXPath. Several methods reload the shared
 * DefFile document, so LoadXMLElement and the attribute lookups read whichever file was loaded
 * last. MakeXPath builds element chains one segment at a time, placing new elements by
 * OrderOfNodes and stamping UsR through SetUserAttribute.
 */
namespace PrireRia.Parm {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.XPath;
    using PrireRia.Meters;
    using PrireRia.Utils;
    using System.Text.RegularExpressions;
    using System.Text;
    using Utils = PrireRia.Utils;
    using Path = System.IO.Path;

    public partial class ParmTreeManager {
        /// <summary>
        /// Each child of parmNode is handled in one of three ways. Type="Array" expands its first
        /// child into one EventItem per index. Any other Type gives a single EventItem. A child
        /// with no Type is a group: the method recurses into it with useRootName true, passing the
        /// accumulated dotted prefix as rootname and an XPath prefix ending in "//". Children whose
        /// Attributes is null, such as text or comment nodes, are skipped.
        /// </summary>
        private void LoadParmEventNodes(XmlNode parmNode, string rootname, bool useRootName, string oldXpath = "") {
            foreach (XmlNode node in parmNode.ChildNodes) {
                // The prefix is rebuilt for every child, so suffixes added for one sibling do not
                // carry over to the next.
                string fullname = LoadNameLR(rootname, rootname);
                if (useRootName == false) {
                    // At the top level the display prefix gains ".Events.". In recursion, rootname
                    // is already the caller's prefix, which ends in "." because the group branch
                    // appends one.
                    fullname += ".Events.";
                } else {
                    fullname = rootname;
                }

                if (node.Attributes != null) {
                    if (node.Attributes["Type"] != null) {
                        if (node.Attributes["Type"].Value == "Array") {
                            // MinIndex and minOccurs must both be present and numeric. A missing
                            // attribute makes .Value throw NullReferenceException, and non-numeric
                            // text makes Convert.ToInt32 throw FormatException.
                            int minindex = Convert.ToInt32(node.Attributes["MinIndex"].Value);
                            int minoccurs = Convert.ToInt32(node.Attributes["minOccurs"].Value);
                            fullname += LoadNameLR(rootname, node.Name) + ".";
                            // Only the first child of the array node is used as the element
                            // description for every index.
                            XmlNode childnode = node.ChildNodes[0];

                            string newpath;
                            if (useRootName == false) {
                                // For rootname "R", array "A" and element "B_x" this gives
                                // "R//Events//A//B_x". Because "//" is the XPath descendant axis,
                                // the later SelectSingleNode lookups match these names at any
                                // depth below R.
                                newpath = rootname + "//Events//" + node.Name + "//" + childnode.Name;
                            } else {
                                // In recursion oldXpath already ends with "//", so the element
                                // name is appended directly.
                                newpath = oldXpath + childnode.Name;
                            }

                            // The bounds are inclusive, running from MinIndex up to minOccurs.
                            // MinIndex 1 and minOccurs 3 give j = 1, 2, 3. If minOccurs is below
                            // MinIndex, no items are made.
                            for (int j = minindex; j <= minoccurs; j++) {
                                EventItem ei = new EventItem();
                                // Every index reads the same newpath, so At, Ph and Lr are
                                // identical for each index. Only the name differs, through
                                // SetArrayName with j.
                                ei.At = LoadXMLElement(newpath, "At");
                                ei.Ph = LoadXMLElement(newpath, "Ph");
                                ei.Lr = LoadXMLElement(newpath, "Lr");
                                ei.NodeName = childnode.Name;
                                ei.Name = LoadNameLR(newpath, ei.Lr);
                                ei.Name = SetArrayName(newpath, ei.Name, true, j);
                                ei.FullName = fullname + ei.Name;
                                // The dotted form of the XPath: "R//Events//A//B_x" becomes
                                // "R.Events.A.B_x".
                                ei.PathName = newpath.Replace("//", ".");

                                // add the instance in the pathname (I01, as it is hardcoded in other places)
                                if (!ei.PathName.Contains("I01")) {
                                    // The instance is inserted at the first '.', turning
                                    // "R.Events.A.B_x" into "R.I01.Events.A.B_x". A path with no
                                    // '.' would make IndexOf return -1 and Insert throw.
                                    int firstfullstop = ei.PathName.IndexOf('.');
                                    ei.PathName = ei.PathName.Insert(firstfullstop, ".I01");

                                    // The first run of digits in the item name replaces the
                                    // placeholder. With Name "Alarm 3", "…B_x" becomes "…B_3".
                                    // Replace changes every "_x" in the path, not only the
                                    // trailing one. A name with no digits yields an empty group,
                                    // so "_x" becomes just "_".
                                    if (ei.PathName.EndsWith("_x")) {
                                        Regex arrayregex = new Regex("([0-9]+)");
                                        string arraynumber = arrayregex.Match(ei.Name).Groups[1].Value;
                                        ei.PathName = ei.PathName.Replace("_x", "_" + arraynumber);
                                    }
                                }

                                // XPath keeps the "//" form, so it can still be used as a
                                // descendant-axis query.
                                ei.XPath = newpath;
                                // AddToEventMessages keeps only the first item for a given
                                // PathName. Array indices therefore survive only when their
                                // resolved PathNames differ, for example through different digits
                                // in their names.
                                AddToEventMessages(ei);
                            }
                        } else {
                            // A typed non-array node becomes exactly one EventItem, with its paths
                            // built the same way as in the array branch.
                            EventItem ei = new EventItem();
                            string newpath;
                            if (useRootName == false) {
                                newpath = rootname + "//Events//" + node.Name;
                            } else {
                                newpath = oldXpath + node.Name;
                            }

                            ei.At = LoadXMLElement(newpath, "At");
                            ei.Ph = LoadXMLElement(newpath, "Ph");
                            ei.Lr = LoadXMLElement(newpath, "Lr");
                            ei.NodeName = node.Name;
                            ei.Name = node.Name;
                            // The name from LoadNameLR replaces the node name assigned just above;
                            // the raw node name is kept in NodeName.
                            ei.Name = LoadNameLR(newpath, ei.Lr);
                            ei.FullName = fullname + ei.Name;
                            ei.PathName = newpath.Replace("//", ".");

                            // add the instance in the pathname, as in the array case above
                            if (!ei.PathName.Contains("I01")) {
                                int firstfullstop = ei.PathName.IndexOf('.');
                                ei.PathName = ei.PathName.Insert(firstfullstop, ".I01");

                                if (ei.PathName.EndsWith("_x")) {
                                    Regex arrayregex = new Regex("([0-9]+)");
                                    string arraynumber = arrayregex.Match(ei.Name).Groups[1].Value;
                                    ei.PathName = ei.PathName.Replace("_x", "_" + arraynumber);
                                }
                            }

                            ei.XPath = newpath;
                            AddToEventMessages(ei);
                        }
                    } else {
                        // A node without Type is a group and must carry LabelRef, or .Value
                        // throws. Its label is appended to the display prefix with a trailing ".",
                        // and that prefix becomes rootname for the recursive call.
                        fullname += LoadNameLR(rootname, node.Attributes["LabelRef"].Value) + ".";
                        // The children's XPath prefix ends in "//", so each child appends its own
                        // name directly.
                        string newrootname = rootname + "//Events//" + node.Name + "//";
                        LoadParmEventNodes(node, fullname, true, newrootname);
                    }
                }
            }
        }

        private void LoadProperties(string propertiesFile) {
            // Strips everything up to the last backslash and removes ".properties":
            // "C:\d\meter_de.properties" becomes "meter_de". Forward slashes are not treated as
            // separators here.
            string stringPropFilename = propertiesFile.Remove(0, propertiesFile.LastIndexOf("\\") + 1).Replace(".properties", string.Empty);
            // If the base name ends with "_" plus the language prefix, that text is removed: with
            // prefix "de", "meter_de" becomes "meter". Replace removes every occurrence of "_de",
            // not only the suffix.
            if (stringPropFilename.EndsWith("_" + Meter.Preferences.LanguagePrefix)) {
                stringPropFilename = stringPropFilename.Replace("_" + Meter.Preferences.LanguagePrefix, string.Empty);
            }
            // The shared properties field is passed by ref together with the file path and the
            // reduced base name.
            Utils.Utils.ReturnUniCodeLine(ref properties, propertiesFile, stringPropFilename);
        }

        /// <summary>
        /// This walks result nodes like LoadResultEventNodes but only produces items for Usage
        /// "Livevalue". Any child with attributes must carry LabelRef, Usage, Type and Template, or
        /// the .Value reads throw. Only non-array children lead to items or recursion.
        /// </summary>
        private void TestLoadResultEventNodes(XmlNode defNode, string rootname, bool useRootName, string nodepath, string oldXpath = "", int curnumber = -1) {
            foreach (XmlNode node in defNode.ChildNodes) {
                string fullname = LoadNameLR(rootname, rootname);
                if (useRootName == false) {
                    fullname = fullname + "." + nodepath + ".";
                } else {
                    fullname = rootname;
                }

                if (node.Attributes != null) {
                    string labelRef = node.Attributes["LabelRef"].Value;
                    string usage = node.Attributes["Usage"].Value;
                    string type = node.Attributes["Type"].Value;
                    string template = node.Attributes["Template"].Value;
                    if (type == "Array") {
                        string infinity = node.Attributes["minOccurs"].Value;
                        string minindex = node.Attributes["MinIndex"].Value;
                        string maxindex = node.Attributes["MaxIndex"].Value;
                    } else {
                        // A template that is not a live value is skipped together with its whole
                        // subtree.
                        if (template == "true" && (usage == "Livevalue") == false) {
                            //don't show live value templates as resultitem
                        } else {
                            // Livevalue nodes become ResultItems. Every other non-template node is
                            // treated as a group and recursed into.
                            if (usage == "Livevalue") {
                                ResultItem ri = new ResultItem();
                                string newpath;
                                if (useRootName == false) {
                                    // At the top level the path is rootname, nodepath and the node
                                    // name joined with "//". In recursion, oldXpath already
                                    // carries the prefix.
                                    newpath = rootname + "//" + nodepath + "//" + node.Name;
                                } else {
                                    newpath = oldXpath + node.Name;
                                }

                                string afbName = Utils.Utils.GetAFBNameByModule(newpath, Meter.AFBs, Meter.SFBs);
                                ri.AFBName = afbName;
                                ri.Name = LoadNameLR(newpath, ri.Lr);
                                ri.FullName = fullname + ri.Name;
                                ri.XPath = newpath;
                                // The result path is built with the fixed instance "I01", unlike
                                // LoadResultEventNodes, which uses its io argument.
                                ri.PathName = PathParsing.ConvertXPathToResultPath(newpath, "I01");
                                // curnumber -1 means the node is not inside an array element.
                                // Otherwise the element index is passed to ConvertToParXPath as
                                // text.
                                if (curnumber != -1) {
                                    ri.PathName = ConvertToParXPath(ri.PathName, curnumber.ToString());
                                }

                                AddToResultItems(ri);
                            } else {
                                // fullname is rebuilt at the top of every iteration, so appending
                                // the group label here affects only this child's subtree.
                                fullname = fullname + LoadNameLR(rootname, node.Attributes["LabelRef"].Value) + ".";
                                string newrootname = rootname + "//" + nodepath + "//" + node.Name + "//";
                                // curnumber is passed down unchanged, so all live values below an
                                // array element share its index.
                                TestLoadResultEventNodes(node, fullname, true, nodepath, newrootname, curnumber);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// There are four cases. An Array whose first child has Usage makes one ResultItem per
        /// index. An Array whose first child lacks Usage recurses into that child once per index,
        /// with j as curnumber. Any other Type makes a single leaf ResultItem. No Type means a
        /// group, which is recursed into. io is carried through every level and becomes each item's
        /// Instance.
        /// </summary>
        private void LoadResultEventNodes(XmlNode defNode, string rootname, bool useRootName, string nodepath, string oldXpath = "", int curnumber = -1, string io = "") {
            foreach (XmlNode node in defNode.ChildNodes) {
                string fullname = LoadNameLR(rootname, rootname);
                if (useRootName == false) {
                    fullname = fullname + "." + nodepath + ".";
                } else {
                    fullname = rootname;
                }

                if (node.Attributes != null) {
                    if (node.Attributes["Type"] != null) {
                        if (node.Attributes["Type"].Value == "Array") {
                            // All three index attributes must exist and be numeric, or the
                            // conversion throws. The loops below run from MinIndex to minOccurs
                            // inclusive.
                            int minindex = Convert.ToInt32(node.Attributes["MinIndex"].Value);
                            int minoccurs = Convert.ToInt32(node.Attributes["minOccurs"].Value);
                            int maxindex = Convert.ToInt32(node.Attributes["MaxIndex"].Value);
                            fullname = fullname + LoadNameLR(rootname, node.Name) + ".";
                            // The first child describes every element of the array.
                            XmlNode childnode = node.ChildNodes[0];

                            string newpath;
                            if (useRootName == false) {
                                newpath = rootname + "//" + nodepath + "//" + node.Name + "//" + childnode.Name;
                            } else {
                                newpath = oldXpath + childnode.Name;
                            }

                            // A first child with a Usage attribute is an item description, so each
                            // index becomes a ResultItem.
                            if ((childnode != null) && (childnode.Attributes != null) && (childnode.Attributes["Usage"] != null)) {
                                for (int j = minindex; j <= minoccurs; j++) {
                                    ResultItem ri = new ResultItem();
                                    ri.XPath = newpath;
                                    // Un, Lr, At and Ph are copied from the child's direct
                                    // elements, then its attributes are read.
                                    LoadResultItemNodeXMLElements(ri, childnode);
                                    ri.AppUnit = LoadNodeAttribute(childnode, "AppUnit");
                                    ri.Usage = LoadNodeAttribute(childnode, "Usage");
                                    ri.Type = LoadNodeAttribute(childnode, "Type");
                                    ri.Template = LoadNodeAttribute(childnode, "Template");
                                    ri.FltProperty = LoadNodeAttribute(childnode, "FltProperty");
                                    ri.FltCondition = LoadNodeAttribute(childnode, "FltCondition");
                                    // The result path uses the instance passed in io, so the same
                                    // definition loaded for different instances gives different
                                    // paths.
                                    ri.PathName = PathParsing.ConvertXPathToResultPath(newpath, io);
                                    ri.Name = LoadNameLR(newpath, ri.Lr);
                                    ri.Name = SetArrayName(newpath, ri.Name, true, j);
                                    ri.NodeName = childnode.Name;
                                    ri.FullName = fullname + ri.Name;

                                    // If Ph, Lr and Un are all empty strings, the element is
                                    // treated as a container. The method recurses into it with a
                                    // per-index prefix built from its LabelRef, an XPath prefix
                                    // ending in "//", and j as curnumber.
                                    if (ri.Ph == string.Empty && ri.Lr == string.Empty && ri.Un == string.Empty) {
                                        if (childnode.Attributes != null) {
                                            if (childnode.Attributes["LabelRef"] != null) {
                                                string nameref = LoadNameLR(rootname, childnode.Attributes["LabelRef"].Value);
                                                string name = SetArrayName(newpath, nameref, true, j);
                                                string subfullname = fullname + name + ".";
                                                string subrootname = rootname + "//" + nodepath + "//" + node.Name + "//" + childnode.Name + "//";
                                                LoadResultEventNodes(childnode, subfullname, true, nodepath, subrootname, j, io);
                                            }
                                        }
                                    } else {
                                        // The new item is compared with the existing dictionary
                                        // values using Contains, which relies on ResultItem's
                                        // equality.
                                        if ((ResultItems.Values.Contains(ri) == false)) {
                                            if (ri.PathName.Contains("_x")) {
                                                string pathname = ri.PathName;
                                                // Only a trailing "_x" is resolved here, using the
                                                // first digit run in the name. With Name "Ch 2",
                                                // PathName "…B_x" becomes "…B_2" and ParXPath
                                                // becomes XPath with "_x" replaced by "_2". RootNode
                                                // is the text before the first '/', so "R//A//B_2"
                                                // gives "R".
                                                if (ri.PathName.EndsWith("_x")) {
                                                    Regex arrayregex = new Regex("([0-9]+)");
                                                    string arraynumber = arrayregex.Match(ri.Name).Groups[1].Value;
                                                    pathname = pathname.Replace("_x", "_" + arraynumber);
                                                    ri.ParXPath = ri.XPath.Replace("_x", "_" + arraynumber);
                                                    ri.RootNode = ri.ParXPath.Remove(ri.ParXPath.IndexOf('/'));
                                                    ri.PathName = pathname;
                                                    string afbName = Utils.Utils.GetAFBNameByModule(ri.ParXPath, Meter.AFBs, Meter.SFBs);
                                                    ri.AFBName = afbName;
                                                }
                                            }

                                            // Instance must be set before AddToResultItems,
                                            // because the dictionary key is Instance plus
                                            // ParXPath.
                                            ri.Instance = io;
                                            ri.DisplayRootNode = LoadNameLR(ri.RootNode, ri.RootNode);

                                            AddToResultItems(ri);
                                        }
                                    }
                                }
                            } else {
                                // The element name is appended to fullname before the recursive
                                // call and removed afterwards, so the next index starts from the
                                // same prefix. With prefix "R.Res." and name "Ch 1", the call gets
                                // "R.Res.Ch 1." and the prefix returns to "R.Res.". The child must
                                // carry LabelRef.
                                for (int j = minindex; j <= minoccurs; j++) {
                                    string nameref = LoadNameLR(rootname, childnode.Attributes["LabelRef"].Value);
                                    string name = SetArrayName(newpath, nameref, true, j);
                                    fullname = fullname + name + ".";
                                    // newpath + "//" becomes the XPath prefix for the element's
                                    // children, and j becomes their curnumber.
                                    LoadResultEventNodes(childnode, fullname, true, nodepath, newpath + "//", j, io);
                                    fullname = fullname.Replace(name + ".", string.Empty);
                                }
                            }
                        } else {
                            // A typed non-array node gives one leaf ResultItem. ParXPath starts
                            // equal to XPath and is changed only when an array index applies.
                            ResultItem ri = new ResultItem();
                            string newpath;
                            if (useRootName == false) {
                                newpath = rootname + "//" + nodepath + "//" + node.Name;
                            } else {
                                newpath = oldXpath + node.Name;
                            }

                            LoadResultItemNodeXMLElements(ri, node);
                            ri.AppUnit = LoadNodeAttribute(node, "AppUnit");
                            ri.Usage = LoadNodeAttribute(node, "Usage");
                            ri.Type = LoadNodeAttribute(node, "Type");
                            ri.FltProperty = LoadNodeAttribute(node, "FltProperty");
                            ri.FltCondition = LoadNodeAttribute(node, "FltCondition");
                            ri.Name = LoadNameLR(newpath, ri.Lr);
                            ri.NodeName = node.Name;
                            ri.Instance = io;
                            ri.FullName = fullname + ri.Name;
                            ri.XPath = newpath;
                            ri.ParXPath = newpath;
                            ri.PathName = PathParsing.ConvertXPathToResultPath(newpath, io);
                            // RootNode is the text before the first '/', so newpath must contain
                            // '/'. Without one, IndexOf returns -1 and Remove throws.
                            ri.RootNode = newpath.Remove(newpath.IndexOf('/'));
                            string afbName = Utils.Utils.GetAFBNameByModule(ri.ParXPath, Meter.AFBs, Meter.SFBs);
                            ri.AFBName = afbName;
                            ri.DisplayRootNode = LoadNameLR(ri.RootNode, ri.RootNode);

                            // Inside an array element the index is applied to both PathName and
                            // ParXPath. The dictionary key then differs per index, so
                            // AddToResultItems keeps every element.
                            if (curnumber != -1) {
                                ri.PathName = ConvertToParXPath(ri.PathName, curnumber.ToString());
                                ri.ParXPath = ConvertToParXPath(ri.ParXPath, curnumber.ToString());
                            }

                            AddToResultItems(ri);
                        }
                    } else {
                        fullname = fullname + LoadNameLR(rootname, node.Attributes["LabelRef"].Value) + ".";
                        // The children's XPath prefix is built from oldXpath when already nested,
                        // or from rootname and nodepath at the top level. Both forms end in "//".
                        string newrootname = useRootName ? oldXpath + node.Name + "//" : rootname + "//" + nodepath + "//" + node.Name + "//";
                        LoadResultEventNodes(node, fullname, true, nodepath, newrootname, curnumber, io);
                    }
                }
            }
        }

        /// <summary>
        /// Loads the whole definition file into the shared DefFile and takes every element with
        /// Usage='Livevalue' at any depth. Each one is turned into a ResultItem, and it is added
        /// only when its parent tree item is already registered, its PathName is not already used,
        /// and its FullName contains no brace placeholder.
        /// </summary>
        private void LoadResultsFromDefFile(string defFile, string io) {
            this.DefFile.Load(defFile);
            // The meter name is the file name without directory or extension: "C:\d\ABC.def" gives
            // "ABC".
            string meterName = Path.GetFileNameWithoutExtension(defFile);
            XmlNodeList livevalues = this.DefFile.SelectNodes("//*[@Usage = 'Livevalue']");
            if (livevalues != null) {
                foreach (XmlNode livevalue in livevalues) {
                    ResultItem ri = new ResultItem();
                    ri.FltProperty = LoadNodeAttribute(livevalue, "FltProperty");
                    ri.FltCondition = LoadNodeAttribute(livevalue, "FltCondition");

                    foreach (XmlNode node in livevalue.ChildNodes) {
                        switch (node.Name) {
                            case "Lr":
                                ri.Lr = node.InnerXml;
                                // Name is set only when an Lr child exists; otherwise it keeps the
                                // ResultItem default.
                                ri.Name = LoadNameLR(meterName, ri.Lr);
                                break;
                            case "Ph":
                                ri.Ph = node.InnerXml;
                                break;
                            case "Un":
                                ri.Un = node.InnerXml;
                                break;
                            case "At":
                                ri.At = node.InnerXml;
                                break;
                        }
                    }
                    ri.Instance = io;
                    ri.FullName = GetFullName(livevalue, meterName, ri.Name, string.Empty);
                    ri.PathName = GetPathName(livevalue, livevalue.Name, string.Empty);
                    //do not show static livevalues since they have no parent
                    if (ri.PathName.Contains("." + io + ".") == false && ri.PathName != string.Empty) {
                        // io is inserted after the first segment: with io "I02", "M.Results.V"
                        // becomes "M.I02.Results.V". Paths that already contain ".I02." or are
                        // empty are left as they are.
                        ri.PathName = ri.PathName.Insert(ri.PathName.IndexOf("."), "." + io);
                    }
                    bool insert = true;
                    // This is a linear scan over all result items for every live value. The first
                    // match by PathName blocks the insert.
                    foreach (ResultItem tstri in ResultItems.Values) {
                        if (tstri.PathName == ri.PathName) {
                            insert = false;
                            break;
                        }
                    }

                    // add to the result item list as a child of a parmtreeitem
                    // get the correct parmtreeitem to add to
                    if (ri.PathName.LastIndexOf('.') < 0) {
                        continue;
                    }
                    // The parent tree path is PathName without its last segment: "M.I02.Results.V"
                    // gives "M.I02.Results". It is converted to a tag name, and then '.' is
                    // changed to '$' to match the keys of Listofparmtreeitems.
                    string tagname = Utils.Utils.ConvertParNameToTagName(ri.PathName.Remove(ri.PathName.LastIndexOf('.')), io);
                    tagname = tagname.Replace(".", "$");
                    var currentItem = (ParmTreeItem)Listofparmtreeitems[tagname];
                    // Matches a '{', then any run of lower-case letters, '/', '.', '_', upper-case
                    // letters and digits, then '}'. "{abc}" matches; "{a-b}" does not.
                    Regex regex = new Regex("{([a-z]*[/.]*[_]*[A-Z]*[0-9]*)*}");
                    if ((currentItem != null) && (insert == true) && (regex.IsMatch(ri.FullName) == false)) {
                        ri.NodeName = livevalue.Name;
                        // The live value hangs directly below its parent's XPath and ParXPath,
                        // joined with a single "/".
                        ri.XPath = currentItem.XPath + "/" + ri.NodeName;
                        ri.ParXPath = currentItem.ParXPath + "/" + ri.NodeName;
                        // RootNode is the first segment of ParXPath. It is the basis for
                        // DisplayRootNode and, together with ParXPath, for the AFB name lookup.
                        ri.RootNode = ri.ParXPath.Remove(ri.ParXPath.IndexOf('/'));
                        ri.DisplayRootNode = LoadNameLR(ri.RootNode, ri.RootNode);
                        string afbName = Utils.Utils.GetAFBNameByModule(ri.ParXPath, Meter.AFBs, Meter.SFBs);
                        ri.AFBName = afbName;
                        AddToResultItems(ri);
                    }
                }
            }
        }

        /// <summary>
        /// Reads p's definition file and picks the first element child of p.XPath whose Template is
        /// TRUE. If none is, the attribute values of the last child examined are used. Unless that
        /// child's Usage is "Param", the method builds a numbered ParmTreeItem, attaches it to p
        /// and registers it. Otherwise it returns a detached item with only paths, DefPath, ParPath
        /// and Usage set.
        /// </summary>
        private ParmTreeItem LoadTemplateArrayParent(ParmTreeItem p, ParmTreeItem templatename = null, int templatenumber = -1) {
            ParmTreeItem child = new ParmTreeItem();
            string _template = string.Empty;
            string labelRef = string.Empty;
            string labelRefPar = string.Empty;
            string labelRefVar = string.Empty;
            string usage = string.Empty;
            string type = string.Empty;
            // The stream is opened before the try block, so a missing or locked file throws to the
            // caller and the finally block does not run.
            FileStream stream = new FileStream(p.DefPath, FileMode.Open, FileAccess.Read, FileShare.Read);
            try {
                string path;
                if (stream != null) {
                    XmlTextReader tr = new XmlTextReader(p.DefPath, stream);
                    // A null XmlResolver stops the reader from fetching external DTDs or entities
                    // while the shared DefFile is loaded.
                    tr.XmlResolver = null;
                    this.DefFile.Load(tr);
                    XPathNavigator navigator = this.DefFile.CreateNavigator().SelectSingleNode(p.XPath);
                    if (navigator != null) {
                        XPathNodeIterator currentnodes = navigator.SelectChildren(XPathNodeType.Element);
                        // XPathNodeIterator.Count works on a clone, so reading it does not move
                        // the iterator. MoveNext then steps through the same Count children.
                        for (int j = 0; j < currentnodes.Count; j++) {
                            currentnodes.MoveNext();
                            if (currentnodes.Current != null) {
                                _template = currentnodes.Current.Name;
                                path = PathParsing.CreatePath(p.XPath, _template);
                                string template = LoadAttribute(path, "Template");
                                labelRef = LoadAttribute(path, "LabelRef");
                                labelRefPar = LoadAttribute(path, "LabelRefPar");
                                labelRefVar = LoadAttribute(path, "LabelRefVar");
                                usage = LoadAttribute(path, "Usage");
                                type = LoadAttribute(path, "Type");
                                // The comparison ignores case, so "true" and "TRUE" both stop the
                                // scan at this child with its attributes kept.
                                if (template.ToUpper() == "TRUE") break;
                            }
                        }
                    }
                }

                // This check is case-sensitive, unlike the upper-cased Usage test in
                // LoadTemplateParmItem.
                if (usage != "Param") {
                    child.ParXPath = PathParsing.CreatePath(p.ParXPath, _template);
                    child.XPath = PathParsing.CreatePath(p.XPath, _template);
                    // DefPath is taken from the BaseURI of the document just loaded, not copied
                    // from p.
                    child.DefPath = DefFile.BaseURI;
                    child.ParPath = p.ParPath;
                    child.Type = type;
                    child.Parent = p;
                    child.Lr = labelRef;
                    child.LrPar = labelRefPar;
                    child.LrParRef = labelRefVar;
                    child.Name = LoadNameLR(child.XPath, labelRef);
                    child.Usage = usage;
                    child.SecurityType = p.SecurityType;
                    // if the security type is not set, this is a path route reference and the security iss not defined, so try to get securty from reference
                    if (child.SecurityType == string.Empty) {
                        child.SecurityType = FarcManager.GetUsRByPath(child.XPath, Meter.Name);
                    }
                    child.Users = p.Users;
                    child.Enabled = p.Enabled;

                    // generate the number for this item  - either it is allocated subequently or its template can hint what it should be
                    int tn = templatenumber;

                    // abort calculation when templatenumber is predefined
                    if (templatenumber == -1) {
                        tn = GetNextChildNumber(p, false);
                    }

                    if (templatename != null) {
                        tn = PathParsing.GetTemplateNumber(templatename.ParXPath);
                    }

                    // With no template child found, or a template name containing "_x", the name
                    // and ParXPath are numbered with tn. A fixed template name copies both from
                    // templatename when one is given, and stays unnumbered otherwise.
                    if (_template == string.Empty) {
                        child.Name = SetArrayName(child.ParXPath, child.Name, true, tn);
                        child.ParXPath = ConvertToParXPath(child.ParXPath, tn.ToString());
                    } else {
                        if (_template.Contains("_x")) {
                            child.Name = SetArrayName(child.ParXPath, child.Name, true, tn);
                            child.ParXPath = ConvertToParXPath(child.ParXPath, tn.ToString());
                        } else {
                            if (templatename != null) {
                                child.Name = templatename.Name;
                                child.ParXPath = templatename.ParXPath;
                            }
                        }
                    }

                    // The child is attached to p before it is registered, so later parent-to-child
                    // checks such as IsParentChoiceEnabled find it.
                    p.Children.Add(child);

                    AddToParmTreeItems(child);
                } else {
                    // A Param template produces an item that is neither attached to p nor
                    // registered; only its paths and usage are filled in.
                    child.ParXPath = PathParsing.CreatePath(p.ParXPath, _template);
                    child.XPath = PathParsing.CreatePath(p.XPath, _template);
                    child.DefPath = DefFile.BaseURI;
                    child.ParPath = p.ParPath;
                    child.Usage = usage;
                }
            } catch (Exception ex) {
                // Exceptions are logged and the partly filled child is still returned.
                Utils.Utils.WriteException(ex, string.Empty);
            } finally {
                stream.Flush();
                stream.Close();
                stream.Dispose();
            }

            return child;
        }

        private void LoadTemplateParmItem(ParmTreeItem parent, int templatenumber) {
            // The parent's definition is reloaded into DefFile. If parent.XPath matches no node,
            // the ChildNodes access below throws.
            this.DefFile.Load(parent.DefPath);

            foreach (XmlNode node in this.DefFile.SelectSingleNode(parent.XPath).ChildNodes) {
                // The null-conditional reads make nodes without attributes, or without Template or
                // Usage, fall through without effect.
                string template = node.Attributes?["Template"]?.Value;
                string usage = node.Attributes?["Usage"]?.Value;
                string type = node.Attributes?["Type"]?.Value;
                string appUnit = node.Attributes?["AppUnit"]?.Value;
                if ((template != null) &&
                    (usage != null)) {
                    // Only children that are both templates and Param usage become ParmItems. Both
                    // checks ignore case.
                    if (template.ToUpper() == "TRUE" && usage.ToUpper() == "PARAM") {
                        var p = new ParmItem();
                        p.DefPath = parent.DefPath;
                        p.ParPath = parent.ParPath;
                        p.Parent = parent;
                        p.XPath = PathParsing.CreatePath(parent.XPath, node.Name);
                        p.Type = type;
                        p.Usage = usage;
                        LoadParmItemXMLValues(node, p, true);

                        // GetNextChildNumber is called once for each matching child, so several
                        // templates under one parent are numbered one after another.
                        var tn = GetNextChildNumber(parent, true);
                        // The placeholder in the element name takes the number: "Ch_x" with tn 4
                        // becomes parent.ParXPath + "/Ch_4".
                        p.ParXPath = parent.ParXPath + "/" + node.Name.Replace("_x", "_" + tn.ToString());

                        p.EventMessage = false;
                        p.SecurityType = FarcManager.GetUsRByPath(p.XPath, Meter.Name);
                        p.Name = LoadNameLR(p.XPath, p.Lr);
                        p.Name = SetArrayName(p.ParXPath, p.Name, true, tn);
                        p.Enabled = true;
                        parent.ParmItems.Add(p);

                        // ValueChanged is set after the item is added to the parent's list and
                        // before it is registered with AddToParmItems.
                        p.ValueChanged = true;

                        AddToParmItems(p);
                    }
                }
            }
        }

        /// <summary>
        /// Copies the InnerXml of direct child elements Un, Lr, At and Ph. Missing ones leave the
        /// item's value untouched, and a repeated element overwrites the earlier one. InnerXml
        /// keeps any markup or entity text as written.
        /// </summary>
        private void LoadResultItemNodeXMLElements(ResultItem ri, XmlNode RootNode) {
            foreach (XmlNode node in RootNode.ChildNodes) {
                switch (node.Name) {
                    case "Un":
                        ri.Un = node.InnerXml;
                        break;
                    case "Lr":
                        ri.Lr = node.InnerXml;
                        break;
                    case "At":
                        ri.At = node.InnerXml;
                        break;
                    case "Ph":
                        ri.Ph = node.InnerXml;
                        break;
                }
            }
        }

        /// <summary>
        /// The same as LoadResultItemNodeXMLElements, without Un.
        /// </summary>
        private void LoadEventItemNodeXMLElements(EventItem ei, XmlNode RootNode) {
            foreach (XmlNode node in RootNode.ChildNodes) {
                switch (node.Name) {
                    case "Lr":
                        ei.Lr = node.InnerXml;
                        break;
                    case "At":
                        ei.At = node.InnerXml;
                        break;
                    case "Ph":
                        ei.Ph = node.InnerXml;
                        break;
                }
            }
        }

        /// <summary>
        /// Returns the text of the child named element under the first node matching xpath, or an
        /// empty string if there is none. If several children match, the last one wins. Text such
        /// as "@^^.Gain" is a reference: the "@^^." prefix is stripped to "Gain", a new XPath is
        /// built from xpath and the level count, and that node's "Val" child, or newRn if given, is
        /// read recursively.
        /// </summary>
        private string LoadXMLElement(string xpath, string element, string newRn = "") {
            string strretnodevalue = string.Empty;

            var xmlnode = DefFile.SelectSingleNode(xpath);
            if (xmlnode != null) {
                foreach (XmlNode node in xmlnode.ChildNodes) {
                    if (node.Name == element) {
                        // The detection pattern needs only '@' followed later by a '.', so "@x.y"
                        // counts as a reference. The strip pattern removes only "@" followed by
                        // carets and a dot, so "@x.y" is passed on unchanged.
                        if (Regex.IsMatch(node.InnerXml, @"(@(.*)\.)(.*)")) {
                            int levelcount = XmlParsing.GetLevelCount(node.InnerXml);
                            string stripped = Regex.Replace(node.InnerXml, @"@(\^+)\.", string.Empty);
                            string newpath = PathParsing.GetNewXPath(xpath, stripped, levelcount);

                            if (newRn == string.Empty) {
                                strretnodevalue = LoadXMLElement(newpath, "Val");
                            } else {
                                strretnodevalue = LoadXMLElement(newpath, newRn);
                            }
                        } else {
                            strretnodevalue = node.InnerXml;
                        }
                    }
                }
            }

            return strretnodevalue;
        }

        private void AddUserRights(XmlDocument doc, XmlNode node, string xpath) { }

        /// <summary>
        /// Walks up the '$'-separated key and requires that each item is registered and listed
        /// among its parent's Children. It stops once the key ends in an instance segment such as
        /// "$I01". Example: "M$I01$A$B" checks "M$I01$A$B", then "M$I01$A", and stops at "M$I01"
        /// without looking it up.
        /// </summary>
        private bool IsParentChoiceEnabled(string path) {
            bool arechildrenenabled = true;
            string str = path;
            bool loop = true;
            // The pattern is not anchored, so any path that contains an instance followed by
            // Results, Diagnostics, Output or Input is returned as true without checks.
            if (Regex.IsMatch(str, @"\$I[0-9][0-9]\$(Results|Diagnostics|Output|Input)")) {
                loop = false;
            }

            while (loop) {
                var temp = (ParmTreeItem)Listofparmtreeitems[str];
                if (temp == null) {
                    loop = false;
                    arechildrenenabled = false;
                } else {
                    // An item that is registered but missing from its parent's Children list
                    // counts as disabled, so the whole path returns false.
                    if (temp.Parent.Children.Contains(temp)) {
                        if (str.Contains("$")) {
                            str = str.Remove(str.LastIndexOf("$"));
                            if (Regex.IsMatch(str, @"\$I[0-9][0-9]$")) {
                                loop = false;
                            }
                        } else {
                            loop = false;
                        }
                    } else {
                        loop = false;
                        arechildrenenabled = false;
                    }
                }
            }

            return arechildrenenabled;
        }

        // can be called with reading the livevalues because the xpath of the parmitem does not contain the livevalues
        // and so the reading stops at the last paramitem
        // when reading a file we do this in this function
        // when reading for saving the above does not work, because we do not just want empty xml trees
        /// <param name="livevalue">
        /// pass true if a result item is generated somewhere down the way
        ///  pass false if not, because we dont want to create empty xml trees in the parameter document.
        /// </param>
        /// <returns>last part of the part of the tree returned.</returns>
        private XmlNode MakeXPath(XmlDocument doc, XmlNode parent, string xpath, string currentpath = "", bool livevalue = false, string io = "I01") {
            // Slashes are trimmed and the path is split. Doubled slashes leave empty middle
            // segments, which are absorbed on the next call: "a//b" handles "a", joins the rest to
            // "/b", and the next trim gives "b". An empty xpath ends the recursion and returns
            // parent.
            var expr = xpath.Trim(new char[] { '/' }).Split(new char[] { '/' });
            string node = expr.First<string>();
            if (string.IsNullOrEmpty(node)) {
                // no more nodes. LeafNode reached
                return parent;
            }

            // currentpath accumulates the segments handled so far, for example "R" and then "R/A".
            // It is used to find the tree item or parm item that describes the element.
            if (currentpath == string.Empty) {
                currentpath = node;
            } else {
                currentpath = currentpath + "/" + node;
            }

            var boss = parent.SelectSingleNode(node);

            // remove leading and trailing commas and spaces from UsR attribute
            if ((boss != null) && (boss.Attributes.Count > 0)) {
                if (boss.Attributes["UsR"] != null) {
                    string usrvalue = boss.Attributes["UsR"].Value;
                    char[] chars = { ',', ' ' };
                    usrvalue = usrvalue.Trim(chars);
                    boss.Attributes["UsR"].Value = usrvalue;
                }
            }

            // there is no subnode here - so create it
            if (boss == null) {
                List<string> orderofnodes = null;
                string tagname = Utils.Utils.ConvertParNameToTagName(currentpath, io);

                var treeitem = (ParmTreeItem)this.Listofparmtreeitems[tagname];

                // want to maintain the order, so we add the node according the the location prototyped before it
                var parmitem = (ParmItem)this.Listofparmitems[tagname];
                // For live values the order comes from the tree item one level up, found by
                // dropping the last segment of currentpath.
                if (livevalue) {
                    tagname = currentpath.Replace("//", "/");
                    tagname = tagname.Remove(tagname.LastIndexOf("/"));
                    tagname = Utils.Utils.ConvertParNameToTagName(tagname, io);
                    treeitem = (ParmTreeItem)this.Listofparmtreeitems[tagname];
                }

                if ((treeitem != null) && livevalue) {
                    orderofnodes = this.OrderOfNodes(treeitem, true, false);
                } else if ((treeitem != null) && (livevalue == false)) {
                    orderofnodes = this.OrderOfNodes(treeitem, false, false);
                }

                // When a parm item matches, its parent's order replaces any order taken from the
                // tree item.
                if (parmitem != null) {
                    orderofnodes = this.OrderOfNodes(parmitem.Parent, true, false);
                }

                // Ordered insertion is used only when an order exists and parent already has
                // children. Otherwise the new element is appended.
                if ((orderofnodes != null) && (parent.ChildNodes.Count > 0)) {
                    // if there are nodes in there, we need to make sure this node gets added to the correct (position) - order
                    // time to get the node this node has to be added after
                    // if there is no node prototyped before it we need to add it to the beginning off the tree
                    // since we execute templatelists in the order as they are in the metercode range form beginning to end
                    // there is a possibility  that we have already created nodes after these nodes -> meaning it couldnt be inserted before them.
                    // always add after the prototyped node means good addition location since we always add in the correct order.
                    // doing it with xmldocument: insertafter (xmlnode newnode, xmlnode refnode).
                    XmlNode pre;
                    // A single order entry ending in "_X" marks a template array, which needs the
                    // template-array lookup for the preceding node.
                    if ((orderofnodes.Count == 1) && orderofnodes[0].ToUpper().EndsWith("_X")) {
                        pre = GetNodeBeforeThisNodesTemplateArray(parent, node, orderofnodes);
                    } else {
                        pre = GetNodeBeforeThisNodes(parent, node, orderofnodes);
                    }

                    if (pre != null) {
                        boss = parent.InsertAfter(doc.CreateElement(node), pre);
                        SetUserAttribute(boss, treeitem, parmitem);
                    } else {
                        // With no preceding node the element goes first. FirstChild is not null
                        // here because parent has children.
                        boss = parent.InsertBefore(doc.CreateElement(node), parent.FirstChild);
                        SetUserAttribute(boss, treeitem, parmitem);
                    }
                } else {
                    // we always need to create a node under the parent node even if it is not in the order
                    // because the tree must have an order. this is usually not a problem as they are at the correct location
                    boss = parent.AppendChild(doc.CreateElement(node));

                    SetUserAttribute(boss, treeitem, parmitem);
                }
            }

            // go to the next node after we have created the child as necessary
            string listvar = string.Join("/", expr.Skip(1).ToArray());

            return this.MakeXPath(doc, boss, listvar, currentpath, livevalue, io);
        }

        /// <summary>
        /// Writes UsR only when HasUserRights is set, and only on the element passed in. The tree
        /// item takes precedence over the parm item. With SecurityType "RW" and user keys u1 and u2
        /// the value is "RW,u1,u2". With no users it is "RW,", and an empty SecurityType gives just
        /// "u1,u2".
        /// </summary>
        private void SetUserAttribute(XmlNode node, ParmTreeItem treeitem, ParmItem parmitem) {
            string usr = string.Empty;
            if (this.HasUserRights) {
                var el = (XmlElement)node;
                if (treeitem != null) {
                    if (treeitem.SecurityType != string.Empty) {
                        usr = treeitem.SecurityType + ",";
                    }

                    el.SetAttribute("UsR", usr + GetUsersString(treeitem.Users));
                    return;
                }

                if (parmitem != null) {
                    if (parmitem.SecurityType != string.Empty) {
                        usr = parmitem.SecurityType + ",";
                    }

                    el.SetAttribute("UsR", usr + GetUsersString(parmitem.Users));
                }
            }
        }

        /// <summary>
        /// Joins the user keys with commas and no spaces: keys u1 and u2 give "u1,u2". An empty
        /// list gives an empty string.
        /// </summary>
        private string GetUsersString(List<ParmSuperUser> users) {
            string usrs = string.Empty;
            for (int j = 0; j < users.Count; j++) {
                usrs += users[j].Key;
                if (j != (users.Count - 1)) usrs += ",";
            }

            return usrs;
        }

        public void AddToEventSignals(EventItem eitoadd) { }

        /// <summary>
        /// ParXPath on the item itself is normalised from "//" to "/", and the key is Instance,
        /// ".", ParXPath, as in "I01.R/A/B". An existing key is kept unless updateri is true, in
        /// which case the new item replaces it.
        /// </summary>
        public void AddToResultItems(ResultItem ri, bool updateri = false) {
            ri.ParXPath = ri.ParXPath.Replace("//", "/");
            if (ResultItems.ContainsKey(ri.Instance + "." + ri.ParXPath) == false) {
                ResultItems.Add(ri.Instance + "." + ri.ParXPath, ri);
            } else {
                if (updateri && ResultItems.ContainsKey(ri.Instance + "." + ri.ParXPath)) {
                    ResultItems.Remove(ri.Instance + "." + ri.ParXPath);
                    ResultItems.Add(ri.Instance + "." + ri.ParXPath, ri);
                }
            }
        }

        /// <summary>
        /// A linear scan by PathName; the first item registered for a path wins and later ones are
        /// dropped.
        /// </summary>
        public void AddToEventMessages(EventItem eitoadd) {
            bool insert = true;
            foreach (EventItem ei in EventMessages) {
                if (ei.PathName == eitoadd.PathName) {
                    insert = false;
                    break;
                }
            }

            if (insert) {
                this.EventMessages.Add(eitoadd);
            }
        }

        /// <summary>
        /// Returns true when the first sibling after currentnode in the parent's definition,
        /// ignoring siblings of Type "Choice", has Usage "Livevalue". The node name is cut from
        /// currentnode at the position of the last '/' in pi.XPath: with pi.XPath "R/A/B" and
        /// currentnode "R/A/C" it is "C". A last sibling, a non-live sibling, or a text or comment
        /// node (null Attributes) gives false.
        /// </summary>
        private bool NextXMLElementLive(ParmItem pi, string currentnode) {
            bool isnext = false;
            try {
                string temp = currentnode.Remove(0, pi.XPath.LastIndexOf("/") + 1);
                XmlNode parentnode = this.DefFile.SelectSingleNode(pi.Parent.XPath);
                bool ybefore = false;
                for (int j = 0; j < parentnode.ChildNodes.Count; j++) {
                    if (ybefore) {
                        if (parentnode.ChildNodes[j].Attributes != null) {
                            if (parentnode.ChildNodes[j].Attributes["Type"] != null) {
                                if (parentnode.ChildNodes[j].Attributes["Type"].Value == "Choice") {
                                    continue;
                                }
                            }
                        }

                        if (parentnode.ChildNodes[j].Attributes != null
                            && parentnode.ChildNodes[j].Attributes["Usage"] != null
                            && parentnode.ChildNodes[j].Attributes["Usage"].Value == "Livevalue") {
                            isnext = true;
                            break;
                        }

                        // wrong usage found, no Livevalues after it
                        isnext = false;
                        break;
                    }

                    if (parentnode.ChildNodes[j].Name == temp) {
                        ybefore = true;
                    }
                }
            } catch (Exception ex) {
                // Any exception, such as a parent XPath with no matching node, is logged and leads
                // to false.
                Utils.Utils.WriteException(ex, string.Empty);
            }

            return isnext;
        }

        /// <summary>
        /// Creates the output file's directory if needed and streams the definition through
        /// ReadWriteAFB into the output as indented UTF-8 with four-space indentation. Errors are
        /// logged, and the output path is returned whether or not writing succeeded.
        /// </summary>
        public string CreateAFB(string afbname, string parfile, string deffile) {
            XmlTextReader reader = null;
            XmlTextWriter writer = null;
            XmlDocument defdoc = new XmlDocument();
            defdoc.XmlResolver = null;

            try {
                // check if path to file exists, if not create it
                FileInfo fi = new FileInfo(parfile);
                if (!Directory.Exists(fi.DirectoryName)) {
                    Directory.CreateDirectory(fi.DirectoryName);
                }

                // The definition is parsed before the writer is created, so a malformed definition
                // fails before the output file is created or truncated.
                defdoc.Load(deffile);
                reader = new XmlTextReader(deffile);
                reader.XmlResolver = null;
                writer = new XmlTextWriter(parfile, Encoding.UTF8);
                writer.Formatting = Formatting.Indented;
                writer.Indentation = 4;
                this.ReadWriteAFB(writer, reader, false);
                writer.Close();
            } catch (Exception ex) {
                Utils.Utils.WriteException(ex, string.Empty);
            } finally {
                // The writer is closed only if the try block did not close it already, for example
                // when an exception was thrown part way through.
                if (writer != null && writer.WriteState != WriteState.Closed) {
                    writer.Close();
                }
                if (reader != null) {
                    reader.Close();
                }
            }

            return parfile;
        }

        /// <summary>
        /// Walks the document's top-level nodes. An XML declaration starts the output document,
        /// elements go to ReadWriteAFBNodeDoc, and other node types, such as comments, are not
        /// written.
        /// </summary>
        private void ReadWriteAFBDoc(XmlTextWriter writer, XmlDocument defdoc) {
            foreach (XmlNode node in defdoc.ChildNodes) {
                switch (node.NodeType) {
                    case XmlNodeType.Element:
                        this.ReadWriteAFBNodeDoc(writer, node);
                        break;

                    case XmlNodeType.XmlDeclaration:
                        writer.WriteStartDocument();
                        break;

                    case XmlNodeType.EndElement:
                        break;
                }
            }
        }

        private void ReadWriteAFBNodeDoc(XmlTextWriter writer, XmlNode node) {
            // A node that has any attributes must carry Type, Usage and Template, or the .Value
            // reads throw. Nodes without attributes are passed over.
            if (node.Attributes.Count > 0) {
                string type = node.Attributes["Type"].Value;
                string usage = node.Attributes["Usage"].Value;
                string template = node.Attributes["Template"].Value;
                string labelref = string.Empty;
                string labelrefpar = string.Empty;
                string labelrefvar = string.Empty;
                var pi = new ParmItem();
            }
        }
    }
}
