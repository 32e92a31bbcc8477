/*
 * Holds the tags of one meter as an observable list of WPF tag wrappers, and keeps three lookup
 * dictionaries beside it, keyed by Name, GenericName and TagId, which the Add overloads fill. Each
 * constructor first reads the unit setting from Unit.xml and builds a fixed table of value
 * multipliers. The richer constructors then set the tag map and meter name, build the enum
 * translator manager from definition files, and add the tags. Adding a raw IssTag maps its name
 * through TagMap, fills a zero range from the map, and attaches a translator and a multiplier. The
 * Preferences, MmsClient and MeterName setters push their value into the tags already in the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;


using Midafen.Languages;


using ISSLib;
using ISSProtocol;
using ISSLib.Tag;
using ISSLib.Enums;
using PrireRia.Utils;
using SonicExplorerUtils.TagMap;
using Midafen.CommManager.Protocols.Mms;


namespace PrireRia.ISS
{
    /// <summary>
    /// For each key, the dictionaries keep the first tag added under it, so a duplicate Name,
    /// GenericName or TagId still enters the list but is reached only by position. The one
    /// exception is the GenericName entry, which a tag's PropertyChanged event overwrites.
    /// </summary>
    [Serializable]
    public class WPFIssTagList : ObservableCollection<WPFIssTag>
    {
        /// <summary>
        /// This counter is shared by all instances and is incremented once by each base
        /// constructor; no shown code decrements it.
        /// </summary>
        public static int NumInstanciations;
        /// <summary>
        /// This counter is pre-incremented before use, so the first list is named
        /// "WpfIssTagList_1", the second "WpfIssTagList_2", and so on.
        /// </summary>
        public static int mListNumber;
        public ISSLib.Tag.TagList mConstantTags = new ISSLib.Tag.TagList();
        /// <summary>
        /// Backing field for Unit; it stays null until a non-empty unit is assigned, and only the
        /// value "US" changes behaviour in ChangeValidationValues.
        /// </summary>
        public string mUnit;
        [XmlIgnore]
        public string LogFileUnit;
        [XmlIgnore]
        public bool IsLogFile;
        /// <summary>
        /// Each dictionary maps to the same tag objects that are in the list, so swapping positions
        /// in Sort leaves the lookups valid.
        /// </summary>
        public Dictionary<string, WPFIssTag> mNameDic;
        public Dictionary<string, WPFIssTag> mGenericNameDic;
        public Dictionary<int, WPFIssTag> mIdDic;
        [XmlIgnore]
        public DodlXlatorManager mDODLXLatorMgr = null;
        [NonSerialized]
        private LanguageManager mLanguage;

        private string mMeterName;       
        private WPFMMSClient mMMSClient;
        [XmlIgnore]
        private Preferences mPreferences;
        /// <summary>
        /// Keyed by the full tag Name and filled by InitTagMultipliers; a tag whose name is found
        /// here gets its multiplier and data type forced by SetTagMultiplier.
        /// </summary>
        private Dictionary<string, double> mTagMultiplierData;

        /// <summary>
        /// This constructor leaves mLanguage null, so tags created later by AddConstantTags,
        /// SetFromTagBase or Add(IssTag) get a null language manager.
        /// </summary>
        public WPFIssTagList()
        {
            NumInstanciations++;
            Name = "WpfIssTagList_" + (++mListNumber).ToString();
            WriteChangesToMeter = false;
            // The Unit setter ignores an empty string, so a Unit.xml file with no Unit element
            // leaves mUnit null here rather than set to "METRIC".
            GetUnits();
            InitTagMultipliers();
            OwningThread = System.Threading.Thread.CurrentThread;
            mNameDic = new Dictionary<string, WPFIssTag>();
            mGenericNameDic = new Dictionary<string, WPFIssTag>();
            mIdDic = new Dictionary<int, WPFIssTag>();
        }

        public WPFIssTagList(LanguageManager languagemanager)
        {
            mLanguage = languagemanager;
            NumInstanciations++;
            Name = "WpfIssTagList_" + (++mListNumber).ToString();
            WriteChangesToMeter = false;
            GetUnits();
            InitTagMultipliers();
            OwningThread = System.Threading.Thread.CurrentThread;
            mNameDic = new Dictionary<string, WPFIssTag>();
            mGenericNameDic = new Dictionary<string, WPFIssTag>();
            mIdDic = new Dictionary<int, WPFIssTag>();
        }


        /// <summary>
        /// The list is still empty when MeterName is set, so its setter loop touches no tags; the
        /// value is stored for the translator paths and for new tags.
        /// </summary>
        public WPFIssTagList(string metername, TagNameMap tagMap, LanguageManager languageManager)
            : this(languageManager)
        {
            mLanguage = languageManager;
            TagMap = tagMap;
            MeterName = metername;
        }

        /// <summary>
        /// InitDODLXLatorMgr must run before Add(tagList), because Add(IssTag) dereferences
        /// mDODLXLatorMgr. AddConstantTags runs last so its tag ids come after the highest loaded
        /// id.
        /// </summary>
        public WPFIssTagList(TagList tagList, string metername, TagNameMap tagMap, bool simulationMode, LanguageManager languageManager)
            : this(metername, tagMap,languageManager)
        {
            mLanguage = languageManager;
            SimulationMode = simulationMode;
            InitDODLXLatorMgr();
            Add(tagList);
            AddConstantTags();
        }

        /// <summary>
        /// With globaldodl true, the definition files come from the shared configuration folder
        /// instead of the meter's own folder.
        /// </summary>
        public WPFIssTagList(TagList tagList, string metername, TagNameMap tagMap, bool simulationMode, LanguageManager languageManager, bool globaldodl)
            : this(metername, tagMap, languageManager)
        {
            mLanguage = languageManager;
            SimulationMode = simulationMode;
            InitDODLXLatorMgr(globaldodl);
            Add(tagList);
            AddConstantTags();
        }

        /// <summary>
        /// When dodMgr is given, the tags share it and Add is told not to rebuild it. Otherwise a
        /// manager is built here, and Add rebuilds it again on the first tag, because Count is
        /// still 0 then. Null entries, such as unknown names from GetSubSet, are skipped.
        /// </summary>
        public WPFIssTagList(IEnumerable<WPFIssTag> tags, string metername, TagNameMap tagMap, bool simulationMode, LanguageManager languageManager, Preferences pref,DodlXlatorManager dodMgr = null)
            : this(metername, tagMap, languageManager)
        {
            mLanguage = languageManager;
            SimulationMode = simulationMode;
            // This is set while the list is still empty, so no tags receive it; it matters because
            // InitDODLXLatorMgr passes mPreferences to the manager.
            Preferences = pref;
            if (dodMgr != null)
                mDODLXLatorMgr = dodMgr;
            else
            {
                InitDODLXLatorMgr();
            }
            foreach (WPFIssTag tag in tags)
            {
                if (tag != null)
                    Add(tag, dodMgr == null);
            }
        }

        /// <summary>
        /// The setter copies the value into the tags present now. Tags added later through
        /// Add(WPFIssTag) keep their own Preferences.
        /// </summary>
        public Preferences Preferences
        {
            get { return mPreferences; }
            set 
            { 
                mPreferences = value;
                foreach (WPFIssTag tag in this)
                {
                    tag.Preferences = mPreferences;
                }
            }
        }


        [XmlIgnore]
        public WPFMMSClient MmsClient
        {
            get { return mMMSClient; }
            set
            {
                mMMSClient = value;
                foreach (WPFIssTag tag in this)
                    tag.Client = mMMSClient;
            }
        }

        public string MeterName
        {
            get { return mMeterName; }
            set
            {
                mMeterName = value;
                foreach (WPFIssTag tag in this)
                    tag.MeterName = mMeterName;
            }
        }

        [XmlIgnore]
        public System.Threading.Thread OwningThread { get; private set; }

        public bool SimulationMode { get; set; }
        public string Name { get; set; }
        public TagNameMap TagMap { get; set; }
        public bool WriteChangesToMeter { get; set; }

        /// <summary>
        /// An empty string and an unchanged value are both ignored. Assigning null over a set unit
        /// clears it and then rereads Unit.xml through ReturnUnit. For example, with "US" set,
        /// assigning null yields the file's unit, or "METRIC" if the file can't be read.
        /// </summary>
        public string Unit
        {
            get { return mUnit; }
            set
            {
                string previousUnit = mUnit;

                if (value != string.Empty && previousUnit != value)
                {
                    mUnit = value;
                    if (mUnit == null)
                        mUnit = ReturnUnit();
                }
            }
        }

        /// <summary>
        /// Lookup tries Name first, then GenericName, and returns null when neither matches; a null
        /// name throws inside the try, and the exception is logged. The setter only replaces an
        /// existing dictionary entry, never a list item, and ignores unknown names.
        /// </summary>
        public WPFIssTag this[string name]
        {
            get
            {
                WPFIssTag tag = null;
                try
                {
                    if (mNameDic.ContainsKey(name))
                        tag = mNameDic[name];
                    else if (mGenericNameDic.ContainsKey(name))
                        tag = mGenericNameDic[name];
                }
                catch (Exception e)
                {
                    Utils.Utils.WriteException(e);
                }
                return tag;
            }
            set
            {
                try
                {
                    if (mNameDic.ContainsKey(name))
                        mNameDic[name] = value;
                    else if (mGenericNameDic.ContainsKey(name))
                        mGenericNameDic[name] = value;
                }
                catch (Exception e)
                {
                    Utils.Utils.WriteException(e);
                }
            }
        }

        /// <summary>
        /// The last Unit element in the file wins. The inner Read moves from the element to its
        /// text node, whose Value is the unit. A missing or unreadable file falls back to "METRIC",
        /// and the reader is closed in every case.
        /// </summary>
        public void GetUnits()
        {
            XmlTextReader reader = null;
            try
            {
                reader = new XmlTextReader(new FileStream(Utils.Utils.GetDevicesMeterConfigurationFolder("") + "\\Unit.xml",
                                                        FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
                reader.XmlResolver = null;
                string str = string.Empty;
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        if (reader.Name == "Unit")
                        {
                            reader.Read();
                            str = reader.Value;
                        }
                    }
                }
                Unit = str; 
            }
            catch
            {
                Unit = "METRIC";
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
        }

        /// <summary>
        /// Parses the file the same way as GetUnits but returns the result instead of assigning
        /// Unit; the Unit setter uses it to recover from null.
        /// </summary>
        public string ReturnUnit()
        {
            XmlTextReader reader = null;
            try
            {
                reader = new XmlTextReader(new FileStream(Utils.Utils.GetDevicesMeterConfigurationFolder("") + "\\Unit.xml",
                                                        FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
                reader.XmlResolver = null;
                string str = string.Empty;
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        if (reader.Name == "Unit")
                        {
                            reader.Read();
                            str = reader.Value;
                        }
                    }
                }
                return str;
            }
            catch
            {
                return "METRIC";
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
        }

        /// <summary>
        /// If MeterName is empty and useglobal is false, path stays empty, so the four paths become
        /// relative, as in "\\AFB\\MeasAppl\\MeasAppl.def". useglobal overrides any meter folder.
        /// </summary>
        public void InitDODLXLatorMgr(bool useglobal = false)
        {
            string path = string.Empty;

            if (!string.IsNullOrEmpty(MeterName))
                path = Utils.Utils.GetDevicesMeterConfigurationFolder(MeterName);

            if (useglobal == true)
                path = Utils.Utils.GetDevicesMeterConfigurationFolder("");

            string[] dodlPaths = { path + "\\AFB\\MeasAppl\\MeasAppl.def",
                                   path + "\\AFB\\DensVisc\\DensVisc.def",
                                   path + "\\AFB\\GeomCorr\\GeomCorr.def",
                                   path + "\\AFB\\NGQIO\\NGQIO.def"
                                 };

            mDODLXLatorMgr = new DodlXlatorManager(dodlPaths, mPreferences);

        }

        /// <summary>
        /// New ids continue after the highest existing TagId; an empty list yields 1. For ids 1 to
        /// 40, the three tags get 41, 42 and 43. The presence of a MeasQBase generic name alone
        /// decides whether all three are added.
        /// </summary>
        public void AddConstantTags()
        {
            WPFIssTag wpfTag = new WPFIssTag(mLanguage);
            int tagid = this.Select(t => t.TagId).DefaultIfEmpty(0).Max() + 1;
            if (this.Where(t => t.GenericName == ("MeasQBase")).Count() == 0)
            {
                wpfTag.TagValue = 0.0;
                wpfTag.Name = wpfTag.GenericName = "MeasQBase";
                wpfTag.Label = "MeasQBase";
                wpfTag.TagId = tagid++;
                wpfTag.MeterName = mMeterName;
                // Through Add(WPFIssTag), adding to an empty list also rebuilds the translator
                // manager and may take MeterName from this tag.
                Add(wpfTag);

                wpfTag = new WPFIssTag(mLanguage);
                wpfTag.TagValue = 0.0;
                wpfTag.Name = wpfTag.GenericName = "MeasStability";
                wpfTag.Label = "MeasStability";
                wpfTag.TagId = tagid++;
                wpfTag.MeterName = mMeterName;
                Add(wpfTag);

                wpfTag = new WPFIssTag(mLanguage);
                wpfTag.TagValue = 0.0;
                wpfTag.Name = wpfTag.GenericName = "TSpare";
                wpfTag.Label = "TSpare";
                wpfTag.TagId = tagid;
                wpfTag.MeterName = mMeterName;
                Add(wpfTag);
            }
        }

        /// <summary>
        /// Empties the list and all three dictionaries, then rebuilds them from a serialized
        /// TagList file. If WaitForFileClosed reports that the file is still open after the 1000
        /// wait, an IOException is thrown and the list is left empty. Tags added this way get no
        /// enum translator and no range taken from the map.
        /// </summary>
        public void SetFromTagBase(string tagbase)
        {
            this.Clear();
            lock (mNameDic)
                mNameDic.Clear();
            lock (mGenericNameDic)
                mGenericNameDic.Clear();
            lock (mIdDic)
                mIdDic.Clear();
            if (Utils.Utils.WaitForFileClosed(tagbase, 1000))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(TagList));
                using (FileStream fs = new FileStream(tagbase, FileMode.Open))
                {
                    TagList list = (TagList)serializer.Deserialize(fs);
                    foreach (ISSLib.Tag.IssTag tag in list)
                    {
                        // The mapped display name replaces the raw name; when the map entry's
                        // Value is null, the raw name is kept.
                        string name = TagMap[tag.Name].Value;
                        if (name == null)
                            name = tag.Name;

                        WPFIssTag item_pwpftag = new WPFIssTag(tag,name,mMeterName,mLanguage);
                        Add(item_pwpftag);
                    }
                    fs.Close();
                }
            }
            else
                throw new IOException();
        }

        
        
        /// <summary>
        /// Builds 96 entries: 3 gains, 8 paths, and 4 SNR or gain fields, each with a multiplier of
        /// 0.01. For example, gain 2 and path 5 produce
        /// "MeasAppl$I02$Diagnostics$DSP_TrSNRGain$Path_5$SNRTrA$Val". A fresh dictionary is
        /// created on each call, so calling it again doesn't throw on duplicate keys.
        /// </summary>
        public void InitTagMultipliers()
        {
            mTagMultiplierData = new Dictionary<string, double>();
            
            for (int gain = 1; gain < 4; gain++)
            {
                for (int path = 1; path <= 8; path++)
                {
                    
                    mTagMultiplierData.Add(String.Format("MeasAppl$I0{0}$Diagnostics$DSP_TrSNRGain$Path_{1}$SNRTrB$Val", gain, path), 0.01);
                    mTagMultiplierData.Add(String.Format("MeasAppl$I0{0}$Diagnostics$DSP_TrSNRGain$Path_{1}$SNRTrA$Val", gain, path), 0.01);
                    mTagMultiplierData.Add(String.Format("MeasAppl$I0{0}$Diagnostics$DSP_TrSNRGain$Path_{1}$GainTrA$Val", gain, path), 0.01);
                    mTagMultiplierData.Add(String.Format("MeasAppl$I0{0}$Diagnostics$DSP_TrSNRGain$Path_{1}$GainTrB$Val", gain, path), 0.01);
                }
            }
        }

        /// <summary>
        /// Moves the i-th requested tag into position i by swapping. For example, with [A,B,C] and
        /// ["C","A"], step 0 swaps C to the front, giving [C,B,A], and step 1 swaps A into position
        /// 1, giving [C,A,B]. Unknown names leave position i unchanged. A request longer than the
        /// list throws at this[i], and the exception is logged.
        /// </summary>
        public void Sort(string[] sortedTagNames)
        {
            for (int i = 0; i < sortedTagNames.Length; i++)
            {
                try
                {
                    if (this[sortedTagNames[i]] == null || this[sortedTagNames[i]].Name == null)
                        continue;
                    // The name found through the indexer may have matched by GenericName, so the
                    // position is then searched by the tag's actual Name; a first match by Name
                    // wins.
                    int index = FindIndexByName(this[sortedTagNames[i]].Name);
                    if (index != -1)
                    {
                        WPFIssTag tempA = this[index];
                        WPFIssTag tempB = this[i];

                        this[i] = tempA;
                        this[index] = tempB;
                    }                    
                }
                catch(Exception e)
                {
                    Utils.Utils.WriteException(e);
                }
            }
        }

        /// <summary>
        /// A linear scan that returns the first position whose Name equals name, or -1 when none
        /// does.
        /// </summary>
        public int FindIndexByName(string name)
        {
            int index = -1;
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i].Name == name)
                {
                    index = i;
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// Keeps the request order and inserts null for each name that the indexer can't resolve.
        /// </summary>
        public void GetSubSet(List<string> lstTagNames,out List<WPFIssTag> tags)
        {
            tags = new List<WPFIssTag>();

            foreach (string tagName in lstTagNames)
            {
                tags.Add(this[tagName]);
            }
        }

        /// <summary>
        /// The new list holds the same tag objects and subscribes to them again. Null entries are
        /// skipped, and with a null dodMgr the list builds its own translator manager.
        /// </summary>
        public WPFIssTagList GetSubSet(List<string> lstTagNames)
        {
            List<WPFIssTag> tags; GetSubSet(lstTagNames, out tags);
            return new WPFIssTagList(tags, MeterName, TagMap, SimulationMode,mLanguage,Preferences,null);
        }

        /// <summary>
        /// Matches GenericName by default, or Name when useDOMNames is true. IsMatch is unanchored,
        /// so a pattern like "Path_1" matches anywhere in a name. The result shares this list's
        /// translator manager.
        /// </summary>
        public WPFIssTagList GetTagListByRegEx(string pattern, bool useDOMNames = false)
        {
            Regex re = new Regex(pattern);
            return new WPFIssTagList(this.Cast<WPFIssTag>().
                    Where(t => re.IsMatch(useDOMNames == true ? t.Name : t.GenericName)).ToList(),
                MeterName, TagMap, SimulationMode,mLanguage,Preferences,mDODLXLatorMgr);
        }

        /// <summary>
        /// The unit tag's key is the Name with its last three characters replaced by "Un", so
        /// "X$Val" becomes "X$Un"; a Name shorter than three characters throws. The two branches
        /// below are exclusive, because index stays -1 when the key is found among generic names.
        /// The range is converted only when Unit is "US".
        /// </summary>
        public void ChangeValidationValues(WPFIssTag tag)
        {
            string unitTagKey = tag.Name.Substring(0, tag.Name.Length - 3) + "Un";
            int index = -1;

            if (mGenericNameDic.ContainsKey(unitTagKey))
            {
                string origunits = mGenericNameDic[unitTagKey].Value.ToString();
                if (Unit == "US")
                {
                    tag.Definition.Minimum = (float)ConversionFactors.ConvertToUsValues(tag.Definition.Minimum, origunits, Preferences, tag.Version28, tag.Ph);
                    tag.Definition.Maximum = (float)ConversionFactors.ConvertToUsValues(tag.Definition.Maximum, origunits, Preferences, tag.Version28, tag.Ph);
                }
            }

            // Fallback when the unit tag isn't keyed by generic name: it is searched for by its
            // Name instead, and it is used only if both the unit tag's value and this tag's value
            // are non-null.
            if (!mGenericNameDic.ContainsKey(unitTagKey))
                index = FindIndexByName(unitTagKey);

            if (index != -1 && index <= this.Count && this[index].Value != null && tag.Value != null)
            {
                string origunits = this[index].Value.ToString();
                if (Unit == "US")
                {
                    tag.Definition.Minimum = (float)ConversionFactors.ConvertToUsValues(tag.Definition.Minimum, origunits, Preferences, tag.Version28, tag.Ph);
                    tag.Definition.Maximum = (float)ConversionFactors.ConvertToUsValues(tag.Definition.Maximum, origunits, Preferences, tag.Version28, tag.Ph);
                }
            }
        }

        public List<string> GetNames()
        {
            return this.Cast<WPFIssTag>().Select(t => t.GenericName).ToList();
        }

        public List<string> GetFullyQualifiedNames()
        {
            return this.Cast<WPFIssTag>().Select(t => t.FullyQualifiedName).ToList();
        }

        /// <summary>
        /// The first tag added to an empty list, with initDODLXLator set, supplies MeterName if
        /// none is set and rebuilds the translator manager. The multiplier is applied before the
        /// tag is added, so observers see the final data type.
        /// </summary>
        public void Add(WPFIssTag wpfTag, bool initDODLXLator = true)
        {
            if (initDODLXLator && Count == 0)
            {
                if (MeterName == null)
                    MeterName = wpfTag.MeterName;
                InitDODLXLatorMgr();
            }

            SetTagMultiplier(wpfTag);

            base.Add(wpfTag);
            wpfTag.PropertyChanged += WpfTag_PropertyChanged;
            lock (mNameDic)
            {
                if (!mNameDic.ContainsKey(wpfTag.Name))
                    mNameDic.Add(wpfTag.Name, wpfTag);
            }
            lock (mGenericNameDic)
            {
                if (!mGenericNameDic.ContainsKey(wpfTag.GenericName))
                    mGenericNameDic.Add(wpfTag.GenericName, wpfTag);
            }
            lock (mIdDic)
            {
                if (!mIdDic.ContainsKey(wpfTag.TagId))
                    mIdDic.Add(wpfTag.TagId, wpfTag);
            }
        }

        /// <summary>
        /// Any property change re-keys the sender under its current GenericName. A renamed tag thus
        /// becomes reachable by its new generic name, while its old entry stays; among duplicates,
        /// the last one changed wins.
        /// </summary>
        public void WpfTag_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                WPFIssTag tag = (WPFIssTag)sender;
                lock (mGenericNameDic)
                {
                    mGenericNameDic[tag.GenericName] = tag;
                }
            }
            catch (Exception ex)
            {
                Utils.Utils.WriteException(ex);
            }
        }

        /// <summary>
        /// This requires mDODLXLatorMgr to be non-null. The range is copied from the map only when
        /// both bounds are 0. TagAddress keeps the raw meter name, while the wrapper's Name becomes
        /// the mapped name.
        /// </summary>
        public void Add(IssTag issTag)
        {
            string name;
            if (TagMap != null && TagMap.ContainsKey(issTag.Name))
            {
                if ((issTag.Definition.Minimum == 0.0f) && (issTag.Definition.Maximum == 0.0f))
                {
                    issTag.Definition.Minimum = TagMap[issTag.Name].Min;
                    issTag.Definition.Maximum = TagMap[issTag.Name].Max;
                }
                name = TagMap[issTag.Name].Value;
            }
            else
                name = issTag.Name;
            issTag.Definition.TagAddress = issTag.Name;

            WPFIssTag wpftag = new WPFIssTag(issTag, name, MeterName, mLanguage);
            wpftag.EnumXLator = this.mDODLXLatorMgr.GetEnumXLatorForTag(issTag.Name);
            SetTagMultiplier(wpftag);
            base.Add(wpftag);
            wpftag.PropertyChanged += WpfTag_PropertyChanged;
            if (!mNameDic.ContainsKey(wpftag.Name))
                mNameDic.Add(wpftag.Name, wpftag);
            if (!mGenericNameDic.ContainsKey(wpftag.GenericName))
                mGenericNameDic.Add(wpftag.GenericName, wpftag);
            if (!mIdDic.ContainsKey(wpftag.TagId))
                mIdDic.Add(wpftag.TagId, wpftag);
        }

        public void Add(TagList tagList)
        {
            foreach (IssTag tag in tagList)
            {
                Add(tag);
            }
        }

        /// <summary>
        /// Adds the same tag objects, not copies, so a tag held in both lists notifies both.
        /// </summary>
        public void Add(WPFIssTagList tagList)
        {
            foreach(WPFIssTag tag in tagList)
            {
                Add(tag);
            }
        }

        /// <summary>
        /// Matches tags by TagId. An unknown id makes GetByID log an exception and return null, and
        /// that tag is skipped.
        /// </summary>
        public void Update(TagList tagList)
        {
            foreach (IssTag tag in tagList)
            {
                WPFIssTag wpfTag = GetByID(tag.TagId);
                if (wpfTag != null)
                {
                    wpfTag.Definition.Minimum = tag.Definition.Minimum;
                    wpfTag.Definition.Maximum = tag.Definition.Maximum;
                    wpfTag.Value = tag.TagValue;
                }
            }
        }

        /// <summary>
        /// Forwards to every tag currently in the list; Release does the same in reverse sense.
        /// </summary>
        public void AddRef()
        {
            foreach (WPFIssTag tag in this)
            {
                tag.AddRef();
            }
        }

        public void Release()
        {
            foreach (WPFIssTag tag in this)
            {
                tag.Release();
            }
        }

        /// <summary>
        /// Matched by the wrapper's Name key. A tag with a multiplier keeps the 64-bit float type
        /// that SetTagMultiplier forced. A changed TagId adds a new id entry but leaves the old one
        /// in place. Preferences are set before Value.
        /// </summary>
        public void SetTagValue(IssTag issTag)
        {
            if (mNameDic.ContainsKey(issTag.Name))
            {
                WPFIssTag wpfIssTag = mNameDic[issTag.Name];
                if (Double.IsNaN(wpfIssTag.Multiplier))
                    wpfIssTag.Definition.DataType = issTag.Definition.DataType;
                wpfIssTag.TagId = issTag.TagId;
                
                if (!mIdDic.ContainsKey(wpfIssTag.TagId))
                    mIdDic.Add(wpfIssTag.TagId, wpfIssTag);
                wpfIssTag.Preferences = Preferences;
                wpfIssTag.Value = issTag.TagValue;
            }
        }        

        /// <summary>
        /// The output starts with the tag count as the 4 bytes from BitConverter, followed by each
        /// tag's serialized bytes in list order.
        /// </summary>
        public Byte[] ToByteArray(ESerializeType serializeType)
        {
            ArrayList outList = new ArrayList();
            outList.AddRange(BitConverter.GetBytes(this.Count()));
            foreach (WPFIssTag tag in this)
            {
                outList.AddRange(tag.ToByteArray(serializeType));
            }

            return outList.ToArray(typeof(Byte)) as Byte[];
        }


        public TagList GetTagList()
        {
            TagList tags = new TagList();

            foreach (WPFIssTag tag in this)
            {
                IssTag issTag = tag;
                // The display Name is written as the address, unlike Add(IssTag), which stores the
                // raw meter name there.
                issTag.Definition.TagAddress = tag.Name;
                tags.Add(issTag);
            }          
            return tags;
        }

        /// <summary>
        /// An unknown id throws KeyNotFoundException, which is caught and logged, and null is
        /// returned.
        /// </summary>
        public WPFIssTag GetByID(int id)
        {
            WPFIssTag tag = null;
            try
            {
                tag = mIdDic[id];
            }
            catch (Exception e)
            {
                Utils.Utils.WriteException(e);
            }
            return tag;
        }

        /// <summary>
        /// Only adds missing keys; existing entries are neither replaced nor removed.
        /// </summary>
        public void RefreshKeys()
        {
            try
            {
                foreach (WPFIssTag tag in this)
                {
                    lock (mNameDic)
                    {
                        if (!mNameDic.ContainsKey(tag.Name))
                            mNameDic.Add(tag.Name, tag);
                    }
                    lock (mGenericNameDic)
                    {
                        if (!mGenericNameDic.ContainsKey(tag.GenericName))
                            mGenericNameDic.Add(tag.GenericName, tag);
                    }
                    lock (mIdDic)
                    {
                        if (!mIdDic.ContainsKey(tag.TagId))
                            mIdDic.Add(tag.TagId, tag);
                    }
                }
            }
            catch (Exception e)
            {
                Utils.Utils.WriteException(e);
            }
        }

        public void DebugDump()
        {
        }

        /// <summary>
        /// Only names in the multiplier table are changed. Their data type is forced to 64-bit
        /// float and their multiplier is set from the table. A null Name throws inside the try, and
        /// the exception is logged.
        /// </summary>
        private void SetTagMultiplier(WPFIssTag tag)
        {
            try
            {
                if (mTagMultiplierData.ContainsKey(tag.Name))
                {
                    tag.Definition.DataType = EDataType.F64BitsFloat;
                    tag.Multiplier = mTagMultiplierData[tag.Name];
                }
            }
            catch (Exception e)
            {
                Utils.Utils.WriteException(e);
            }
        } // End of SetTagMultiplier

    } // End of class WPFIssTagList
}
