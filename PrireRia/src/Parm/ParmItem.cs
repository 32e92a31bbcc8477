/*
 * Holds one configuration parameter as strings (paths, type, unit, raw value, limits, event and
 * staging codes) and raises PropertyChanged so bound controls refresh. Writing Val is the central
 * path: the text is normalised by ParameterParsing.ConvertToType using Type, it may rename the
 * parent ParmTreeItem, it notifies "UserVal", and it fires ValueUpdate when NotifyUpdate is on.
 * UserVal converts between the stored Val and the user-facing value through
 * Utils.ConvertToUserValue and ConvertFromUserValue, except for "PhString" items, which pass text
 * through unchanged. Setting XPath derives NodeName, and setting At derives RestartParm from At
 * and DefAt. Type, NodeName, Parent and DefAt should therefore be set before Val and At, because
 * those setters read them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Collections;
using System.Windows.Media;
using System.Windows;
using PrireRia.Utils;

namespace PrireRia.Parm
{
    /// <summary>
    /// Main ParmItem class
    /// </summary>
    public class ParmItem : INotifyPropertyChanged
    {
        /// <summary>
        /// constructor
        /// </summary>
        public ParmItem()
        {
            // strings
            Name = string.Empty;
            // XPath goes through its setter; an empty value skips the NodeName derivation, so
            // NodeName stays empty.
            XPath = string.Empty;
            Un = string.Empty;
            StartVal = string.Empty;
            // Val goes through its setter while Type is still null, because Type is assigned on
            // the next line. Parent is null, so no rename happens. NotifyUpdate is still false, so
            // ValueUpdate is not raised.
            Val = string.Empty;
            Type = string.Empty;
            // DefPath and ParPath setters call Replace on the value, so they must receive non-null
            // strings. A null would throw NullReferenceException.
            DefPath = string.Empty;
            ParPath = string.Empty;
            ParXPath = string.Empty;
            Ph = string.Empty;
            Lr = string.Empty;
            // The At setter runs while DefAt is still null, which is why that setter null-checks
            // DefAt. With an empty At, RestartParm ends as FontWeights.Normal.
            At = string.Empty;
            DefAt = string.Empty;
            DefSt = string.Empty;
            St = string.Empty;
            // The Dr setter raises a "Dr" notice and calls RaiseValueChanged, which does nothing
            // here because NotifyUpdate is false.
            Dr = string.Empty;
            Usage = string.Empty;
            Rn = string.Empty;
            Pr = string.Empty;
            Er = string.Empty;
            NodeName = string.Empty;
            LinkXPath = string.Empty;
            
            // bools
            EventMessage = false;
            EventSignal = false;
            // Only WriteUn starts true; WriteSt and WriteAt start false.
            WriteUn = true;
            WriteSt = false;
            WriteAt = false;

            // classes
            Parent = null;
            LinkItem = null;
            this.SecurityType = string.Empty;
            // FontColor and LabelColor both reference the same Utils.Utils.defaultBrush instance.
            FontColor = Utils.Utils.defaultBrush;
            LabelColor = Utils.Utils.defaultBrush;
            Users = new List<ParmSuperUser>();

            Enabled = false;
            LinkedUn = false;
            FltProperty = string.Empty;
            FltCondition = string.Empty;
            Preferences = new Utils.Preferences();
            DefaultUnits = new Hashtable();
            Version28 = false;
            ResultItems = new List<ResultItem>();
            SonicUnits = string.Empty;

            ParameterEnum = new List<ParameterEnum>();
            // This assignment goes through the setter, so it raises a "ValueChanged" notice.
            ValueChanged = false;

            StringFormat = string.Empty;

            NotifyUpdate = false;
            SharedParameter = false;

            // These three assignments write the backing fields directly, so no PropertyChanged
            // notice is raised during construction.
            empty = Visibility.Visible;
            badlink = false;
            changed = false;
        }

        #region notify property changed
        /// <summary>
        /// notify property changed events
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// notify property changed
        /// </summary>
        /// <param name="property"></param>
        public void NotifyPropertyChanged(string property)
        {
            // Raises nothing when no handler is attached. The method is public, so other code can
            // raise notices on behalf of this item.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        #endregion

        /// <summary>
        /// defaults unit enum
        /// </summary>
        public Hashtable DefaultUnits { get; set; }

        /// <summary>
        /// Parm preferences
        /// </summary>
        public Utils.Preferences Preferences { get; set; }

        /// <summary>
        /// Version 28 flag
        /// </summary>
        public bool Version28 { get; set; }

        /// <summary>
        /// Sonic units
        /// </summary>
        public string SonicUnits { get; set; }

        /// <summary>
        /// text changed flag
        /// </summary>
        private bool valuechanged;

        /// <summary>
        /// ValueChanged flag for ctrls
        /// </summary>
        public bool ValueChanged
        {
            get
            {
                return valuechanged;
            }
            set
            {
                // Notifies on every assignment, even when the value is unchanged.
                valuechanged = value;
                NotifyPropertyChanged("ValueChanged");
            }
        }

        /// <summary>
        /// filter property
        /// </summary>
        public string FltProperty { get; set; }

        /// <summary>
        /// filter condition
        /// </summary>
        public string FltCondition { get; set; }

        /// <summary>
        /// item name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// item enbled flag
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Fontcolor for treeiteme
        /// </summary>
        public Brush FontColor { get; set; }

        /// <summary>
        /// restart parameter
        /// </summary>
        public FontWeight RestartParm { get; set; }

        /// <summary>
        /// label color
        /// </summary>
        public Brush LabelColor { get; set; }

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
        /// parameter defaults path
        /// </summary>
        private string defpath;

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
        /// parameter wrapper path
        /// </summary>
        private string parpath;

        /// <summary>
        /// parameter wrapper xpath with index for xml reading
        /// </summary>
        public string ParXPath { get; set; }

        /// <summary>
        /// manages flags when value is set
        /// </summary>
        public string Val
        {
            get
            {
                return val;
            }
            set
            {
                // The stored text is whatever ConvertToType returns for the current Type, so the
                // result depends on Type being set first.
                val = ParameterParsing.ConvertToType(Type, value);

                // Renames the parent when the parent's LrPar is "@" plus this item's NodeName. For
                // example, LrPar "@Label", NodeName "Label" and value "Pump 1" set Parent.Name to
                // "Pump 1". Through ParmTreeItem.Name, this also resets the parent's DisplayName.
                // An empty value leaves the parent's name as it is.
                if (Parent != null && Parent.LrPar == "@" + NodeName && val != string.Empty)
                    Parent.Name = val;

                // The notice is for "UserVal", whose getter recomputes from Val, not for "Val"
                // itself. RaiseValueChanged then fires ValueUpdate only when NotifyUpdate is true.
                NotifyPropertyChanged("UserVal");
                RaiseValueChanged();
            }
        }

        /// <summary>
        /// StringFormat is passed to both ConvertToUserValue and ConvertFromUserValue, so reading
        /// and writing UserVal use the same format.
        /// </summary>
        public string StringFormat { get; set; }

        /// <summary>
        /// item value as string
        /// </summary>
        private string val;

        /// <summary>
        /// UserVal
        /// To user as formatted string
        /// </summary>
        public string UserVal
        {
            get
            {
                // For every Ph other than "PhString", the user value is recomputed from this item
                // on each read. The cached userval field is overwritten and then returned.
                if (Ph != "PhString")
                {
                    userval = Utils.Utils.ConvertToUserValue(this, StringFormat);
                }
                else
                {
                    userval = Val;
                }

                return userval;
            }
            set
            {
                // The normalised text v is used only by the numeric branch; the string/enum branch
                // below works with the raw value.
                string v = ParameterParsing.ConvertToType(Type, value);

                // Numeric branch, for items that are neither "PhString" nor "Enum_32". Text that
                // is empty or does not parse as a double is ignored: Val stays unchanged and
                // nothing is notified.
                if (Ph != "PhString" && Type != "Enum_32")
                {
                    double dv;
                    if (!string.IsNullOrEmpty(v) && double.TryParse(v, out dv))
                    {
                        // The parsed number is re-rendered by double.ToString, so "12.50" becomes
                        // "12.5" under the current culture before it is converted back to a raw
                        // value.
                        userval = dv.ToString();

                        string sv = Utils.Utils.ConvertFromUserValue(this, dv.ToString(), StringFormat);

                        // Val is set and the item marked changed only when the converted value
                        // differs from the current Val, so re-entering the same number leaves
                        // ValueChanged untouched.
                        if (Val != sv)
                        {
                            // Assigning Val re-runs ConvertToType, the parent-rename check and
                            // RaiseValueChanged.
                            Val = sv;
                            ValueChanged = true;
                            NotifyPropertyChanged("UserVal");
                        }
                    }
                }
                else
                {
                    // Strings and enums skip numeric parsing: the raw value goes to Val, and
                    // ValueChanged is set even when the value has not changed.
                    userval = value;
                    Val = value;
                    ValueChanged = true;
                    NotifyPropertyChanged("UserVal");
                }
            }
        }

        /// <summary>
        /// user value as string
        /// </summary>
        private string userval;

        /// <summary>
        /// user unit
        /// </summary>
        public string UserUnit { get; set; }

        /// <summary>
        /// parameter staging value
        /// </summary>
        public string StartVal { get; set; }

        /// <summary>
        /// unit linked flag
        /// </summary>
        public bool LinkedUn { get; set; }

        /// <summary>
        /// parameter type unit
        /// </summary>
        public string Un { get; set; }

        /// <summary>
        /// write unit flag
        /// </summary>
        public bool WriteUn { get; set; }

        /// <summary>
        /// parameter physical type
        /// </summary>
        public string Ph { get; set; }

        /// <summary>
        /// parameter linref value
        /// </summary>
        public string Lr { get; set; }

        /// <summary>
        /// parameter event type
        /// </summary>
        public string At
        {
            get
            {
                return at;
            }
            set
            {
                at = value;

                // The && binds tighter than ||, so this reads as At contains "NOLP" OR (DefAt is
                // non-null AND DefAt contains "NOLP"). The match is a case-sensitive substring
                // test. A null At throws, and RestartParm raises no notice of its own.
                if (at.Contains("NOLP") || DefAt != null && DefAt.Contains("NOLP"))
                {
                    this.RestartParm = FontWeights.Bold;
                }
                else
                {
                    this.RestartParm = FontWeights.Normal;
                }
            }
        }

        /// <summary>
        /// storeage type
        /// </summary>
        private string at;

        /// <summary>
        /// write at flag
        /// </summary>
        public bool WriteAt
        {
            get;
            set;
        }

        /// <summary>
        /// default event type
        /// </summary>
        public string DefAt { get; set; }

        /// <summary>
        /// default staging 
        /// </summary>
        public string DefSt { get; set; }

        /// <summary>
        /// staging for the parameter
        /// </summary>
        public string St { get; set; }

        /// <summary>
        /// write st flag
        /// </summary>
        public bool WriteSt { get; set; }

        /// <summary>
        /// parameter restart
        /// </summary>
        public string Dr
        {
            get
            {
                return dr;
            }
            set
            {
                // A null assignment is ignored, leaving the old Dr without a notice or
                // ValueUpdate.
                if (value != null)
                {
                    dr = value;
                    NotifyPropertyChanged("Dr");
                    RaiseValueChanged();
                }
            }
        }

        /// <summary>
        /// parameter restart
        /// </summary>
        private string dr;

        /// <summary>
        /// non-zero value reset flag
        /// </summary>
        public string Rn { get; set; }

        /// <summary>
        /// minimum value
        /// </summary>
        public string Pr { get; set; }

        /// <summary>
        /// maximum value
        /// </summary>
        public string Er { get; set; }

        /// <summary>
        /// the link xpath to set the relative value to
        /// </summary>
        public string LinkXPath { get; set; }

        /// <summary>
        /// event message notification parameter
        /// </summary>
        public bool EventMessage { get; set; }

        /// <summary>
        /// event signal notification parameter
        /// </summary>
        public bool EventSignal { get; set; }

        /// <summary>
        /// xpath for reading the xml file
        /// </summary>
        public string XPath
        {
            get
            {
                return xpath;
            }
            set
            {
                xpath = value;
                // NodeName becomes the segment after the last '/', so "/Config/Pump[2]/Speed"
                // gives "Speed". With no slash, LastIndexOf returns -1 and Remove(0, 0) keeps the
                // whole string. A null XPath passes the inequality test and throws on LastIndexOf.
                if (xpath != string.Empty)
                    NodeName = xpath.Remove(0, xpath.LastIndexOf("/") + 1);
            }
        }

        /// <summary>
        /// xpath for reading the xml file
        /// </summary>
        private string xpath;

        /// <summary>
        /// node from xpath
        /// </summary>
        public string NodeName { get; set; }

        /// <summary>
        /// type of ParmItem
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// error flag
        /// </summary>
        private bool badlink;

        /// <summary>
        /// error flag
        /// </summary>
        public bool BadLink
        {
            get
            {
                return badlink;
            }
            set
            {
                badlink = value;
                NotifyPropertyChanged("BadLink");
            }
        }

        /// <summary>
        /// Usage of ParmItem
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
        /// SecurityLEvel
        /// </summary>
        public List<ParmSuperUser> Users { get; set; }

        /// <summary>
        /// changed flag
        /// </summary>
        private bool changed;

        /// <summary>
        /// changed flag
        /// </summary>
        public bool Changed
        {
            get 
            { 
                return changed; 
            }
            set
            {
                // Notifies on every assignment, so a view bound to Changed refreshes even when the
                // flag is unchanged.
                changed = value;
                NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Visible flag
        /// </summary>
        private Visibility empty;

        /// <summary>
        /// empty flag
        /// </summary>
        public Visibility Empty
        {
            get 
            {
                return empty; 
            }

            set
            {
                // Empty starts as Visibility.Visible and notifies on every assignment.
                empty = value;
                NotifyPropertyChanged("Empty");
            }
        }

        /// <summary>
        /// Parent ParmTreeItem
        /// </summary>
        public ParmTreeItem Parent { get; set; }

        /// <summary>
        /// Parameter link item
        /// </summary>
        public ParmItem LinkItem { get; set; }

        /// <summary>
        /// Array of units with default values
        /// </summary>
        public List<ParameterEnum> ParameterEnum { get; set; }

        /// <summary>
        /// Old parms data
        /// </summary>
        public List<ResultItem> ResultItems { get; set; }

        /// <summary>
        /// current value followed by the comma separated keys of the users
        /// </summary>
        /// <param name="currentvalue"></param>
        /// <returns></returns>
        public string GetAllUsers(string currentvalue)
        {
            // Builds a comma-separated list starting with currentvalue. For example, "ON" with
            // user keys "A" and "B" gives "ON,A,B". With no users, or a null Users list,
            // currentvalue is returned unchanged.
            string value = currentvalue;

            if (Users != null)
            {
                foreach (ParmSuperUser superuser in Users)
                {
                    // When the starting value is null or empty, the first key is taken as is, so
                    // "" with keys "A" and "B" gives "A,B" with no leading comma.
                    if (string.IsNullOrEmpty(value))
                    {
                        value = superuser.Key;
                    }
                    else
                    {
                        value = value + "," + superuser.Key;
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// for diagnostic notification events
        /// </summary>
        /// <param name="sender"></param>
        public delegate void ValueUpdated(object sender);

        /// <summary>
        /// item value updated/modified event
        /// </summary>
        public event ValueUpdated ValueUpdate;

        /// <summary>
        /// notify on non-user modified updates from event system
        /// when enabled
        /// </summary>
        public bool NotifyUpdate { get; set; }

        /// <summary>
        /// shared parameter for getting events postings
        /// </summary>
        public bool SharedParameter { get; set; }

        /// <summary>
        /// raise the notification event
        /// </summary>
        private void RaiseValueChanged()
        {
            // Called from the Val and Dr setters, so UserVal writes reach it through Val. Handlers
            // run only when NotifyUpdate is enabled and at least one is attached.
            if(NotifyUpdate)
            {
                if (ValueUpdate != null)
                        ValueUpdate(this);
            }
        }

        /// <summary>
        /// ToString override
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Returns Name, which starts empty from the constructor.
            return Name;
        }
    }
}
