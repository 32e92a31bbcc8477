// Stand-in for TimeAxis (the chart library's C1.WPF.C1Chart): a plain version with only the members this program calls.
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
    /// <summary>Steps and rounding of time axes (values are OLE dates, in days).</summary>
    internal static class TimeAxis
    {
        static readonly TimeSpan[] Steps =
        {
            TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(5), TimeSpan.FromSeconds(15), TimeSpan.FromSeconds(30),
            TimeSpan.FromMinutes(1), TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(15), TimeSpan.FromMinutes(30),
            TimeSpan.FromHours(1), TimeSpan.FromHours(3), TimeSpan.FromHours(6), TimeSpan.FromHours(12),
            TimeSpan.FromDays(1), TimeSpan.FromDays(7), TimeSpan.FromDays(30), TimeSpan.FromDays(365)
        };

        /// <summary>The smallest round step not below <paramref name="span"/>.</summary>
        public static TimeSpan GetTimeStep(TimeSpan span, string format)
        {
            foreach (var s in Steps)
                if (s >= span)
                    return s;
            long years = (long)Math.Ceiling(span.TotalDays / 365);
            return TimeSpan.FromDays(365 * years);
        }

        /// <summary>Rounds a date (in days) down, or up when <paramref name="up"/>, to a multiple of the step (in days).</summary>
        public static double CalcDate(double value, double stepDays, bool up)
        {
            if (stepDays <= 0 || double.IsNaN(value))
                return value;
            double n = value / stepDays;
            return (up ? Math.Ceiling(n) : Math.Floor(n)) * stepDays;
        }
    }
}
