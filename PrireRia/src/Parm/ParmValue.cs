using System;

using PrireRia.Utils;

namespace PrireRia.Parm
{
    /// <summary>
    /// Parameter item class. Holds the name,value,oldvalue, definition path and parameter path
    /// </summary>
    public class ParmValue
    {
        public ParmValue()
        {
            Name = string.Empty;
            Value = string.Empty;
            OldValue = string.Empty;
        }
        /// <summary>
        /// Attribute that holds the full name of the parameter item.
        /// </summary>
        public  string Name {get;set;}
        /// <summary>
        /// Attribute that holds the value of the parameter item.
        /// </summary>
        public string Value { get; set; }
        /// <summary>
        /// Attribute that holds the Old value of the parameter item.
        /// Normally holds the ref values and the defulat values If the value is changed.
        /// </summary>
        public string OldValue { get; set; }
        /// <summary>
        /// Attribute that holds the path from the defintion file.
        /// </summary>
        public string DefPath { get; set; }
        /// <summary>
        /// Attribute that holds the path from the Parameter file.
        /// </summary>
        public string ParPath {get;set;}

        public override string ToString()
        {
            return Name;
        }
    }
}
