/*
 * Forms one node of the parameter tree. Child nodes live in Children, which is also what
 * enumerating the node yields; this node's ParmItem leaves live in ParmItems; alternative nodes
 * live in ChoiceItems. Name, DisplayName, Type, FontColor, RestartParm, BadParmItems and
 * ParmItemChanged raise PropertyChanged so bindings refresh, and a Type of "Choice" makes
 * RestartParm bold. EmptyParent is computed on each read and collapses a node that has nothing to
 * show. ParmItem's Val setter can rename a node through Name when the node's LrPar is "@" plus
 * that item's NodeName.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows;
using System.Collections.ObjectModel;
using PrireRia.Utils;

namespace PrireRia.Parm
{
    /// <summary>
    /// Main data structure for parameter tree
    /// </summary>
    public class ParmTreeItem : IEnumerable<Object>, INotifyPropertyChanged
    {
        /// <summary>
        /// constructor
        /// </summary>
        public ParmTreeItem()
        {
            // initialize the children collection
            Children = new ObservableCollection<Object>();
            // All three collections start empty and non-null. HasChildrenByParXPath,
            // HasParmItemByParXPath and EmptyParent read them without null checks.
            ParmItems = new ObservableCollection<ParmItem>();
            ChoiceItems = new ObservableCollection<ParmTreeItem>();

            // strings
            ChildName = string.Empty;
            // The Type setter upper-cases its value, so it needs a non-null string. Here an empty
            // Type leaves restartparm at Normal and raises a "Type" notice.
            Type = string.Empty;
            // The DefPath and ParPath setters call Replace, so null would throw; they start empty.
            DefPath = string.Empty;
            ParPath = string.Empty;
            ParXPath = string.Empty;
            Lr = string.Empty;
            LrPar = string.Empty;
            LrParRef = string.Empty;
            DefaultValue = string.Empty;

            // classes
            Parent = null;

            //bools
            IsParmItem = false;
            TemplateParent = false;

            //strings
            ArayName = string.Empty;

            //format
            FontColor = Utils.Utils.defaultBrush;
            // This reassignment goes through the RestartParm setter and raises a "RestartParm"
            // notice; the value is already Normal from the Type setter.
            RestartParm = FontWeights.Normal;

            //ints
            this.SecurityType = string.Empty;
            NumModedParmItems = 0;
            Users = new List<ParmSuperUser>();
            Enabled = false;
            // Occurrence and index bounds start at 1.
            MinOccurence = 1;
            MaxIndex = 1;
            MinIndex = 1;
            // Goes through the notifying setter, so the error count starts at 0 with a
            // "BadParmItems" notice.
            BadParmItems = 0;

            //bools
            ParmItemChanged = false;
        }
        /// <summary>
        /// ParmItems ObservableCollection
        /// </summary>
        public ObservableCollection<Object> Children { get; set; }

        /// <summary>
        /// ParmItems ObservableCollection
        /// </summary>
        public ObservableCollection<ParmItem> ParmItems { get; set; }

        /// <summary>
        /// ParmItems ObservableCollection
        /// </summary>
        public ObservableCollection<ParmTreeItem> ChoiceItems { get; set; }

        #region notify property changed
        /// <summary>
        /// notification for binding
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        /// <summary>
        /// Name
        /// </summary>
        private string name;

        /// <summary>
        /// Name
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                // Writes displayname directly, so any earlier DisplayName is replaced by the new
                // Name. Only the "Name" notice is raised, not "DisplayName".
                name = value;
                displayname = name;
                NotifyPropertyChanged("Name");
            }
        }
        /// <summary>
        /// DisplayName
        /// </summary>
        private string displayname;

        /// <summary>
        /// DisplayName
        /// </summary>
        public string DisplayName
        {
            get
            {
                return displayname;
            }
            set
            {
                displayname = value;
                NotifyPropertyChanged("DisplayName");
            }
        }

        /// <summary>
        /// Property for parameters with no parmitems
        /// </summary>
        public Visibility EmptyParent
        {
            get
            {
                // Defaults to Visible and recomputes on every read; no PropertyChanged notice
                // announces its changes.
                Visibility emptyparent = Visibility.Visible;

                // Items with Usage "Livevalue" are not counted. A node holding only such items,
                // for example one "Livevalue" item, counts as having no items (numpitems 0).
                int numpitems = ParmItems.Count(p => p.Usage != "Livevalue");

                // Collapses only when every test holds: non-null Usage, Children and ParXPath;
                // Type not "Choice" in any case; not TemplateParent; no counted items;
                // no children; ParXPath not "UnitService"; parent Type not "Choice"; and Usage not
                // "OFF" in any case. A root node with a null Parent passes the parent test.
                if (Usage != null && Children != null && ParXPath != null && Type.ToUpper() != "CHOICE" && 
                   !TemplateParent && numpitems == 0 && 
                    Children.Count == 0 && ParXPath != "UnitService" && 
                    (Parent == null || Parent.Type != "Choice") && Usage.ToUpper() != "OFF")
                {
                    emptyparent = Visibility.Collapsed;
                }

                return emptyparent;
            }
        }

        /// <summary>
        /// Array Name
        /// </summary>
        public string ArayName { get; set; }

        /// <summary>
        /// Parameter properties
        /// </summary>
        public string ChildName { get; set; }

        /// <summary>
        /// type of ParmItem
        /// </summary>
        private string type;

        /// <summary>
        /// type of ParmItem
        /// </summary>
        public string Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;

                // The comparison is case-insensitive, so "Choice" or "choice" makes the node bold.
                // The backing field is written directly, so only the "Type" notice is raised, not
                // "RestartParm". A null Type throws.
                if (type.ToUpper() == "CHOICE")
                {
                    restartparm = FontWeights.Bold;
                }
                else
                {
                    restartparm = FontWeights.Normal;
                }

                NotifyPropertyChanged("Type");
            }
        }

        /// <summary>
        /// defaults path
        /// </summary>
        private string defpath;

        /// <summary>
        /// parameter defaults path
        /// </summary>
        public string DefPath
        {
            get
            {
                return defpath;
            }
            set
            {
                defpath = value.Replace("file:///", string.Empty);
            }
        }

        /// <summary>
        /// number of modable parmitems
        /// </summary>
        public int NumModedParmItems { get; set; }

        /// <summary>
        /// Fontcolor for treeiteme
        /// </summary>
        private Brush fontcolor;

        /// <summary>
        /// Fontcolor for treeiteme
        /// </summary>
        public Brush FontColor
        {
            get
            {
                return fontcolor;
            }
            set
            {
                fontcolor = value;
                NotifyPropertyChanged("FontColor");
            }
        }

        /// <summary>
        /// Fontweight for treeiteme
        /// </summary>
        private FontWeight restartparm;

        /// <summary>
        /// Fontweight for treeiteme
        /// </summary>
        public FontWeight RestartParm
        {
            get
            {
                return restartparm;
            }
            set
            {
                restartparm = value;
                NotifyPropertyChanged("RestartParm");
            }
        }

        /// <summary>
        /// parameter wrapper path
        /// </summary>
        private string parpath;

        /// <summary>
        /// parameter wrapper path
        /// </summary>
        public string ParPath
        {
            get
            {
                return parpath;
            }
            set
            {
                parpath = value.Replace("file:///", string.Empty);
            }
        }

        /// <summary>
        /// parameter wrapper xpath with index for xml reading
        /// </summary>
        private string parxpath;

        /// <summary>
        /// parameter wrapper xpath with index for xml reading
        /// </summary>
        public string ParXPath
        {
            get
            {
                return parxpath;
            }
            set
            {
                parxpath = value;
            }
        }
        
        /// <summary>
        /// xpath for reading the xml file
        /// </summary>
        public string XPath { get; set; }

        /// <summary>
        /// error count
        /// </summary>
        private int badparmitems;

        /// <summary>
        /// error count
        /// </summary>
        public int BadParmItems
        {
            get
            {
                return badparmitems;
            }
            set
            {
                badparmitems = value;
                NotifyPropertyChanged("BadParmItems");
            }
        }

        /// <summary>
        /// changed flag
        /// </summary>
        private bool parmitemchanged;

        /// <summary>
        /// changed flag
        /// </summary>
        public bool ParmItemChanged
        {
            get
            {
                return parmitemchanged;
            }
            set
            {
                parmitemchanged = value;
                NotifyPropertyChanged("ParmItemChanged");
            }
        }

        /// <summary>
        /// parameter linref value
        /// </summary>
        public string Lr { get; set; }

        /// <summary>
        /// parameter linref value
        /// </summary>
        public string LrPar { get; set; }

        /// <summary>
        /// parameter linref value
        /// </summary>
        public string LrParRef { get; set; }

        /// <summary>
        /// parameter default value
        /// </summary>
        public string DefaultValue { get; set; }

        /// <summary>
        /// Parent ParmTreeItem
        /// </summary>
        public ParmTreeItem Parent { get; set; }

        /// <summary>
        /// SecurityLEvel
        /// </summary>
        public List<ParmSuperUser> Users { get; set; }

        /// <summary>
        /// Enabled flag
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// flag to qualify the children as a parmitem
        /// </summary>
        public bool IsParmItem { get; set; }

        /// <summary>
        /// minimum occurence
        /// </summary>
        public int MinOccurence { get; set; }

        /// <summary>
        /// maximum number of ctrls 8 default cfg0
        /// </summary>
        public int MaxIndex { get; set; }

        /// <summary>
        /// minimum number of ctrls 1 default cfg0
        /// </summary>
        public int MinIndex { get; set; }

        /// <summary>
        /// Usage for parmitem
        /// </summary>
        public string Usage { get; set; }

        /// <summary>
        /// ParmItem Security Type Flags and Definitions
        ///           OFFPASS|KEYWORD1|..|KEYWORDN
        ///           ON|KEYWORD1|..|KEYWORDN
        ///           OFF - Inactive by default, without a password
        ///           ON  - Active by default, without a password
        ///           OFFPASS - Inactive by default, with a password
        ///           KEYWORD - Application specific
        /// </summary>
        public string SecurityType { get; set; }

        /// <summary>
        /// tempoate parent
        /// </summary>
        public bool TemplateParent { get; set; }

        /// <summary>
        /// Check children for parxpath match
        /// </summary>
        /// <param name="parpath"></param>
        /// <returns></returns>
        public bool HasChildrenByParXPath(string parpath)
        {
            // Compares each child's XPath, not its ParXPath, with the argument and stops at the
            // first match. The foreach casts every entry of Children to ParmTreeItem, so a child
            // of any other type throws InvalidCastException.
            bool found = false;
            
            foreach (ParmTreeItem child in Children)
            {
                if (child.XPath == parpath)
                {
                    found = true;
                    break;
                }
            }

            return found;
        }

        /// <summary>
        /// Check ParmItems for parxpath match
        /// </summary>
        /// <param name="parpath"></param>
        /// <returns></returns>
        public bool HasParmItemByParXPath(string parpath)
        {
            bool found = false;

            // Linear search over ParmItems by ParXPath; it returns true at the first match and
            // false for an empty collection.
            foreach (ParmItem pi in ParmItems)
            {
                if (pi.ParXPath == parpath)
                {
                    found = true;
                    break;
                }
            }

            return found;
        }

        /// <summary>
        /// remove selected children from parent
        /// </summary>
        /// <param name="itemstoremove"></param>
        public void RemoveChildren(IEnumerable<Object> itemstoremove)
        {
            // A null argument does nothing, and items not found in Children are skipped because
            // Remove simply returns false.
            if (itemstoremove != null)
            {
                // The argument must not be Children itself: removing from an ObservableCollection
                // while enumerating that same collection throws InvalidOperationException.
                foreach (Object item in itemstoremove)
                {
                    Children.Remove(item);
                }
            }
        }

        /// <summary>
        /// remove selected children from parent
        /// </summary>
        /// <param name="itemstoremove"></param>
        public void RemoveParmItems(IEnumerable<ParmItem> itemstoremove)
        {
            if (itemstoremove != null)
            {
                // Same rules as RemoveChildren, applied to ParmItems: null is ignored, absent
                // items are skipped, and the argument must not be ParmItems itself.
                foreach (ParmItem item in itemstoremove)
                {
                    ParmItems.Remove(item);
                }
            }
        }

        #region IEnumerable<Object> Members

        /// <summary>
        /// implemintation of generic enumerable
        /// </summary>
        /// <returns></returns>
        IEnumerator<Object> IEnumerable<Object>.GetEnumerator()
        {
            // Enumerating the node yields only Children; ParmItems and ChoiceItems are not
            // included. Both enumerator implementations return the same sequence.
            return Children.GetEnumerator();
        }
        #endregion

        #region IEnumerable Members

        /// <summary>
        /// implemintation of enumerable
        /// </summary>
        /// <returns></returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return Children.GetEnumerator();
        }
        #endregion

        #region notify property changed

        /// <summary>
        /// notification for binding
        /// </summary>
        /// <param name="property"></param>
        void NotifyPropertyChanged(string property)
        {
            // Unlike ParmItem's public method, this one is private, so only this class's setters
            // raise notices. Nothing is raised when no handler is attached.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
        #endregion

        /// <summary>
        /// ToString override
        /// </summary>
        public override string ToString()
        {
            // Returns Name, which the constructor never sets, so it is null until Name is
            // assigned.
            return Name;
        }
    }
}
