// Stand-in for DataUtils (the chart library's C1.WPF.C1Chart): a plain version with only the members this program calls.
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
    /// <summary>Enumerator helpers for data sources.</summary>
    internal static class DataUtils
    {
        /// <summary>Puts an enumerator before its first item.</summary>
        public static void MoveFirst(IEnumerator e)
        {
            try
            {
                e.Reset();
            }
            catch (NotSupportedException)
            {
            }
        }

        /// <summary>Makes an enumerator of a data view usable: before its first item.</summary>
        public static void FixEnumerator(IEnumerator e)
        {
            MoveFirst(e);
        }
    }
}
