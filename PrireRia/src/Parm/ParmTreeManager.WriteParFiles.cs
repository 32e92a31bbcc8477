/*
 * Unpacks a zipped set of .par files into the meter's configuration folder, keeps parameter items
 * and tag lists in step in both directions, converts stored values when unit defaults change, and
 * writes edited values back into the .par XML files and into UnitService.par. UnZipParFiles clears
 * the AFB folder's .par and .xml files, copies the rest into the target folder, extracts the
 * archive there, pairs par names with folders and then hands the pairs to MoveParFiles.
 * WriteParameters repairs paths with FixParDefPaths, runs the tree-building steps, then loads each
 * distinct .par file once, overwrites the child elements of every item's node and saves it. Shared
 * state is Listofparmitems (looked up by tag name with the end tag removed), ResultItems,
 * EventMessages and unitdefvalues. The static helpers find the next free array number, find an
 * existing earlier sibling for ordered insertion, build dotted path names and read a node's direct
 * child values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.XPath;
using PrireRia.Utils;
using ISSLib.Enums;
using PrireRia.ISS;
using PrireRia.Meters;
using Path = System.IO.Path;
using C1.C1Zip;
using System.Windows.Documents;

namespace PrireRia.Parm
{
    public partial class ParmTreeManager
    {
        /// <summary>
        /// Returns false when any step throws, after logging the exception, and true otherwise.
        /// Close runs in the finally block on every path, including when Open fails.
        /// </summary>
        public bool UnZipParFiles(string zipfolder, string foldername)
        {
            C1ZipFile zipfile = new C1ZipFile();
            var success = true;
            try
            {

                // Collects only the .par and .xml files lying directly in the meter's AFB folder.
                // Subfolders are not searched, so files in them are kept.
                var importZip1 = System.IO.Directory.GetFiles(Utils.Utils.GetDevicesMeterConfigurationFolder(this.Meter.Name) + "\\AFB", "*.par",
                               SearchOption.TopDirectoryOnly).ToList();

                importZip1.AddRange(System.IO.Directory.GetFiles(Utils.Utils.GetDevicesMeterConfigurationFolder(this.Meter.Name) + "\\AFB", "*.xml",
                               SearchOption.TopDirectoryOnly).ToList());

                // before we import all files need to make sure old files are deleted first
                foreach (var s in importZip1)
                {
                    // Attributes are reset first because File.Delete throws on a read-only file.
                    Utils.Utils.SetFileAttributesNormal(new FileInfo(s));
                    System.IO.File.Delete(s);    
                }

                // Each extension is listed in both lower and upper case. Together with the .svn
                // list and false, this list goes to CopyAll, which copies from the AFB folder into
                // the folder named foldername.
                var extension = new List<string> { ".def", ".xml", ".properties", ".DEF", ".XML", ".PROPERTIES" };

                var dontcopy = new List<string> { ".svn" };

                Utils.Utils.CopyAll(
                    new DirectoryInfo(Utils.Utils.GetDevicesMeterConfigurationFolder(this.Meter.Name) + "\\AFB"),
                          new DirectoryInfo(Utils.Utils.GetDevicesMeterConfigurationFolder(this.Meter.Name) + "\\" + foldername), false, dontcopy, extension);

                // zipfolder is the path of the archive file itself, not a folder.
                zipfile.Open(zipfolder); // the file to open

                var importZipCollection = zipfile.Entries;

                // GetFullPath resolves relative parts of the path. The prefix ends in exactly one
                // separator, so a folder "...\Imp" does not also accept paths under "...\Import"
                // in the StartsWith test below.
                var extractfolder = Path.GetFullPath(Utils.Utils.GetDevicesMeterConfigurationFolder(this.Meter.Name) + "\\" + foldername);
                var extractprefix = extractfolder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;

                foreach (C1ZipEntry entry in importZipCollection)
                {
                    // An entry name that climbs out of the folder resolves outside the prefix and
                    // is skipped. For example, "..\x.par" resolves to the parent folder and fails
                    // the test.
                    var destfile = Path.GetFullPath(extractfolder + "\\" + entry.FileName);
                    if (!destfile.StartsWith(extractprefix, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    var fininform = new FileInfo(destfile);
                    // Extract needs the target folder to exist. For a nested entry such as
                    // "Sub\A.par", the folder "Sub" is created here.
                    if (!Directory.Exists(fininform.Directory.ToString()))
                    {
                        Directory.CreateDirectory(fininform.Directory.ToString());
                    }
                    entry.Extract(destfile);
                    // The same path is given as source and destination, so each extracted file is
                    // scrubbed in place.
                    Utils.Utils.ScrubXMLFile(destfile, destfile);
                }

                // get the names and relationships for each def to file
                // naming structure is Parname.def String is the key
                var parnames = GetParNameRelationship(foldername);

                var numberofafbs = this.AFBs.Count;

                // Must run before MoveParFiles so that folders GetParNameRelationship did not
                // pair, but which have a matching "<folder>.xml" entry in the archive, are also in
                // the table that MoveParFiles receives.
                CheckForMissingParNameRelationship(importZipCollection, parnames, foldername);

                // now all par.def relationships are most each par is now classified by its path value 
                MoveParFiles(parnames, foldername);
            }

            catch (Exception e)
            {
                Utils.Utils.WriteException(e, "");
                success = false;
            }
            finally
            {
                zipfile.Close();
            }
            return success;
        }

        /// <summary>
        /// Checks each direct subfolder of the import folder. If the folder's name is not yet a
        /// value in parnames and the archive holds an entry named "&lt;name&gt;.xml", the pair
        /// "&lt;name&gt;.xml" to name is added. For example, folder "...\Imp\Flow1" with entry
        /// "Flow1.xml" adds the key "Flow1.xml" with the value "Flow1".
        /// </summary>
        private void CheckForMissingParNameRelationship(C1ZipEntryCollection importZipCollection, Hashtable parnames, string foldername)
        {
            var parFolders = System.IO.Directory.GetDirectories(Utils.Utils.GetDevicesMeterConfigurationFolder(this.Meter.Name) + "\\" + foldername);
            foreach (var parFolder in parFolders)
            {
                // Keeps the text after the last backslash, which is the folder's own name.
                var dirs = parFolder.Remove(0, parFolder.LastIndexOf("\\") + 1);

                if (!parnames.ContainsValue(dirs) && importZipCollection.Contains(dirs + ".xml"))
                {
                    parnames.Add(dirs + ".xml", dirs);
                }
            }
        }

        /// <summary>
        /// Copies tag values into matching parameter items, paints each matched item with the
        /// default brush and returns the items touched. Items are updated only when tags is given;
        /// with tags null the result is always empty.
        /// </summary>
        public List<ParmItem> UpdateParmItemWithTagList(List<TagNameValue> tagnamelist, WPFIssTagList tags = null)
        {
            var updatedparmitems = new List<ParmItem>();

            foreach (var t in tagnamelist)
            {
                var ts = t.TagName;
                // Appending "$Val" when it is missing means RemoveEndTag sees the same form
                // whether or not the caller included it. For example, "A$B" becomes "A$B$Val".
                if (!ts.EndsWith("$Val"))
                {
                    ts = ts + "$Val";
                }
                var p = (ParmItem)Listofparmitems[Utils.Utils.RemoveEndTag(ts)];
                if (p != null && tags != null)
                {

                    // The tag list is searched by the original TagName, not by the name with
                    // "$Val" added.
                    var tagindex = tags.FindIndexByName(t.TagName);
                    if (tagindex != -1)
                    {
                        // The enum translator is filled on first use from the tag list's DODL
                        // translator manager and stays on the tag for later calls.
                        if (tags[tagindex].EnumXLator == null)
                        {
                            tags[tagindex].EnumXLator = tags.mDODLXLatorMgr.GetEnumXLatorForTag(t.TagName);
                        }
                    }

                    if (tagindex != -1 && tags[tagindex].EnumXLator != null)
                    {
                        // A value matches an enum entry by its integer form or its string form,
                        // and the item always receives the string form. For example, value "2"
                        // matching an entry with integer 2 and string "Off" sets Val to "Off".
                        // When no entry matches, Val is left as it was, but the item is still
                        // returned below.
                        foreach (DictionaryEntry tagIter in tags[tagindex].EnumXLator)
                        {
                            var dodl = (DODLEnumValue)tagIter.Value;
                            if (dodl.EnumIntValue.ToString() == t.TagValue || dodl.EnumStringValue == t.TagValue)
                            {
                                t.TagValue = dodl.EnumStringValue;
                                p.Val = t.TagValue;
                            }
                        }
                    }
                    else
                        p.Val = t.TagValue;

                    p.FontColor = Utils.Utils.defaultBrush;
                    updatedparmitems.Add(p);
                }
            }
            return updatedparmitems;
        }

        /// <summary>
        /// Copies parameter item values back into the tag list, then lets ResultItems override Ph
        /// and unit. "$Lr" tags are skipped. Any exception is logged and ends the loop, leaving the
        /// tags already processed as they are.
        /// </summary>
        public void UpdateTagListWithParmItems(WPFIssTagList inTags)
        {
            try
            {
                foreach (var t in inTags)
                {
                    if (t.Name.Contains("$Lr"))
                        continue;

                    var p = (ParmItem)Listofparmitems[Utils.Utils.RemoveEndTag(t.Name)];

                    if (p != null)
                    {
                        // Builds the tag names this item owns. Only the tag whose name equals the
                        // "$Val" form or the "$Un" form receives the item's data.
                        var modxpath = Utils.Utils.ConvertParNameToTagName(p.ParXPath, p.ParPath);
                        var tagval = modxpath + "$Val";
                        var tagunit = modxpath + "$Un";

                        if (t.Name == tagval)
                        {
                            // An empty value is not written into a string tag, so the tag keeps
                            // its text. Non-string tags are written even when the value is empty.
                            if (t.DataType != EDataType.eString || p.Val != string.Empty)
                            {
                                // The translator is keyed by the string form, and the tag receives
                                // the integer form. For example, Val "Off" mapped to 2 writes "2".
                                if (t.EnumXLator != null && t.EnumXLator[p.Val] != null)
                                {
                                    t.Value = ((DODLEnumValue)t.EnumXLator[p.Val]).EnumIntValue.ToString();
                                }
                                else
                                    t.Value = p.Val;
                                
                                t.Ph = p.Ph;
                            }
                        }
                        if (t.Name == tagunit)
                        {
                            t.Ph = p.Ph;
                            // The unit "UnPhDefault" is replaced by the default unit of the item's
                            // physical class, looked up in unitdefvalues by Ph.
                            if (p.Un == "UnPhDefault")
                            {
                                t.Value = unitdefvalues[p.Ph];
                            }
                            else
                            {
                                t.Value = p.Un;
                            }
                        }
                    }
                    // Builds the ResultItems key from the tag name. It removes "$Val" or "$Un",
                    // removes two-digit instance markers such as "$I01", turns the remaining "$"
                    // into "/", and prefixes the result from GetI0FromPath plus a dot, or nothing
                    // when that is empty. For example, "A$I01$B$Val" becomes "A/B" before the
                    // prefix.
                    var testname = t.Name.Replace("$Val", string.Empty).Replace("$Un", string.Empty);

                    // remove any instance indexes from the path
                    testname = Regex.Replace(testname, @"\$I[0-9][0-9]", string.Empty);
                    testname = testname.Replace("$", "/");
                    // remove start tag on path
                    var i0 = PathParsing.GetI0FromPath(t.Name);
                    if (!string.IsNullOrEmpty(i0))
                        i0 += ".";

                    // This runs for every tag, matched item or not, so a result item's Ph and unit
                    // override those set by the parameter item above.
                    if (ResultItems.ContainsKey(i0+testname))
                    {
                        var res = ResultItems[i0 + testname];
                        if (res != null)
                        {
                            if (t.Name.EndsWith("$Val"))
                            {
                                t.Ph = res.Ph;
                            }
                            else if (t.Name.EndsWith("$Un"))
                            {
                                t.Ph = res.Ph;
                                if (res.Un == "UnPhDefault")
                                {
                                    t.Value = unitdefvalues[res.Ph];
                                }
                                else
                                {
                                    t.Value = res.Un;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Utils.Utils.WriteException(e, "");
            }
        }

        /// <summary>
        /// Applies new default units to parameter items and returns the items changed. Items of
        /// type "UnitClass" are reset to "UnPhDefault". Other items whose Ph equals a unit type's
        /// class and that have a value are either given the new unit directly (Import) or converted
        /// to it. With an empty unittypes list, nothing changes.
        /// </summary>
        public List<ParmItem> UpdateUnitValues(List<UnitTypes> unittypes)
        {
            var keeper = new List<ParmItem>();

            foreach (DictionaryEntry j in this.Listofparmitems)
            {
                var pi = (ParmItem)j.Value;
                // Change notification is turned off during the edits and restored afterwards, so
                // the intermediate assignments raise no updates.
                var tmpnotify = pi.NotifyUpdate;
                pi.NotifyUpdate = false;
                foreach (var ut in unittypes)
                {
                    // remember the vector lists that use UnitClass and don't alter them in this function
                    if (pi.Type == "UnitClass")
                    {
                        pi.Val = "UnPhDefault";
                        if (!keeper.Contains(pi))
                            keeper.Add(pi);
                    }
                    if (pi.Ph == ut.Class && !string.IsNullOrEmpty(pi.Val))
                    {
                        // if the usage is import and the unit type is found the units are already taken care of by the number
                        if (pi.Usage == "Import")
                        {
                            pi.Un = ut.DefaultUnit;
                        }
                        else
                        {
                            var un = pi.Un;

                            // "UnPhDefault" stands for the class's previous default unit, so the
                            // conversion starts from ut.OldUnit.
                            if (un == "UnPhDefault")
                                un = ut.OldUnit;

                            // The value is converted in two steps: from the source unit to metric,
                            // then from metric to the new default unit. This lets any pair of
                            // units be converted through metric.
                            var val = ConversionFactors.ConvertFromMetricValueToMeter(ConversionFactors.ConvertFromMeterToMetricValue(Convert.ToDouble(pi.Val),
                                                                                                      un, Meter.Preferences, true, Version28, pi.Ph), ut.DefaultUnit, Meter.Preferences, true, Version28, pi.Ph);
                            pi.Val = val.ToString();
                            // The value is now expressed in the new default unit, so the unit is
                            // set back to "UnPhDefault".
                            pi.Un = "UnPhDefault";
                        }
                        keeper.Add(pi);
                    }
                }

                pi.NotifyUpdate = tmpnotify;
            }
            return keeper;
        }


        /// <summary>
        /// When di is given, moves each item's paths into di using groups 5 and 4 of
        /// RegEx.fullpath. The new paths are di\g5\g4\g5.par and di\g5\g5.def. Items whose path
        /// does not match are left unchanged, and a null di changes nothing.
        /// </summary>
        private void FixParDefPaths(List<ParmItem> items, DirectoryInfo di)
        {
            if (di != null)
            {
                foreach (var parmItem in items)
                {
                    if (parmItem != null)
                    {
                        // Backslashes are turned into forward slashes before matching, so both
                        // separator styles are handled.
                        var modconvert = parmItem.ParPath.Replace('\\', '/');
                        if (RegEx.fullpath.IsMatch(modconvert))
                        {

                            var mc = RegEx.fullpath.Match(modconvert);
                            var parpath = mc.Groups[5].Value;
                            var filepath = mc.Groups[4].Value;
                            parmItem.ParPath = di.FullName + "\\" + parpath + "\\" + filepath + "\\" + parpath + ".par";
                            parmItem.DefPath = di.FullName + "\\" + parpath + "\\" + parpath + ".def";
                        }
                    }
                }
            }
        }

        public void WriteAllParFiles(List<ParmItem> items, DirectoryInfo di = null)
        {
            var fileswritten = items.Where(d => { return (d != null); }).Select(d => d.ParPath).Distinct();

            foreach (var file in fileswritten)
            {
            }
        }

        /// <summary>
        /// Creates, in parDoc, the path of every result item and event message whose ParXPath
        /// contains the tree item's ParXPath. Containment is a plain substring test, so "A/B1" also
        /// matches "A/B10". Event message paths have "//" collapsed to "/" for both the test and
        /// the creation. Result items use the tree item's ParPath, while event messages use their
        /// own PathName.
        /// </summary>
        private void AddLiveValuePath(ParmTreeItem pti, XmlDocument parDoc)
        {
            foreach (var item in ResultItems.Values)
            {
                if (item.ParXPath != string.Empty && item.ParXPath.Contains(pti.ParXPath))
                {
                    MakeXPath(parDoc, parDoc, item.ParXPath, string.Empty, true, pti.ParPath);                    
                }
            }

            foreach (var item in EventMessages)
            {
                if (item.ParXPath != string.Empty && item.ParXPath.Replace("//", "/").Contains(pti.ParXPath))
                {
                    MakeXPath(parDoc, parDoc, item.ParXPath.Replace("//", "/"), string.Empty, true, item.PathName);
                }
            }
        }

        // get the current # of instances
        // if parmitem is true then this is for a parmitem
        private static int GetNextChildNumber(ParmTreeItem p, bool forparmitem = false)
        {
            // Finds the first number that no child's ParXPath ends with, trying 1 upwards for tree
            // children and 2 upwards for parameters. For example, children ending in 1, 2 and 4
            // give 3. If every number tried is taken, i stays 0 and count+1 is returned; for
            // example, children ending in 1, 2 and 3 give 4.
            var count = 0;
            var i = 0;
            // With no tree children, i starts at 1. Only a free number found in the parameter loop
            // replaces it, and with no parameters either the result is 1.
            if (p.Children.Count == 0)
                i = 1;
            // need this if there are no children
            if (forparmitem)
            {
                count = 1;

                for (var j = 0; j < p.ParmItems.Count; j++)
                {
                    var containsknownnumber = false;
                    count++;
                    foreach (var pc in p.ParmItems)
                    {
                        var numberregex = new Regex(@"[0-9]+$");
                        var numbermatch = numberregex.Match(pc.ParXPath);

                        if (numbermatch.Success && Convert.ToInt32(numbermatch.Groups[0].Value) == count)
                        {
                            containsknownnumber = true;
                            break;
                        }
                    }
                    if (containsknownnumber == false)
                    {
                        i = count;
                        break;
                    }
                }
            }
            else
            {
                for (var j = 0; j < p.Children.Count; j++)
                {
                    var containsknownnumber = false;
                    count++;
                    foreach (ParmTreeItem pc in p.Children)
                    {
                        var numberregex = new Regex(@"[0-9]+$");
                        var numbermatch = numberregex.Match(pc.ParXPath);

                        if (numbermatch.Success && Convert.ToInt32(numbermatch.Groups[0].Value) == count)
                        {
                            containsknownnumber = true;
                            break;
                        }
                    }
                    if (containsknownnumber == false)
                    {
                        i = count;
                        break;
                    }
                }
            }
            if (i == 0)
                i = count + 1;

            return i;
        }

        // returns the node before nextnode to add XML to.
        private static XmlNode GetNodeBeforeThisNodes(XmlNode currentNode, string nextnode, IList<string> orderofnodes)
        {
            // Walks orderofnodes backwards from nextnode's position and returns the first earlier
            // name that exists under currentNode. With the order [A,B,C,D], nextnode D and a node
            // holding A and C, the result is C; holding only A, the result is A. The result is
            // null when nextnode is first, absent from the list, or has no existing predecessor.
            var name = currentNode;
            var count = orderofnodes.IndexOf(nextnode);
            var loop = true;
            while (loop)
            {
                if (count == 0 || count == -1)
                {
                    name = null;
                    break;
                }
                name = currentNode.SelectSingleNode(orderofnodes.ElementAt(count - 1));
                if (name != null)
                    break;
                if (count == 0)
                    loop = false;
                count--;
            }
            return name;
        }

        /// <summary>
        /// returns the node before nextnode to add XML to.
        /// </summary>
        /// <param name="currentNode">this is the node to search under.</param>
        /// <param name="nextnode">this is the node we want to add XML to.</param>
        /// <param name="orderofnodes">this is the templatearray with numbers</param>
        private static XmlNode GetNodeBeforeThisNodesTemplateArray(XmlNode currentNode, string nextnode,
            IList<string> orderofnodes)
        {
            // Parses the trailing number of nextnode and tries the same name with lower numbers
            // down to 0, returning the first match under currentNode or null. For example,
            // "Item_3" tries Item_2, Item_1 and Item_0. A name without trailing digits throws
            // FormatException. The replacement drops leading zeros, so "Item_03" first tries
            // "Item_2".
            var numberregex = new Regex(@"[0-9]+$");
            // the current number of the nextnode.
            var number = Convert.ToInt32(numberregex.Match(nextnode).Groups[0].ToString());
            var name = currentNode;
            var count = orderofnodes.IndexOf(nextnode);
            if (number <= 0)
                number = 0;
            else
                number = number - 1;
            // the new node we will be looking for
            var newnextnode = numberregex.Replace(nextnode, number.ToString(CultureInfo.InvariantCulture));

            var loop = true;
            while (loop)
            {
                name = currentNode.SelectSingleNode(newnextnode);
                if (name != null)
                    break;
                if (number == 0)
                {
                    name = null;
                    break;
                }
                if (count == 0)
                    loop = false;
                number--;
                newnextnode = numberregex.Replace(nextnode, number.ToString(CultureInfo.InvariantCulture));
            }
            return name;
        }

        /// <summary>
        /// Joins element names from basenode up to the document element with "/". For example, C
        /// under B under root A gives "A/B/C", and the root alone gives "A". basenode must have a
        /// parent, or the loop test throws.
        /// </summary>
        private static string GetNodeXpath(XmlNode basenode)
        {
            var path = basenode.Name;
            // eliminate the document node from the top
            while (basenode.ParentNode.ParentNode != null)
            {
                basenode = basenode.ParentNode;
                path = basenode.Name + "/" + path;
            }
            return path;
        }

        /// <summary>
        /// Prefixes baseName with each ancestor's name and a dot, up to and including the document
        /// element. For example, C under B under root A gives "A.B.baseName". In an ancestor name,
        /// the first brace placeholder is replaced by the trailing digits of parxpath, which loses
        /// one segment per level. Empty names are not added.
        /// </summary>
        private static string GetPathName(XmlNode baseNode, string baseName, string parxpath)
        {
            var parent = baseNode;
            var pathname = baseName;
            parent = parent.ParentNode;
            var passthrough = true;
            if (parent == null)
                passthrough = false;
            // this algorithm will work for CPSReadCmdSet/Commandset/_1 will only pass up to _1
            var i = parxpath.LastIndexOf('/');
            if (i != -1)
                parxpath = parxpath.Remove(i);

            // might be a better way to do this but for now we to get a valid number and ignore types
            while (passthrough)
            {
                var nameparent = parent.Name;
                if (parxpath != string.Empty)
                {
                   // Braces not followed by a count are literal in .NET regex, so this matches a
                   // "{...}" placeholder inside the name.
                   var namereg = new Regex(@"{([a-z]*[/.]*[_]*[A-Z]*[0-9]*)*}");

                   if (namereg.IsMatch(nameparent))
                   {
                       //we want the last number in the parx path
                       var reg = new Regex(@"[0-9]*$");
                       var parxpathmatch = reg.Match(parxpath);
                       var number = "0";
                       if (parxpathmatch.Success)
                           number = parxpathmatch.Groups[0].Value;

                       nameparent = namereg.Replace(nameparent, number, 1);
                   }
                }
                if (nameparent != string.Empty)
                    pathname = nameparent + "." + pathname;
                parent = parent.ParentNode;
                if (parent.ParentNode == null)
                    passthrough = false;
                i = parxpath.LastIndexOf('/');
                if (i != -1)
                    parxpath = parxpath.Remove(i);
            }
            return pathname;
        }

        // get the true node values only and not the child nodes
        private static string GetTrueNodeValue(XmlNode child, string name)
        {
            // Returns the InnerXml of the first direct child named name, without searching deeper
            // descendants. The result is empty when child is null or has no such child.
            var value = string.Empty;

            if (child != null)
            {
                foreach (XmlNode c in child.ChildNodes)
                {
                    if (c.Name == name)
                    {
                        value = c.InnerXml;
                        break;
                    }
                }
            }
            return value;
        }

        // pass in the xml node and return the value that matches the name (full or true)
        private static void LoadParmItemXMLValues(XmlNode child, ParmItem p, bool defload = false)
        {
            // Copies each known child element into the item's matching property. Un, Ph and Pr are
            // read through XmlParsing.CheckedLinkValue. p.Usage must already be set, because the
            // Ph and Pr cases depend on it. With defload, St and At are also stored as the .def
            // defaults that WriteParameters compares against.
            var keepst = false;
            var keepat = false;

            if (child != null)
            {
                foreach (XmlNode c in child.ChildNodes)
                {
                    switch (c.Name)
                    {
                        case "Val":
                            p.Val = c.InnerText;
                            break;
                        case "Lr":
                            p.Lr = c.InnerText;
                            break;
                        case "Un":
                            p.Un = XmlParsing.CheckedLinkValue(child, c.InnerText, "Val");
                            // A unit containing "^." is taken as a link, and WriteUn false makes
                            // WriteParameters leave that Un element untouched.
                            if (c.InnerText.Contains("^."))
                            {
                                p.WriteUn = false;
                            }
                            break;
                        case "Ph":
                            p.Ph = XmlParsing.CheckedLinkValue(child, c.InnerText, "Val");
                            if (p.Usage == "Import" || c.InnerText.Contains("^."))
                            {
                                p.LinkXPath = XmlParsing.GetLinkedXPath(p.ParXPath, c.InnerXml, '/');
                            }
                            break;
                        case "Dr":
                            p.Dr = c.InnerText;
                            break;
                        case "St":
                            p.St = c.InnerText;
                            if (defload)
                                p.DefSt = c.InnerText;
                            keepst = true;
                            break;
                        case "At":
                            p.At = c.InnerText;
                            if (defload)
                                p.DefAt = c.InnerText;
                            keepat = true;
                            break;
                        case "Rn":
                            p.Rn = c.InnerText;
                            break;
                        case "Pr":
                            p.Pr = XmlParsing.CheckedLinkValue(child, c.InnerText, "Val");
                            if (p.Usage != "Import")
                            {
                                p.LinkXPath = XmlParsing.GetLinkedXPath(p.ParXPath, c.InnerXml, '/');
                            }
                            break;
                        case "Er":
                            p.Er = c.InnerText;
                            break;
                    }
                }
                // St and At are cleared when the node lacks them, so values from an earlier load
                // do not remain. When child is null, nothing is changed, including St and At.
                if (!keepst) p.St = string.Empty;
                if (!keepat) p.At = string.Empty;
            }
        }

        private static string ReplaceUnicode(string line)
        {
            var changed = line;
            while (changed.Contains(@"\u"))
            {
                var index = changed.IndexOf(@"\u");
                var replace = changed.Substring(index, 6);
                var convert = (char)(Convert.ToInt32(replace.Replace(@"\u", string.Empty), 16));
                changed = changed.Replace(replace, convert.ToString());
            }
            return changed;
        }

        /// <summary>
        /// Fixes paths, runs the tree-building steps, then rewrites every existing .par file that
        /// holds items. Progress moves from the midpoint of the range by half a step per item. With
        /// 50 to 90 and 20 items, increaseby is 40/40 = 1 and the start is 70, so the twentieth
        /// item reports 90.
        /// </summary>
        public void WriteParameters(List<ParmItem> items, DirectoryInfo di = null, BackgroundWorker importworker = null,
            int startvalue = 50, int endvalue = 90)
        {
            var differencevalue = Convert.ToDecimal(endvalue - startvalue);
            var increaseby = default(decimal);
            if (items.Count > 0)
                increaseby = Convert.ToDecimal(differencevalue) / Convert.ToDecimal((items.Count * 2));
            var startingvalue = default(decimal);
            if ((startvalue + endvalue) != 0)
                startingvalue = ((endvalue + startvalue) / 2);

            // Paths are fixed first, so the steps that follow and the grouping of items by file
            // use paths inside di.
            FixParDefPaths(items, di);

            CreateAllParmTreeNodes(items, importworker, startvalue, endvalue);

            // first go through and delete any par nodes if desired.
            DeleteParNodes(di);

            // create the unused tree nodes
            CreateAllUnusedTreeNodes(di);

            // if there are columns that don't have a parameter.
            CreateEmptyParmTreeItems(di);

            VerifyResultItems(di);

            // now create the par files one at time.
            var fileswritten = items.Where(d => d != null).Select(d => d.ParPath).Distinct();

            foreach (var file in fileswritten)
            {
                // Files missing on disk are skipped, and so is any path containing "UnitService";
                // that file is written by WriteUnitTypes.
                if (File.Exists(file) && !file.Contains("UnitService"))
                {
                    var xmldoc = new XmlDocument();
                    var uri = file;

                    // The file is opened read-only and fully loaded inside this block. The stream
                    // is closed before the StreamWriter below reopens the same path for writing.
                    using (var parfilestream = new FileStream(uri, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        var itemstouse = items.Where(d => d != null && d.ParPath == uri);

                        var xtr = new XmlTextReader(uri, parfilestream);
                        xmldoc.Load(xtr);
                        foreach (var parmItem in itemstouse)
                        {
                            // ParXPath is evaluated from the document root. An item whose node is
                            // missing is left unwritten but still advances the progress.
                            var childnode = xmldoc.SelectSingleNode(parmItem.ParXPath);
                            if (childnode != null)
                            {

                                foreach (XmlNode c in childnode.ChildNodes)
                                {
                                    switch (c.Name)
                                    {
                                        case "Val":
                                            // Val is always written for non-Import items, and for
                                            // Import items only when At contains "VAR". InnerXml
                                            // parses the value as markup, so text that is not
                                            // well-formed throws an XmlException.
                                            if ((parmItem.Usage == "Import" && parmItem.At.Contains("VAR")) || parmItem.Usage != "Import")
                                                c.InnerXml = parmItem.Val;
                                            break;
                                        case "Un":
                                            // don't write the child value
                                            if (parmItem.WriteUn)
                                                c.InnerXml = parmItem.Un;
                                            break;
                                        case "Dr":
                                            // An empty Dr, or one already holding an instance
                                            // marker such as I01, is written as it is. Otherwise
                                            // slashes become dots and ".<i0>" is inserted after
                                            // the first segment, for example "Meter/Flow" becomes
                                            // "Meter.<i0>.Flow". The item's own Dr property is
                                            // updated as well.
                                            var i0 = PathParsing.GetI0FromPath(parmItem.ParPath);
                                            if (parmItem.Dr == null)
                                                parmItem.Dr = string.Empty;

                                            if (Regex.IsMatch(parmItem.Dr, @"(I[0-9][0-9])") || parmItem.Dr == string.Empty)
                                            {
                                                c.InnerXml = parmItem.Dr;
                                            }
                                            else
                                            {
                                                var dr = parmItem.Dr.Replace("/", ".");
                                                var ind = dr.IndexOf('.');
                                                if (ind < 0)
                                                    ind = dr.Length;
                                                parmItem.Dr = dr.Insert(ind, "." + i0);
                                                c.InnerXml = parmItem.Dr;
                                            }
                                            break;
                                        case "St":
                                            c.InnerXml = parmItem.St;
                                            break;
                                        case "At":
                                            // At is written only when it differs from DefAt, the
                                            // value loaded from the .def file; otherwise the
                                            // element is emptied.
                                            if (parmItem.At != parmItem.DefAt)
                                            {
                                                c.InnerXml = parmItem.At;
                                            }
                                            else
                                            { 
                                                c.InnerXml = string.Empty;
                                            }
                                            break;
                                    }
                                }

                            }
                            // Runs once for each item of the file, whether or not its node was
                            // found.
                            Utils.Utils.ExpandEmptyElements(xmldoc.DocumentElement);
                            if (importworker != null)
                            {
                                startingvalue = startingvalue + increaseby;
                                importworker.ReportProgress(Convert.ToInt32(startingvalue), string.Empty);
                            }
                        }
                    }

                    try
                    {
                        // A failure here is logged, and the document is still saved below.
                        AddEndOfLineCharacters(uri);
                    }
                    catch (Exception e)
                    {
                        Utils.Utils.WriteException(e, "");
                    }

                    // save file
                    using (TextWriter stw = new StreamWriter(uri, false, UpperCaseUTF8Encoding.UpperCaseUTF8))
                    {
                        // The StreamWriter was opened without append, so the whole file is
                        // replaced by the document, written with the UpperCaseUTF8 encoding.
                        xmldoc.Save(stw);
                    }
                }
            }
        }

        /// <summary>
        /// For each unit type, updates or adds its class in UnitService.par under
        /// di\Unitservice\I01. In DUnit_s, an entry holds phyClass/Val and phyUnit/Val; in DUnits,
        /// an element named after the class holds Val. The file is then saved over itself.
        /// foundclass carries over from the DUnit_s pass, so a class found there is not added to
        /// DUnits.
        /// </summary>
        public void WriteUnitTypes(List<UnitTypes> unittypes, DirectoryInfo di, List<string> orderofnodes)
        {
            // update the UnitTypes
            var xmldoc = new XmlDocument();
            xmldoc.Load(di.FullName + "\\Unitservice\\I01\\UnitService.par");

            foreach (var ut in unittypes)
            {
                var foundclass = false;
                var nodewriter = xmldoc.CreateNavigator();
                // MoveNext is needed before Current refers to the first match.
                var nav2 = nodewriter.Select("//UnitService/DUnit_s");
                nav2.MoveNext();
                if (nav2.Current != null && nav2.Current.Name == "DUnit_s")
                {
                    var iter2 = nav2.Current.SelectChildren(XPathNodeType.Element);
                    // Reading Count does not move iter2, so MoveNext walks the children from the
                    // first one.
                    for (var i = 0; i < iter2.Count; i++)
                    {
                        iter2.MoveNext();
                        if (iter2.Current != null)
                        {
                            var iter3 = iter2.Current.Select("phyClass/Val");
                            iter3.MoveNext();
                            if (iter3.Current != null)
                            {
                                var iter3current = iter3.Current.InnerXml;

                                var iter4 = iter2.Current.Select("phyUnit/Val");
                                iter4.MoveNext();

                                if (iter3current == ut.Class)
                                {
                                    foundclass = true;
                                    if (iter4.Current != null) iter4.Current.InnerXml = ut.DefaultUnit;
                                    break;
                                }
                            }
                        }
                    }
                    if (foundclass == false)
                    {
                        // The new entry is named from the current child count plus one; with three
                        // entries, it is "DUnit_4". Whichever branch of GetPreviousXMLNode is
                        // taken, the element is appended last under DUnit_s.
                        var xmlelement = iter2.Count + 1;
                        var element = xmldoc.CreateElement("DUnit_" + xmlelement.ToString());
                        var phyClass = xmldoc.CreateElement("phyClass");
                        var val = xmldoc.CreateElement("Val");
                        val.InnerText = ut.Class;
                        phyClass.AppendChild(val);

                        var phyUnit = xmldoc.CreateElement("phyUnit");
                        var phyValue = xmldoc.CreateElement("Val");
                        phyValue.InnerText = ut.DefaultUnit;
                        phyUnit.AppendChild(phyValue);

                        element.AppendChild(phyClass);
                        element.AppendChild(phyUnit);

                        var newnode = xmldoc.SelectSingleNode("//UnitService/DUnit_s");
                        if (GetPreviousXMLNode(xmldoc, ut.Class, orderofnodes) != null)
                        {
                            if (newnode != null) newnode.AppendChild(element);
                        }
                        else
                        {
                            if (newnode != null) newnode.AppendChild(element);
                        }
                    }
                }
                nav2 = nodewriter.Select("//UnitService/DUnits");
                nav2.MoveNext();
                if (nav2.Current != null && nav2.Current.Name == "DUnits")
                {
                    var iter2 = nav2.Current.SelectChildren(XPathNodeType.Element);
                    for (var i = 0; i < iter2.Count; i++)
                    {
                        iter2.MoveNext();
                        if (iter2.Current != null && iter2.Current.Name == ut.Class)
                        {
                            foundclass = true;
                            // InnerXml is replaced with a single Val, which drops any other
                            // children of the class element.
                            iter2.Current.InnerXml = "<Val>" + ut.DefaultUnit + "</Val>";
                            break;
                        }
                    }
                    if (foundclass == false)
                    {
                        var unitelement = xmldoc.CreateElement(ut.Class);
                        var unitval = xmldoc.CreateElement("Val");
                        unitval.InnerText = ut.DefaultUnit;
                        unitelement.AppendChild(unitval);
                        var newnode = xmldoc.SelectSingleNode("//UnitService/DUnits");

                        if (GetPreviousXMLNode(xmldoc, ut.Class, orderofnodes) != null)
                        {
                            if (newnode != null) newnode.AppendChild(unitelement);
                        }
                        else
                        {
                            if (newnode != null) newnode.AppendChild(unitelement);
                        }
                    }
                }
            }

            using (TextWriter stw = new StreamWriter(di.FullName + "\\Unitservice\\I01\\UnitService.par", false,
                UpperCaseUTF8Encoding.UpperCaseUTF8))
            {
                xmldoc.Save(stw);
            }
        }

        /// <summary>
        /// Creates tempParZip.zip in the configuration folder returned for an empty meter name.
        /// Only files lying directly in zipfolder are added; subfolders are not.
        /// </summary>
        public void ZipParFiles(string zipfolder)
        {
            var zipfile = new C1ZipFile();

            zipfile.Create(Utils.Utils.GetDevicesMeterConfigurationFolder("") + "\\tempParZip.zip");

            foreach (var s in Directory.GetFiles(zipfolder))
            {
                zipfile.Entries.Add(s);
            }
            zipfile.Close();
        }

        #region Other Functions
        /// <summary>
        /// Builds a tag from the item's tag name plus "$Val" carrying its value, and paints the
        /// item with the changed brush.
        /// </summary>
        private static TagNameValue AddToItemsChanged(ParmItem p)
        {
            var newtag = new TagNameValue(Utils.Utils.ConvertParNameToTagName(p.ParXPath, p.ParPath) + "$Val", p.Val);
            p.FontColor = Utils.Utils.changedBrush;
            return newtag;
        }

        // for the collection editor to generate new xpaths
        private static string GetNewXPath(string xpath, string innerxml, int numberoflevels)
        {
            // Drops the last numberoflevels segments of xpath, then appends innerxml with dots
            // turned into slashes. For example, "A/B/C" with "x.y" and 1 gives "A/B/x/y". If there
            // are more levels than slashes, LastIndexOf returns -1 and Substring throws.
            for (var i = 0; i < numberoflevels; i++)
            {
                var level = xpath.Substring(xpath.LastIndexOf("/"));
                xpath = xpath.Substring(0, xpath.Length - level.Length);
            }
            return xpath + "/" + innerxml.Replace(".", "/");
        }
        #endregion
    }
}
