/*
 * One live value of a meter as the views see it: it wraps an ISSLib IssTag (name, id, definition and
 * the value as received) and adds the DOM/generic names, label, unit, enum translation, the value
 * multiplier and the unit conversion. Setting Value (or TagValue) stores the received value in the
 * wrapped tag (keeping the one before as PreviousTagValue), stamps ValueTime and raises
 * PropertyChanged and TagValueChanged. Reading Value gives the received value scaled by Multiplier
 * or, when GlobalUnit is US, converted from the tag's metric unit. AddRef/Release count the
 * subscribers; the first AddRef asks the client for the value.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Media;
using ISSLib.Delegates;
using ISSLib.Enums;
using ISSLib.Tag;
using ISSProtocol;
using Midafen.Languages;
using PrireRia.Utils;

namespace PrireRia.ISS
{
    [Serializable]
    public class WPFIssTag : INotifyPropertyChanged
    {
        /// <summary>
        /// The wrapped ISSLib tag; it carries Name, TagId, Definition and the received value.
        /// </summary>
        public IssTag mIssTag;

        [NonSerialized]
        private LanguageManager mLanguage;
        [NonSerialized]
        private WPFMMSClient mClient;
        [NonSerialized]
        private Brush mFontColor;
        private DateTime mValueTime;
        private string mMetricUnit;
        private int mRefCount;

        #region Constructors

        public WPFIssTag(LanguageManager languageManager)
            : this(new IssTag(), languageManager)
        {
        }

        public WPFIssTag(IssTag issTag, LanguageManager languageManager)
        {
            mIssTag = issTag ?? new IssTag();
            mLanguage = languageManager;
            GenericName = mIssTag.Name;
            Label = mIssTag.Name;
            Multiplier = double.NaN;
            Ph = string.Empty;
        }

        public WPFIssTag(IssTag issTag, string genericName, string meterName, LanguageManager languageManager)
            : this(issTag, languageManager)
        {
            GenericName = genericName;
            Label = genericName;
            MeterName = meterName;
        }

        #endregion Constructors

        #region Names

        /// <summary>DOM name of the tag, e.g. MeasAppl$I01$Results$OpStatus$Val.</summary>
        public string Name
        {
            get { return mIssTag.Name; }
            set
            {
                mIssTag.Name = value;
                NotifyPropertyChanged("Name");
            }
        }

        /// <summary>Name of the tag in the tag map (the name the views and tests use).</summary>
        public string GenericName { get; set; }

        public string Label { get; set; }

        public string MeterName { get; set; }

        public string FullyQualifiedName
        {
            get { return string.IsNullOrEmpty(MeterName) ? Name : MeterName + "." + Name; }
        }

        public int TagId
        {
            get { return mIssTag.TagId; }
            set { mIssTag.TagId = value; }
        }

        public TagDefinition Definition
        {
            get { return mIssTag.Definition; }
            set { mIssTag.Definition = value; }
        }

        public EDataType DataType
        {
            get { return mIssTag.Definition.DataType; }
            set { mIssTag.Definition.DataType = value; }
        }

        #endregion Names

        #region Units and translation

        /// <summary>Units all tags are shown in ("US" or "METRIC"); the main window sets it from Unit.xml.</summary>
        public static string GlobalUnit { get; set; } = "METRIC";

        /// <summary>Unit text shown with the value.</summary>
        public string Unit { get; set; }

        /// <summary>
        /// The meter's (metric) unit of the value, e.g. UnCbmPerHour: the one set, else the value of the
        /// sibling unit tag in the client's list (…$Un for …$Val), as the unit text boxes read it.
        /// </summary>
        public string MetricUnit
        {
            get
            {
                if (mMetricUnit != null || Name == null || !Name.EndsWith("$Val") || Client == null || Client.Tags == null)
                    return mMetricUnit;
                WPFIssTag unitTag = Client.Tags[Name.Substring(0, Name.Length - 3) + "Un"];
                return unitTag == null || unitTag.Value == null ? null : unitTag.Value.ToString();
            }
            set { mMetricUnit = value; }
        }

        /// <summary>Pressure handling of the value (PhAbsPress, PhRelPress ...).</summary>
        public string Ph { get; set; }

        /// <summary>True for meters with AFB version 2.8 or later (changes the conversions).</summary>
        public bool Version28 { get; set; }

        /// <summary>Factor the received value is multiplied with; NaN when there is none.</summary>
        public double Multiplier { get; set; }

        /// <summary>The enum translation of the tag (enum string -> DODLEnumValue), or null.</summary>
        public Hashtable EnumXLator { get; set; }

        [field: NonSerialized]
        public Preferences Preferences { get; set; }

        public WPFMMSClient Client
        {
            get { return mClient; }
            set { mClient = value; }
        }

        public Brush FontColor
        {
            get { return mFontColor; }
            set
            {
                mFontColor = value;
                NotifyPropertyChanged("FontColor");
            }
        }

        #endregion Units and translation

        #region Values

        /// <summary>The value as received from the meter.</summary>
        public object TrueValue
        {
            get { return mIssTag.TagValue; }
        }

        /// <summary>Same as Value.</summary>
        public object TagValue
        {
            get { return Value; }
            set { Value = value; }
        }

        /// <summary>
        /// The received value scaled by Multiplier and, when the owning list shows US units and the tag
        /// has a metric unit, converted to the US unit. Setting it stores a newly received value.
        /// </summary>
        public object Value
        {
            get
            {
                object value = mIssTag.TagValue;
                if (value == null || value is string || value is bool)
                    return value;
                double d = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                if (!double.IsNaN(Multiplier))
                    d = d * Multiplier;
                else if (GlobalUnit == Utils.Utils.UnitsUS && !string.IsNullOrEmpty(MetricUnit))
                    d = ConversionFactors.ConvertToUsValues(d, MetricUnit, Preferences, Version28, Ph);
                else
                    return value;
                return d;
            }
            set
            {
                PreviousTagValue = mIssTag.TagValue;
                mIssTag.TagValue = value;
                mValueTime = DateTime.Now;
                NotifyPropertyChanged("Value");
                NotifyPropertyChanged("TagValue");
                var evnt = TagValueChanged;
                if (evnt != null)
                    evnt(this, value);
            }
        }

        /// <summary>The received value before the last one.</summary>
        public object PreviousTagValue { get; private set; }

        /// <summary>The value as shown: the enum display text for enum tags, else the value.</summary>
        public object DisplayValue
        {
            get
            {
                object value = Value;
                if (EnumXLator != null && value != null)
                {
                    foreach (DictionaryEntry entry in EnumXLator)
                    {
                        var ev = (DODLEnumValue)entry.Value;
                        if (ev.EnumStringValue == value.ToString() || ev.EnumIntValue.ToString(CultureInfo.InvariantCulture) == value.ToString())
                            return ev.DisplayValue ?? ev.EnumStringValue;
                    }
                }
                return value;
            }
        }

        /// <summary>The value in the units the user sees (as Value); setting it stores a value the user entered.</summary>
        public object UserValue
        {
            get { return Value; }
            set { Value = value; }
        }

        /// <summary>Whether the user may change the tag (taken from its parameter's Enabled).</summary>
        public bool Enabled { get; set; }

        public DateTime ValueTime
        {
            get { return mValueTime; }
            set
            {
                mValueTime = value;
                NotifyPropertyChanged("ValueTime");
            }
        }

        #endregion Values

        #region Subscription

        /// <summary>Adds a subscriber; the first one asks the client for the current value.</summary>
        public void AddRef()
        {
            mRefCount++;
            if (mRefCount == 1 && Client != null && Client.IsConnectedToMeter)
                Client.RequestTagUpdate(this);
        }

        public void Release()
        {
            if (mRefCount > 0)
                mRefCount--;
        }

        #endregion Subscription

        #region Conversions

        public static implicit operator IssTag(WPFIssTag tag)
        {
            return tag == null ? null : tag.mIssTag;
        }

        public byte[] ToByteArray(ESerializeType serializeType)
        {
            return mIssTag.ToByteArray(serializeType);
        }

        /// <summary>The ISS data type of a parameter type of a .def file (Float, Double, Int32, Bool, String, Enum ...).</summary>
        public static EDataType ParmNameToEDataType(string parmType)
        {
            string t = (parmType ?? string.Empty).ToUpperInvariant();
            if (t.Contains("FLOAT") || t.Contains("DOUBLE") || t.Contains("REAL"))
                return EDataType.APP_FLOAT;
            if (t.Contains("BOOL"))
                return EDataType.APP_BOOLEAN;
            if (t.Contains("ENUM") || t.Contains("CHOICE"))
                return EDataType.dtEnumeration;
            if (t.Contains("INT") || t.Contains("LONG") || t.Contains("SHORT") || t.Contains("BYTE"))
                return EDataType.APP_INT;
            return EDataType.APP_STRING;
        }

        public override string ToString()
        {
            return Name + " = " + Value;
        }

        #endregion Conversions

        #region Events

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        [field: NonSerialized]
        public event DataEventHandler TagValueChanged;

        public void NotifyPropertyChanged(string property)
        {
            var evnt = PropertyChanged;
            if (evnt != null)
                evnt(this, new PropertyChangedEventArgs(property));
        }

        #endregion Events
    }
}
