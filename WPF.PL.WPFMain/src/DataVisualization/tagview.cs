/*
 * Wraps one WPFIssTag for data binding, passing through its label, meter, unit and value, and
 * returning empty text (or the current time) when no tag is set. The tag constructor subscribes to
 * the tag's value-change event. Each change raises PropertyChanged for Value, ValueTime and
 * Tooltip so that bound views refresh, while Label, MeterName and Unit are never announced.
 */
using System;
using System.ComponentModel;
using PrireRia.ISS;
using System.Xml.Serialization;
using ISSLib.Tag;
using System.Xml.Schema;
using Midafen; 
using PrireRia.Utils;

namespace WPF.PL.WPFMain.Windows.Main.DataVisualization
{
    public class TagView : INotifyPropertyChanged
    {
        public TagView()
        {
        }
        /// <summary>
        /// Only this constructor subscribes; setting Tag through its property or using the empty
        /// constructor leaves the view without change notifications.
        /// </summary>
        public TagView(WPFIssTag tag)
        {
            this.Name = tag.GenericName;
            this.Tag = tag;
            Tag.TagValueChanged -= mTag_TagValueChanged;
            Tag.TagValueChanged += new ISSLib.Delegates.DataEventHandler(mTag_TagValueChanged);
        }
        
        public string Name { get; set; }
        public WPFIssTag Tag { get; set; }
        public string Label
        {
            get 
            { 
                return Tag == null ? string.Empty : Tag.Label;
            }
        }
        public string MeterName
        {
            get
            {
                return Tag == null ? string.Empty : Tag.MeterName;
            }
        }
        public string Unit
        {
            get
            {
                return Tag == null ? string.Empty : Tag.Unit;
            }
        }
        public object Value
        {
            get
            {
                return Tag == null ? string.Empty : Tag.Value;
            }
        }
        public DateTime ValueTime
        {
            get
            {
                return Tag == null ? DateTime.Now : Tag.ValueTime;
            }
        }
        private string mTooltip;
        public string Tooltip
        {
            get
            {
                if (Tag == null)
                {
                    return string.Empty;
                }
                // The text is rebuilt from the tag on every read, so it always reflects the tag's
                // current value and time.
                mTooltip = String.Format("Meter: {0}\r\nTag Name: {1}\r\nValue: {2}\r\nValue Time:{3}", Tag.MeterName, Tag.GenericName, Tag.Value, Tag.ValueTime);
                return mTooltip;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string sProperty)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(sProperty));
            }
        }

        /// <summary>
        /// Exceptions thrown by binding listeners are logged here and kept from reaching the code
        /// that raised the tag event.
        /// </summary>
        public void mTag_TagValueChanged(object sender, object data)
        {
            try
            {
                RaisePropertyChanged("Value");
                RaisePropertyChanged("ValueTime");
                RaisePropertyChanged("Tooltip");
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
            }
        }
    }
}
