/*
 * Keeps one meter configuration value with its names, unit and timestamp in a serializable form.
 * Set fills it from a live WPFIssTag, and GetAsTag turns it back into a new tag. GetAsTag takes
 * the data type from a TagNameMap lookup by Name, because the definition is not kept.
 */
using System;
using System.ComponentModel;
using Midafen.Languages;
using PrireRia.ISS;
using System.Windows;
using SonicExplorerUtils.TagMap;
using PrireRia;

namespace WPF.PL.WPFMain.Windows.Main.DataLogging
{
    [Serializable]
    public class ConfigurationParameter : INotifyPropertyChanged
    {   

        [NonSerialized]
        private LanguageManager mLanguage;

        public ConfigurationParameter(WPFIssTag tag)
        {
            mLanguage = Application.Current.Resources["LangNew"] as LanguageManagerEx;
            Set(tag);
        }
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public string GenericName{ get;set;} 

        // For things like SmaL/LarGTreshold, we can show the right name and not just copy them
        // literally.
        public string Label{ get;set;}

        public string Name { get; set; }

        public string Unit { get; set; }

        public object Value { get; set; }

        public DateTime ValueTime{get;set;}

        public WPFIssTag GetAsTag(TagNameMap namemap)
        {
            // FirmwareParameter, Package etc. don't matter to the meters.
            ISSLib.Tag.IssTag tag = new ISSLib.Tag.IssTag(Name);
            tag.Definition.DataType = WPFIssTag.ParmNameToEDataType(namemap[Name].DataType);
            WPFIssTag mytag = new WPFIssTag(mLanguage) { Name = Name, Label = Label,GenericName=GenericName, Unit = Unit, mIssTag=tag,ValueTime = ValueTime}; // We don't save the definition
            // Any exception here, such as Value being null, leaves the returned tag without a
            // value instead of failing the whole conversion.
            try
            {
                String s = Value.ToString();
                // && binds tighter than ||, so the value is copied for any type other than Char,
                // Boolean and ApplicationTestSetting, and for those three only when its text is
                // not empty.
                if (mytag.Definition.DataType != ISSLib.Enums.EDataType.Char 
                    && mytag.Definition.DataType != ISSLib.Enums.EDataType.Boolean 
                    && mytag.Definition.DataType != ISSLib.Enums.EDataType.ApplicationTestSetting
                    || !s.Equals(string.Empty))
                {
                    mytag.Value = Value;
                }
            }
            catch (Exception)
            {
                // Skip these tags
            }
            return mytag;

        }

        // Refresh the object's contents with those of the specified tag.
        public void Set(WPFIssTag tag)
        {
            Name = tag.Name;
            // An empty or null label falls back to the generic name.
            Label = string.IsNullOrEmpty(tag.Label)?tag.GenericName:tag.Label;
            GenericName = tag.GenericName;
            Value = tag.Value;
            ValueTime = tag.ValueTime;
            Unit = tag.Unit;
            RaisePropertyChanged("Value");
            RaisePropertyChanged("ValueTime");
        }

        public void RaisePropertyChanged(String sPropertyName)
        {
                if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs(sPropertyName)); }
        }
    }
}
