/*
 * Holds one logged column's meter name, tag name, label and unit, plus a flag for whether the
 * column is graphed.
 */
using System;

namespace WPF.PL.WPFMain.Windows.Main.DataLogging
{
    [Serializable]
    public class DataLoggingHeaderItem
    {
        public DataLoggingHeaderItem(string sMeterName, string sTagName, string label, string sUnit)
        {
            MeterName = sMeterName;
            TagName = sTagName;
            Label = label;
            Unit = sUnit;
        }

        public bool IsGraphValue;
        public string Label, MeterName, TagName, Unit;

        /// <summary>
        /// Built as "meter|tag". For example, meter "M1" and tag "Flow" give "M1|Flow". A "|"
        /// inside either name makes the split point ambiguous.
        /// </summary>
        public string Description
        {
            get
            {
                return MeterName + "|" + TagName;
            }
        }
    }

}
