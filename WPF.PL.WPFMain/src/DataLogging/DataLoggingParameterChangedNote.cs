/*
 * Records one change of a logged tag's value: the constructor copies the tag's generic and DOM
 * names, previous and current values and the local time, and ToString turns them into a four-line
 * note.
 */
using System;
using PrireRia.ISS;
using System.Windows.Forms.DataVisualization.Charting;
using System.Windows.Forms;

namespace WPF.PL.WPFMain.Windows.Main.DataLogging
{
    /// <summary>
    /// Without this attribute, BinaryFormatter rejects the type and any object graph holding it.
    /// </summary>
    [Serializable]
    public class DataLoggingParameterChangedNote
    {
        public string TagGenericName { get; set; }
        public string TagDOMName { get; set; }
        public object OldValue { get; set; }
        public object NewValue { get; set; }
        public DateTime Time { get; set; }
        public DataLoggingParameterChangedNote(PrireRia.ISS.WPFIssTag tag)
        {
            TagGenericName = tag.GenericName;
            TagDOMName = tag.Name;
            OldValue = tag.PreviousTagValue;
            NewValue = tag.Value;
            // Taken when the note is built, in local time.
            Time = DateTime.Now;
        }

        public override string ToString()
        {
            // The time shows hours, minutes and seconds only, with no date.
            return string.Format("Parameter {0} changed.\r\nTime: {1:HH:mm:ss}\r\nOld Value: {2}\r\nNew Value:{3}",
                                                                            TagGenericName,
                                                                            Time,
                                                                            OldValue,
                                                                            NewValue);
        }
    }
}
