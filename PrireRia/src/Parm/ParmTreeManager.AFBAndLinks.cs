/*
 * Copies an AFB XML stream from an XmlTextReader to an XmlTextWriter, reshaping it along the way.
 * Elements carrying Type or Usage attributes are rewritten: enum definitions are dropped, arrays
 * are expanded into numbered copies, choices keep only their first child, parameters are
 * re-emitted as Val/Un/At/St children, and "Taste" subtrees are skipped. Other methods check and
 * repair DR links against the shared ResultItems, EventMessages and EventSignals collections,
 * propagating bad-link and changed flags up the ParmTreeItem parent chain. Further helpers remove
 * live values by path and instance, build unit lists from the lazily loaded unit document, and
 * look up linked parameters and results.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;

using PrireRia.Meters;
using PrireRia.Utils;

namespace PrireRia.Parm
{
    public partial class ParmTreeManager
    {
        #region AFB Manipulation
        /// <summary>
        /// Walks the reader node by node and writes the reshaped output. With onenoderead set, the
        /// first non-whitespace node's name becomes a stop name, and the loop breaks on that name's
        /// end element without writing it, so the caller must close it. Text, CDATA and whitespace
        /// nodes match no case and are not written; element values reach the output only through
        /// the ParmItem writers.
        /// </summary>
        private void ReadWriteAFB(XmlTextWriter writer, XmlTextReader reader, bool onenoderead = false)
        {
            try
            {
                string stopremovalnode = string.Empty;
                while (reader.Read())
                {                    
                    if (onenoderead && reader.NodeType != XmlNodeType.Whitespace)
                    {   
                        onenoderead = false;
                        stopremovalnode = reader.Name;
                    }
                    if( stopremovalnode != string.Empty && reader.NodeType == XmlNodeType.EndElement && reader.Name == stopremovalnode)
                    {
                        break;
                    }

                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            // A true result marks a "Taste" element, so everything up to the first
                            // end element with the same name is read and discarded, and no start
                            // or end tag is written for it.
                            if (ReadWriteAFBElements(writer, reader))
                            {
                                var removenode = reader.Name;
                                while( reader.Read())
                                {
                                    if (reader.Name == removenode && reader.NodeType == XmlNodeType.EndElement)
                                    { 
                                        break;
                                    }
                                }
                            }
                            break;
                        case XmlNodeType.EndElement:
                            // This closes whichever element the writer has open, so it relies on
                            // every written start tag that was not closed at once still being open
                            // in the same nesting order.
                            writer.WriteEndElement();
                            break;
                        case XmlNodeType.XmlDeclaration:
                            writer.WriteStartDocument();
                            break;
                        case XmlNodeType.Comment:
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                Utils.Utils.WriteException(e);
            }
        }

        /// <summary>
        /// Decides how one start element is written and returns true only for Usage "Taste". Type
        /// and Usage are tested separately, so both switches can act on the same element. Several
        /// branches consume the element's content from the reader, which leaves the reader on its
        /// end element for the outer loop to step past.
        /// </summary>
        private bool ReadWriteAFBElements(XmlTextWriter writer, XmlTextReader reader, int currentindex = -1)
        {
            bool notexportupdateable = false;
            if (reader.HasAttributes)
            {
                bool donotadd = false;
                bool noendelement = false;
                string afbtype = reader["Type"];
                string usage = reader["Usage"];
                string template = reader["Template"];
                string stopappend = string.Empty;
                string choiceoffname = string.Empty;
                ParmItem p = new ParmItem();
                if (afbtype != null)
                {
                    switch (afbtype)
                    {                                
                        case "EnumDef":
                            // Enum definitions are consumed and produce no output at all.
                            ReadToEndElement(reader, reader.Name);
                            donotadd = true;
                            break;
                        case "Array":
                            // Convert.ToInt32 turns a missing attribute into 0, so an array
                            // without minOccurs is treated as empty.
                            int maxarraycount = Convert.ToInt32(reader["minOccurs"]);
                            int currentarraycount = Convert.ToInt32(reader["MinIndex"]);
                            int maxindex = Convert.ToInt32(reader["MaxIndex"]);
                            // A zero-count array is consumed here, then falls through to the
                            // generic branch below, where noendelement makes it an empty element.
                            if (maxarraycount == 0)
                            {
                                ReadToEndElement(reader, reader.Name);
                            }
                            else
                            {
                                // ReadArrayNodes consumes the whole array subtree into a template
                                // tree, which is then written once per index. For example,
                                // minOccurs 3 with MinIndex 1 runs ctr over 1, 2 and 3, producing
                                // three copies inside a single wrapper element.
                                ParmTreeItem parmroottreeitem = ReadArrayNodes(reader);
                                writer.WriteStartElement(parmroottreeitem.Name);                       
                                for (int ctr = currentarraycount; ctr < maxarraycount + currentarraycount; ctr++)
                                {
                                    WriteParmTreeItem(writer, parmroottreeitem, ctr, true);
                                }
                                writer.WriteEndElement();
                                donotadd = true;
                            }
                            noendelement = true;
                            break;
                        case "Choice":
                            // ReadToChoiceEndElement writes the choice and its first child itself,
                            // so donotadd stops anything further from being written here.
                            choiceoffname = ReadToChoiceEndElement(writer, reader, reader.Name);
                            donotadd = true;
                            break;
                        case "ArrayOfChoices":
                            // Arrays of choices are consumed and, through noendelement, are
                            // written as an empty element.
                            ReadToEndElement(reader, reader.Name);
                            noendelement = true;
                            break;
                        default:
                            break;
                    }
                }
                if (usage != null)
                {
                    switch (usage)
                    {
                        case "Param":
                            // ReadParmItem consumes the element up to its end tag and collects its
                            // Val, Un, St and At children; the three usages differ only in how
                            // they are written below.
                            p = ReadParmItem(reader, reader.Name);
                            break;
                        case "Import":
                            p = ReadParmItem(reader, reader.Name);
                            break;
                        case "Livevalue":
                            p = ReadParmItem(reader, reader.Name);
                            break;
                        case "Taste":
                            // Skipping a Taste element relies on the outer loop, which uses the
                            // returned flag.
                            notexportupdateable = true;
                            donotadd = true;
                            break;
                        default:
                            break;
                    }
                }

                if( donotadd == false)
                {                    
                    if (afbtype == "Choice")
                    {
                        WriteChoiceItem(writer, reader.Name, choiceoffname);
                    }
                    else if (usage == "Param" || usage == "Import")
                    {                        
                        WriteParmItem(writer, p);
                    }
                    else if (usage == "Livevalue")
                    {
                        WriteLivevalue(writer, p);
                    }
                    else
                    {
                        // Generic copy of the start tag. It is closed immediately if the element
                        // is empty or its content was already consumed; otherwise the matching
                        // EndElement node in ReadWriteAFB closes it.
                        writer.WriteStartElement(reader.Name);
                        if (noendelement || reader.IsEmptyElement)
                        {
                            writer.WriteEndElement();
                        }
                    }
                }
            }
            else
            {
                // Elements without attributes are copied the same way, keeping their children for
                // the outer loop to process.
                writer.WriteStartElement(reader.Name);
                if (reader.IsEmptyElement)
                {
                    writer.WriteEndElement();
                }
            }
            return notexportupdateable;  
        }

        /// <summary>
        /// Builds a template tree from the array element under the reader. Children with Usage
        /// "Param" or "Livevalue" become ParmItems, and any other child element, including one with
        /// Usage "Import", becomes a nested ParmTreeItem built recursively. Reading stops at the
        /// end element named like this node, leaving the reader there.
        /// </summary>
        private ParmTreeItem ReadArrayNodes(XmlTextReader reader)
        {           
            ParmTreeItem parroottreeitem = new ParmTreeItem();
            parroottreeitem.Name = reader.Name;
            bool foundendnode = false;
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:                        
                        var usage = reader["Usage"];
                        if (usage == "Param")
                        {
                            // Usage is set after ReadParmItem because that method reads only the
                            // element's children, not this attribute.
                            var param = ReadParmItem(reader, reader.Name);
                            param.Usage = usage;
                            parroottreeitem.ParmItems.Add(param);
                        }
                        else if (usage != null && usage == "Livevalue")
                        {
                            var parentparam = ReadParmItem(reader, reader.Name);
                            parentparam.Usage = usage;
                            parroottreeitem.ParmItems.Add(parentparam);
                        }
                        else
                        {
                            ParmTreeItem parchildtreeitem = ReadArrayNodes(reader);
                            parroottreeitem.Children.Add(parchildtreeitem);                            
                        }
                        break;                    
                    case XmlNodeType.EndElement:
                        if (reader.Name == parroottreeitem.Name)
                        {
                            foundendnode = true;
                        }
                        break;
                }
                if( foundendnode)
                {
                    break;
                }
            }
            return parroottreeitem;
        }
        
        /// <summary>
        /// Rebuilds BadDRItems in two passes and returns it, including items collected before any
        /// exception. The first pass unlinks every item whose Dr contains both the changed AFB's
        /// name and the IO string of its module. The second pass checks each remaining Import link,
        /// and each Param link whose At contains "REF", against result and event path names.
        /// Unlinking empties Dr, so an item cleared in the first pass is not examined or added
        /// again in the second.
        /// </summary>
        public List<ParmItem> VerifyValidInputs(List<AFBFile> afbschanged)
        {
            BadDRItems = new List<ParmItem>();
            try
            {
                if( afbschanged != null)
                {
                    foreach (AFBFile afb in afbschanged)
                    {
                        foreach (DictionaryEntry de in Listofparmitems)
                        {
                            ParmItem pi = de.Value as ParmItem;
                            if (pi != null)
                            {
                                string IO = PathParsing.GetI0String(afb.Module);
                                if (pi.Dr.Contains(afb.Name) && pi.Dr.Contains(IO))
                                {
                                    BadDRItems.Add(pi);
                                    pi.Dr = string.Empty;
                                    pi.FontColor = Utils.Utils.removedDRBrush;
                                    UpdateParmTreeBadDRLink(pi);
                                }
                            }
                        }
                    }
                }
                foreach (DictionaryEntry de in Listofparmitems)                
                {
                    ParmItem pi = de.Value as ParmItem;
                    if (pi != null)
                    {
                        // Only items with a non-empty Dr are checked: Import items of any kind,
                        // and Param items only when At contains "REF".
                        if (((pi.Usage == "Import" && pi.Dr != string.Empty)) ||
                            (pi.Dr != string.Empty && (pi.Usage == "Param" && pi.At.Contains("REF"))))
                        {
                            // The found flag is threaded through the calls, so the event lists are
                            // searched only when no result item matched.
                            bool found = CheckResultItems(pi, ResultItems);
                            found = CheckEventItems(pi, EventMessages, found);
                            found = CheckEventItems(pi, EventSignals, found);
                            if (!found)
                            {
                                BadDRItems.Add(pi);
                                pi.Dr = string.Empty;
                                pi.FontColor = Utils.Utils.removedDRBrush;
                                UpdateParmTreeBadDRLink(pi);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Utils.Utils.WriteException(e);
            }
            return BadDRItems;
        }

        /// <summary>
        /// Marks the item as a bad link and adds one to BadParmItems on its parent and on every
        /// ancestor up to the root. The item must have a non-null Parent. UpdateGoodParmItemChanged
        /// subtracts along the same chain, so the counts stay balanced only when the two calls are
        /// paired for each item.
        /// </summary>
        public void UpdateParmTreeBadDRLink(ParmItem parmitem)
        {
            parmitem.BadLink = true;
            ParmTreeItem pti = parmitem.Parent;
            pti.BadParmItems++;
            while (pti.Parent != null)
            {
                pti = pti.Parent;
                pti.BadParmItems++;
            }
        }

        /// <summary>
        /// Accepts either a ParmItem or a ParmTreeItem and applies status to ParmItemChanged on the
        /// owning tree node and on all its ancestors. For a ParmItem, Changed is set to true
        /// whatever status is given; an object of any other type changes nothing.
        /// </summary>
        public void UpdateParmItemChanged( object parmitem, bool status = true)
        {
            ParmTreeItem pti = null;
            ParmItem pi = parmitem as ParmItem;            
            if (pi != null)
            {
                pi.Changed = true;
                pti = pi.Parent;
                pti.ParmItemChanged = status;
            }
            else
            {
                ParmTreeItem parmtreeitem = parmitem as ParmTreeItem;
                if (parmtreeitem != null)
                {
                    parmtreeitem.ParmItemChanged = status;
                    pti = parmtreeitem;
                }
            }
            if (pti != null)
            {            
                while (pti.Parent != null)
                {
                    pti = pti.Parent;
                    pti.ParmItemChanged = status;
                }
            }
        }

        /// <summary>
        /// Reverses UpdateParmTreeBadDRLink for an item whose link is good again, decrementing
        /// BadParmItems up the chain and marking each node on the way as changed.
        /// </summary>
        public void UpdateGoodParmItemChanged( ParmItem parmitem)
        {
            parmitem.BadLink = false;
            parmitem.Changed = true;
            ParmTreeItem pti = parmitem.Parent;
            pti.ParmItemChanged = true;
            pti.BadParmItems--;
            while (pti.Parent != null)
            {
                pti = pti.Parent;
                pti.ParmItemChanged = true;
                pti.BadParmItems--;
            }
        }

        /// <summary>
        /// Returns the incoming flag unchanged when it is already true; otherwise it reports
        /// whether any event's PathName equals the item's Dr exactly.
        /// </summary>
        private bool CheckEventItems(ParmItem pi,IList<EventItem> eventitems, bool found)
        {
            bool foundresult = found;
            if (foundresult == false)
            {
                foreach (EventItem ei in eventitems)
                {
                    if (pi.Dr == ei.PathName)
                    {
                        foundresult = true;
                        break;
                    }
                }
            }
            return foundresult;
        }

        /// <summary>
        /// Matches on each ResultItem's PathName rather than on the dictionary key, so every entry
        /// is scanned.
        /// </summary>
        private bool CheckResultItems(ParmItem pi, IDictionary<string, ResultItem> resultitems)
        {
            bool foundresult = false;
            foreach (KeyValuePair<string, ResultItem> kvpair in resultitems)
            {
                if (pi.Dr == kvpair.Value.PathName)
                {
                    foundresult = true;
                    break;
                }
            }
            return foundresult;
        }

        /// <summary>
        /// Live values are written with only an optional Un child; Val is never emitted for them.
        /// </summary>
        private void WriteLivevalue(XmlTextWriter writer, ParmItem parm)
        {
            try
            {
                writer.WriteStartElement(parm.Name);
                if (parm.Un != string.Empty)
                {
                    writer.WriteStartElement("Un");
                    writer.WriteValue(parm.Un);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            catch (Exception e)
            {
                Utils.Utils.WriteException(e);
            }
        }

        /// <summary>
        /// Writes the choice element with one empty child named after the selected option.
        /// </summary>
        private void WriteChoiceItem(XmlTextWriter writer, string name, string choiceoffname)
        {
            try
            {
                writer.WriteStartElement(name);
                writer.WriteStartElement(choiceoffname);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            catch (Exception e)
            {
                Utils.Utils.WriteException(e);
            }
        }

        /// <summary>
        /// Writes one copy of an array template for the given index. When topnode is true, the
        /// wrapper is skipped because the caller has already opened it. Names are changed in place
        /// on the shared template: the first pass turns "_x" into "_1", and on the next index the
        /// second Replace turns "_1" into "_2". This is why the loop in ReadWriteAFBElements must
        /// advance by one each time.
        /// </summary>
        private void WriteParmTreeItem(XmlTextWriter writer, ParmTreeItem parm, int index, bool topnode)
        {
            if (!topnode)
            {
                writer.WriteStartElement(parm.Name);
            }
            foreach (ParmTreeItem pti in parm.Children)
            {
                pti.Name = pti.Name.Replace("_x", "_" + index.ToString()).Replace("_" + (index - 1).ToString(), "_" + index.ToString());
                WriteParmTreeItem(writer, pti, index, false);
            }
            foreach (ParmItem pi in parm.ParmItems)
            {
                pi.Name = pi.Name.Replace("_x", "_" + index.ToString()).Replace("_" + (index - 1).ToString(), "_" + index.ToString());
                WriteParmItem(writer, pi);
            }
            if (!topnode)
            {
                writer.WriteEndElement();
            }
        }

        private void WriteParmItem(XmlTextWriter writer, ParmItem parm)
        {
            try
            {
                writer.WriteStartElement(parm.Name);
                // Val is written for every usage except Livevalue and Import, and for Import only
                // when At contains "VAR".
                if( (parm.Usage != "Livevalue" && parm.Usage != "Import" ) ||
                    ( parm.Usage == "Import" && parm.At.Contains("VAR")))
                {
                    WriteXMLNode(writer, "Val", parm.Val);
                }
                if (parm.Un != string.Empty && parm.Usage != "Import")
                {
                    WriteXMLNode(writer, "Un", parm.Un);
                }
                // Any At value containing "REF" is reduced to the literal "REF"; other At values
                // are not written.
                if (parm.At != string.Empty && parm.At.Contains("REF"))
                {
                    WriteXMLNode(writer, "At", "REF");
                }
                if (parm.St != string.Empty)
                {
                    WriteXMLNode(writer, "St", parm.St);
                }
                writer.WriteEndElement();
            }
            catch (Exception e)
            {
                Utils.Utils.WriteException(e);
            }
        }

        /// <summary>
        /// WriteValue escapes the string as element text.
        /// </summary>
        private void WriteXMLNode(XmlTextWriter writer, string nodename, string nodevalue)
        {
            writer.WriteStartElement(nodename);
            writer.WriteValue(nodevalue);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads a parameter element's children, starting on its start tag and stopping on its
        /// matching end tag, which is where the reader is left. For Val, Un, St and At start tags,
        /// the next node (normally the text) supplies the value. The text node has an empty Name
        /// and so falls to the default case. St and At are also kept in DefSt and DefAt. An empty
        /// element skips the loop and yields an item with only its Name set.
        /// </summary>
        private ParmItem ReadParmItem(XmlTextReader reader, string startnode)
        {            
            ParmItem param = new ParmItem();
            try
            {
                param.Name = startnode;
                string typestr = string.Empty;
                if( reader.HasAttributes && reader["Type"] != null )
                {
                    typestr = reader["Type"];
                }

                bool isempty = reader.IsEmptyElement;
                while (!isempty && !(reader.NodeType == XmlNodeType.EndElement && reader.Name == startnode))
                {
                    reader.Read();
                    switch (reader.Name)
                    {
                        case "Val":
                            if (reader.NodeType == XmlNodeType.EndElement)
                                break;
                            reader.Read();
                            param.Val = reader.Value;
                            break;
                        case "Un":
                            if (reader.NodeType == XmlNodeType.EndElement)
                                break;
                            reader.Read();
                            param.Un = reader.Value;
                            break;
                        case "St":
                            if (reader.NodeType == XmlNodeType.EndElement)
                                break;
                            reader.Read();
                            param.DefSt = reader.Value;
                            param.St = reader.Value;
                            break;
                        case "At":
                            if (reader.NodeType == XmlNodeType.EndElement)
                                break;
                            reader.Read();
                            param.DefAt = reader.Value;
                            param.At = reader.Value;
                            break;                        
                        default:
                            break;
                    }

                }
                // A CounterVal parameter with no value read from the XML gets "0".
                if (param.Val == String.Empty && typestr == "CounterVal")
                {
                    param.Val = "0";
                }
            }         
            catch (Exception e)
            {
                Utils.Utils.WriteException(e);
            }
            return param;
        }

        /// <summary>
        /// Advances the reader to the end element named startnode. For an empty element, the reader
        /// stays on the start tag, since there is no end node.
        /// </summary>
        private void ReadToEndElement(XmlTextReader reader, string startnode)
        {
            try
            {
                bool isempty = reader.IsEmptyElement;
                while (!isempty && !(reader.NodeType == XmlNodeType.EndElement && reader.Name == startnode))
                {
                    reader.Read();
                }
            }
            catch (Exception e)
            {
                Utils.Utils.WriteException(e);
            }
        }

        /// <summary>
        /// Opens the choice element, then copies its first child through ReadWriteAFB in one-node
        /// mode. The first WriteEndElement closes that child, since one-node mode stops before
        /// writing it. The remaining options are then read without output up to the choice's end
        /// tag, and the last WriteEndElement closes the choice.
        /// </summary>
        private string ReadToChoiceEndElement(XmlTextWriter writer, XmlTextReader reader, string startnode)         
        {
            string choiceoffname = string.Empty;
            try
            {
                writer.WriteStartElement(reader.Name);
                ReadWriteAFB(writer, reader, true);
                writer.WriteEndElement();
                while(!( reader.NodeType == XmlNodeType.EndElement && reader.Name == startnode))
                {
                    reader.Read();
                }
                writer.WriteEndElement();          
            }
            catch (Exception e)
            {
                Utils.Utils.WriteException(e);
            }
            return choiceoffname;
        }
        #endregion

        /// <summary>
        /// Removes the live values tied to the node at xpath, or lying under parxpath, for instance
        /// io, from the result, message and signal collections in turn.
        /// </summary>
        public void RemoveLiveValues( string parxpath, string xpath, string io)
        {
            try
            {
                RemoveResultItems(parxpath, xpath, io);
                RemoveEventMessages(parxpath, xpath, io);
                RemoveEventSignal(parxpath, xpath, io);
            }
            catch (Exception e)
            {
                Utils.Utils.WriteException(e);
            }            
        }

        /// <summary>
        /// Keys are collected first and removed afterwards, because a Dictionary cannot be changed
        /// while it is being enumerated. Keys are rebuilt as io + "." + ParXPath, for example
        /// "I01.A/B"; entries stored under another key are skipped by the ContainsKey check. The
        /// parxpath + "/" test matches descendants but not the node itself.
        /// </summary>
        private void RemoveResultItems( string parxpath, string xpath, string io = "I01")
        {
            try
            {
                List<string> dellist = new List<string>();
                foreach (ResultItem lv in ResultItems.Values)
                {
                    if (lv.XPath == xpath)
                    {
                        dellist.Add(io + "." + lv.ParXPath);
                    }
                    else if (lv.ParXPath.Contains(parxpath + "/") && lv.Instance == io)
                    {
                        dellist.Add(io + "." + lv.ParXPath);
                    }
                }
                foreach (string key in dellist)
                {
                    if (ResultItems.ContainsKey(key))
                    {
                        ResultItems.Remove(key);
                    }
                }
            }
            catch (Exception e)
            {
                Utils.Utils.WriteException(e);
            }
        }

        /// <summary>
        /// An event matches when its PathName contains the instance between dots (for example
        /// ".I01.") and either its XPath equals xpath or its ParXPath contains parxpath. Unlike
        /// result items, parxpath is matched as a plain substring with no trailing slash.
        /// </summary>
        private void RemoveEventMessages( string parxpath, string xpath, string io)
        {
            try
            {
                EventMessages.RemoveAll(delegate(EventItem lv)
                {
                    return ((lv.XPath == xpath && lv.PathName.Contains("." + io + ".")) || (lv.ParXPath.Contains(parxpath) && lv.PathName.Contains("." + io + ".")));
                });
            }
            catch(Exception e)
            {
                Utils.Utils.WriteException(e);
            }            
        }

        /// <summary>
        /// Counts only the direct members of Root whose XPath equals the given name; nested tree
        /// items are not examined.
        /// </summary>
        public int AFBCountByName( string afbname)
        {
            int count = 0;
            try
            {
                foreach (ParmTreeItem afbtreeitem in Root)
                {
                    if (afbtreeitem.XPath == afbname)
                    {
                        count++;
                    }
                }
            }
            catch (Exception e)
            {
                Utils.Utils.WriteException(e);
            }
            return count;
        }

        /// <summary>
        /// Because LoadUnitTypes adds an entry whose Value is "UnPhDefault" for any non-empty
        /// class, that value always validates for such a class.
        /// </summary>
        public bool ValidateUnit( string physicalunit, string unit)
        {
            bool found = false;
            UnitTypes ut = LoadUnitTypes(physicalunit);
            foreach( UnitType type in ut.Units)
            {
                if( type.Value ==  unit)
                {
                    found = true;
                    break;
                }
            }
            return found;
        }

        /// <summary>
        /// Loads the unit document and the default-unit table on first use. It then lists every
        /// unit of the physical class and puts a "UnPhDefault" entry first, named after the class's
        /// default unit with " (*)" appended. An empty or null class gives a UnitTypes with no
        /// units added.
        /// </summary>
        public UnitTypes LoadUnitTypes(string phclass)
        {
            UnitTypes ut = new UnitTypes() { Class = phclass };
            if (unitDoc == null)
            {
                LoadUnitNameTable();
            }
            if (!string.IsNullOrEmpty(phclass))
            {
                string path = "//PhyClasses/PhyClass[Key='" + phclass + "']/UnitList/UnEntry/Unit";
                foreach (XmlNode node in unitDoc.SelectNodes(path))
                {
                    UnitType unittype = new UnitType() { Value = node.InnerText, Name = LoadUnitName("//Units/Unit", node.InnerText) };
                    ut.Units.Add(unittype);
                }
                if (unitdefvalues == null)
                {
                    LoadDefUnits();
                }
                ut.DefaultUnit = unitdefvalues[phclass].ToString();
                UnitType defaulttype = new UnitType() { Name = LoadUnitName("//Units/Unit", ut.DefaultUnit) + " (*)", Value = "UnPhDefault" };
                ut.Units.Insert(0, defaulttype);
            }
            return ut;
        }

        /// <summary>
        /// Refreshes FullName for every message whose PathName contains pathname, resolving the
        /// name against the given parent node.
        /// </summary>
        public void UpdateEventMessagesFullName(ParmTreeItem parent, string pathname )
        {
            foreach( EventItem ei in EventMessages)
            {
                if( !string.IsNullOrEmpty(ei.PathName) && ei.PathName.Contains( pathname))
                {
                    ei.FullName = GetFullNameFromParmItem(parent, ei.Name);
                }
            }
        }

        /// <summary>
        /// Same matching rule as RemoveEventMessages, applied to EventSignals; since &amp;&amp;
        /// binds tighter than ||, the two conditions group the same way.
        /// </summary>
        private void RemoveEventSignal(string parxpath, string xpath, string io)
        {
            try
            {
                EventSignals.RemoveAll(delegate(EventItem lv)
                {
                    return (lv.XPath == xpath && lv.PathName.Contains("." + io + ".") || lv.ParXPath.Contains(parxpath) && lv.PathName.Contains("." + io + ".") );
                });
            }
            catch (Exception e)
            {
                Utils.Utils.WriteException(e);
            }
        }

        /// <summary>
        /// Adds the placeholder entry that heads each result list.
        /// </summary>
        private void CreateUnassignedResultItem(List<ResultItem> addtoresult)
        {
            ResultItem rslt = new ResultItem();
            rslt.Name = "Unassigned";
            rslt.FullName = "Unassigned";
            addtoresult.Add(rslt);            
        }

        /// <summary>
        /// Takes a comma-separated list of physical classes, for example "Pressure, Temperature",
        /// trims each one, and appends that class's results after the "Unassigned" entry.
        /// </summary>
        public List<ResultItem> GetResultListByRn(string physicalunits, bool registerdetails)
        {
            List<ResultItem> reallist = new List<ResultItem>();
            CreateUnassignedResultItem(reallist);
            string[] physiunits = physicalunits.Split(',');
            foreach (string ph in physiunits)
            {
                reallist.AddRange(GetResultsByPh(ph.Trim(), false, string.Empty, registerdetails));
            }

            return reallist;
        }

        /// <summary>
        /// Converts the link path into its tag-name key for instance io and returns the matching
        /// ParmItem, or null when the path is empty or the key is not found.
        /// </summary>
        public ParmItem GetLinkedParmItem(string linkxpath, string io = "I01")
        {
            ParmItem pi = null;
            if (linkxpath != string.Empty)
            {
                linkxpath = Utils.Utils.ConvertParNameToTagName(linkxpath, io);
                if (Listofparmitems.ContainsKey(linkxpath))
                {
                    pi = (ParmItem)Listofparmitems[linkxpath];
                }
            }
            return pi;
        }

        /// <summary>
        /// The linked parameter's Val is used as the physical class whose results are returned; if
        /// there is no linked item, the result is an empty list.
        /// </summary>
        public List<ResultItem> GetLinkedResults(string linkxpath, string io, bool reallist = false)
        {
            List<ResultItem> reallinkedlist = new List<ResultItem>();
            ParmItem parmitem = GetLinkedParmItem(linkxpath, io);
            if (parmitem != null)
            {
                reallinkedlist = GetResultsByPh(parmitem.Val, true, string.Empty, reallist);
            }
            return reallinkedlist;
        }
    }
}
