// Stand-in for ConverterHelper (the chart library's C1.WPF.C1Chart): a plain version with only the members this program calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;

namespace C1.WPF.C1Chart
{
    /// <summary>Named values written as "Name=Value;Name=Value" text (invariant culture) and read back.</summary>
    internal class ConverterHelper : Dictionary<string, object>
    {
        public override string ToString()
        {
            var sb = new System.Text.StringBuilder();
            foreach (var kv in this)
            {
                if (sb.Length > 0)
                    sb.Append(';');
                sb.Append(kv.Key).Append('=').Append(Convert.ToString(kv.Value, System.Globalization.CultureInfo.InvariantCulture));
            }
            return sb.ToString();
        }

        /// <summary>Reads the text back; null when it holds no pair.</summary>
        public static ConverterHelper FromString(string value)
        {
            if (string.IsNullOrEmpty(value))
                return null;
            var helper = new ConverterHelper();
            foreach (var part in value.Split(';'))
            {
                int eq = part.IndexOf('=');
                if (eq > 0)
                    helper[part.Substring(0, eq).Trim()] = part.Substring(eq + 1).Trim();
            }
            return helper.Count > 0 ? helper : null;
        }
    }
}
