/*
 * Holds the helper structures used while rendering charts. DataInfo gathers per-chart counts,
 * value extremes and X/Y/Z ranges. In those ranges NaN in a bound means "not set yet", so Reset
 * followed by Range calls rebuilds a range from scratch. ValueLabels turns a numeric or date range
 * into parallel arrays of tick positions and display strings, using linear, calendar-aligned or
 * logarithmic stepping depending on the axis. MeshInfo carries raw 3D mesh arrays, converts them
 * to a WPF MeshGeometry3D, transforms them in place and joins two meshes while re-basing triangle
 * indices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace C1.WPF.C1Chart
{
    using System.Globalization;

    /// <summary>
    /// support class for rendering
    /// </summary>
    internal struct DataInfo
    {
        /// <summary>
        /// Number of rows; the 3D renderer reads one series per row, each with NCols points.
        /// </summary>
        public int NRows;
        public int NCols;
        public int n1;

        /// <summary>
        /// The 3D renderer reads only index 0 of these extremes as the value-axis range, multiplied
        /// by 100 for percentage stacking.
        /// </summary>
        public double[] Maxvals;
        public double[] Minvals;
        public double[] Posvals;
        public double[] Negvals;

        /// <summary>
        /// column Totals, used when
        /// stacking for scaling
        /// </summary>
        public double[,] Totals;
        public double Xmin;
        public double Xmax;
        public double Ymin;
        public double Ymax;
        public double Zmin;
        public double Zmax;
        public double Amin;
        public Size Crange;
        public Size Xrange;
        public Size Yrange;
        public bool IsEmptyRange;
        public bool Horizontal;

        /// <summary>
        /// Resets the X, Y and Z ranges.
        /// </summary>
        public void Reset()
        {
            // NaN marks each bound as unset, so the next Range call for that coordinate takes its
            // values unconditionally.
            Xmin =  Double.NaN;
            Xmax =  Double.NaN;
            Ymin = Double.NaN;
            Ymax = Double.NaN;
            Zmin = Double.NaN;
            Zmax = Double.NaN;
        }

        /// <summary>
        /// Extends the range of the specified coordinate.
        /// </summary>
        /// <param name="coord">The coord.</param>
        /// <param name="initialZMin">The initial min.</param>
        /// <param name="yvalue">The yvalue.</param>
        public void Range(ValueCoordinate coord, double initialZMin, double yvalue)
        {
            // Only the chosen coordinate changes, and the two bounds widen independently: the
            // second argument can only lower the minimum and the third can only raise the maximum.
            // Example after Reset: Range(Y, 2, 5) gives Ymin 2 and Ymax 5; Range(Y, 3, 4) changes
            // nothing; Range(Y, -1, 4) lowers Ymin to -1. Any other coordinate value leaves every
            // range untouched.
            switch (coord)
            {
                case ValueCoordinate.X:
                    if (yvalue > Xmax || Double.IsNaN(Xmax))
                        Xmax = yvalue;
                    if (initialZMin < Xmin || Double.IsNaN(Xmin))
                        Xmin = initialZMin;
                    break;
                case ValueCoordinate.Y:
                    if (yvalue > Ymax || Double.IsNaN(Ymax))
                        Ymax = yvalue;
                    if (initialZMin < Ymin || Double.IsNaN(Ymin))
                        Ymin = initialZMin;
                    break;
                case ValueCoordinate.Z:
                    if (yvalue > Zmax || Double.IsNaN(Zmax))
                        Zmax = yvalue;
                    if (initialZMin < Zmin || Double.IsNaN(Zmin))
                        Zmin = initialZMin;
                    break;
            }

        }
    }

    /// <summary>
    /// Suppoort 3D label values
    /// </summary>
    internal struct ValueLabels
    {
        /// <summary>
        /// Parallel arrays: position i in ValuesList is shown with the text at index i in
        /// DisplayValue.
        /// </summary>
        public double[] ValuesList;
        public string[] DisplayValue;

        /// <summary>
        /// Creates labels for the specified range.
        /// </summary>
        /// <param name="min">The minimum.</param>
        /// <param name="max">The maximum.</param>
        /// <returns></returns>
        public static ValueLabels Create(double min, double max)
        {
            // Without an axis, Create takes the plain linear path, and the step is picked from the
            // range alone.
            return Create(min, max, null);
        }

        /// <summary>
        /// Creates labels for the specified values.
        /// </summary>
        /// <param name="ax">The ax.</param>
        /// <param name="values">The values.</param>
        /// <returns></returns>
        public static ValueLabels GetLabels(IAxis ax , object[] values) 
        {
            // Builds category labels: each value sits at its index (0, 1, 2 for three values), not
            // at a numeric position. Only the text depends on the value, formatted by the axis
            // when one is given and by ToString otherwise.
            ValueLabels lb = new ValueLabels();
            int count = values.Length;
            lb.ValuesList = new double[count];
            lb.DisplayValue = new string[count];
            if (ax != null)
            {
                for (int i = 0; i < count; i++)
                {
                    lb.ValuesList[i] = i;
                    lb.DisplayValue[i] = ax.FormatAnnotation(values[i]);
                }
            }
            else
            {
                for (int i = 0; i < count; i++)
                {
                    lb.ValuesList[i] = i;
                    lb.DisplayValue[i] = values[i].ToString();
                }
            }
            return lb;
        }

        /// <summary>
        /// Labels for time span
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <param name="ax"></param>
        /// <returns></returns>
        public static ValueLabels CreateTimeLabels(double min, double max, IAxis ax)
        {
            // Inputs are OLE Automation dates, so their difference is in days. The candidate step
            // splits the range over the axis's major count, in seconds (86400 per day) and then
            // ticks (10^7 per second). For a 10-day range and 5 majors that is 172800 s, two days.
            // With MajorUnit NaN, TimeAxis.GetTimeStep picks the step from that span and the
            // format; otherwise MajorUnit counts days. ax is dereferenced unchecked; Create calls
            // this only with a non-null time axis.
            DateTime tmin = OADateToDateTime(min);
            DateTime tmax = OADateToDateTime(max);
            ValueLabels v = new ValueLabels();
            string formatString = ax.AnnoFormat;
            int n = ax.GetMajorCount();
            decimal step = (decimal)(86400 * (max - min) / n);
            TimeSpan span  = TimeSpan.FromTicks((long) (step * 10000000));
            TimeSpan stepValue = double.IsNaN(ax.MajorUnit) ? TimeAxis.GetTimeStep(span, formatString) : TimeSpan.FromDays(ax.MajorUnit);
            long ticksBy = stepValue.Ticks;

            // The snapped start and end replace min and max only when CalcDate returns a finite
            // number; otherwise the raw bounds stay.
            double minDt = TimeAxis.CalcDate(min, stepValue.TotalDays ,false);
            if (!double.IsInfinity(minDt) && !double.IsNaN(minDt))
                min = minDt;

            double maxDt = TimeAxis.CalcDate(max, stepValue.TotalDays, true);
            if (!double.IsInfinity(maxDt) && !double.IsNaN(maxDt))
                max = maxDt;

            DateTime dt = OADateToDateTime(min);
            List<double> keepValues = new List<double>();
            List<string> keepStrs = new List<string>();

            // Automatic steps of a year or more fall on January 1, starting with the first one at
            // or after the original minimum tmin, not the snapped min. The year count is the whole
            // number of 365-day periods, so a 400-day step advances one year at a time.
            if (stepValue.TotalDays >= 365 && double.IsNaN(ax.MajorUnit))
            {
                dt = new DateTime(tmin.Year, 1, 1);
                if (dt < tmin)
                    dt = dt.AddYears(1);
                int year = (int)(stepValue.TotalDays / 365);
                for (DateTime date = dt; date <= tmax; date = date.AddYears(year))
                {
                    double value = date.ToOADate() ;
                    keepValues.Add(value);
                    keepStrs.Add(date.ToString(formatString));
                }
            }
            else if (stepValue.TotalDays >= 30 && double.IsNaN(ax.MajorUnit))
            {
                // Automatic steps of 30 days or more fall on the first of a month, from the first
                // at or after tmin, advancing by whole 30-day periods, so a 45-day step advances
                // one month.
                dt = new DateTime(tmin.Year, tmin.Month, 1);
                if (dt < tmin)
                    dt = dt.AddMonths(1);
                int month = (int)(stepValue.TotalDays / 30);
                for (DateTime date = dt; date <= tmax; date = date.AddMonths(month))
                {
                    double value = date.ToOADate();
                    keepValues.Add(value);
                    keepStrs.Add(date.ToString(formatString));
                }
            }
            else
            {
                // All other steps, including any explicit MajorUnit, start from the snapped
                // minimum and advance by a fixed tick count. Every branch stops after the original
                // maximum tmax.
                for (DateTime date = dt; date <= tmax; date = date.AddTicks(ticksBy))
                {
                    // Uses the local decimal conversion, which measures ticks since the OA epoch
                    // divided by ticks per day.
                    double value = DateTimeToOADate(date);
                    keepValues.Add(value);
                    keepStrs.Add(date.ToString(formatString));
                }
            }
            v.ValuesList = keepValues.ToArray();
            v.DisplayValue = keepStrs.ToArray();
            return v;
        }

        /// <summary>
        /// Tick count of OA date 0, the epoch both helpers below measure from.
        /// </summary>
        static long _oaDateNumTick = DateTime.FromOADate(0).Ticks;
        static double DateTimeToOADate(DateTime tv)
        {
            // Fractional days since the epoch, computed in decimal to keep the sub-day part; dates
            // before the epoch give negative values.
            decimal d = tv.Ticks - _oaDateNumTick;
            d /= TimeSpan.FromDays(1).Ticks;
            return (double)((double)d);
        }

        static DateTime OADateToDateTime(double value)
        {
            // Inverse of DateTimeToOADate: days times ticks per day plus the epoch ticks,
            // truncated to a whole tick by the long cast.
            decimal d = ((decimal)value * TimeSpan.FromDays(1).Ticks) + _oaDateNumTick;
            return new DateTime((long)d);
        }

        /// <summary>
        /// Creates labels for the specified range of the axis.
        /// </summary>
        /// <param name="min">The minimum.</param>
        /// <param name="max">The maximum.</param>
        /// <param name="ax">The ax.</param>
        /// <returns></returns>
        public static ValueLabels Create(double min, double max, IAxis ax)
        {
            return Create(min, max, ax, 0);
        }

        /// <summary>
        /// Create value labels for axis
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <param name="ax"></param>
        /// <param name="step"></param>
        /// <returns></returns>
        public static ValueLabels Create(double min, double max, IAxis ax, double step)
        {
            // Time axes go entirely to CreateTimeLabels, and axes with a LogBase go to
            // CreateLogAxisLabels; everything else gets evenly spaced labels.
            if (ax != null && ax.IsTime)
                return CreateTimeLabels(min, max, ax);
            ValueLabels v = new ValueLabels();
            double range = max - min;
            // A zero range yields one label at min, so the division by step below is never
            // reached.
            if (range == 0)
            {
                v.ValuesList = new double[] { min };
                v.DisplayValue = new string[1];
                if (ax != null)
                    v.DisplayValue[0] = ax.FormatAnnotation(min);
                else
                    v.DisplayValue[0] = min.ToString(CultureInfo.CurrentCulture);
                return v;
            }

            int i0;
            if (ax != null)
            {
                if (double.IsNaN(ax.LogBase))
                {
                    // With an axis and no MajorUnit, a non-zero step argument is kept. A zero step
                    // becomes a nice number near twice the per-major spacing k, with two smaller
                    // attempts while the result is still below k. A set MajorUnit overrides any
                    // step argument.
                    i0 = Utils.GetSignificantDigits(range);
                    double k = range / ax.GetMajorCount();
                    double minorUnit = ax.MajorUnit;
                    if (double.IsNaN(minorUnit))
                    {
                        if (step == 0)
                        {
                            step = Utils.GetNiceNumber(2 * k, -i0, true);

                            if (step < k)
                                step = Utils.GetNiceNumber(k, -i0 + 1, false);
                            if (step < k)
                                step = Utils.GetNiceNumber(k);
                        }
                    }
                    else
                        step = minorUnit;
                }
                else
                    return CreateLogAxisLabels(min, max, ax);
            }


            // Any step still zero falls back to a tenth of a nice number for the whole range.
            if (step == 0)
                step = Utils.GetNiceNumber(range) * 0.1;
            // Label count is the number of whole steps in the range plus one: min 0, max 2, step
            // 0.5 gives 5 labels.
            int n = (int)(range / step) + 1;
            v.ValuesList = new double[n];
            v.DisplayValue = new string[n];

            // The long cast truncates toward zero, flooring a positive quotient and ceiling a
            // negative one, and the correction makes min1 the first multiple of step at or above
            // min. Example: min 0.3, step 0.5 gives k1 0 and min1 0, bumped to 0.5. Min -0.7 gives
            // k1 -1 and min1 -0.5, with no bump.
            long k1 = (long)(min / step);
            double min1 = k1 * step;
            if (min1 < min)
                min1 += step;

            for (int i = 0; i < n; i++)
            {
                // Rounding to 14 decimals strips accumulated floating-point error such as
                // 0.30000000000000004 before formatting.
                double xvalue = Math.Round(min1 + step * i, 14);
                v.ValuesList[i] = xvalue;
                if (ax != null)
                {
                    v.DisplayValue[i] = ax.FormatAnnotation(v.ValuesList[i]);
                }
                else
                {
                    v.DisplayValue[i] = v.ValuesList[i].ToString(CultureInfo.CurrentCulture);
                }
            }
            return v;

        }

        /// <summary>
        /// Computes the positions of the tick marks on a log axis,
        /// or null if the computation fails.
        /// </summary>
        /// <param name="min">The min.</param>
        /// <param name="max">The max.</param>
        /// <param name="step">The step.</param>
        /// <param name="ax">The ax.</param>
        /// <param name="limitTicks">if set to <c>true</c> [limit ticks].</param>
        /// <returns></returns>
        public static double[] ComputeAxisValues(double min, double max, double step, IAxis ax, bool limitTicks)
        {
            // Ticks are built power by power: for each n from floor(log min) to ceil(log max), the
            // values base^n * (1 + i*lstep) for i*lstep below base-1, kept only inside [min, max].
            // Any exception is swallowed and null is returned, which CreateLogAxisLabels handles
            // by labelling just min and max.
            double[] res = null;
            double logbase = ax.LogBase;

            try
            {
                // Get range of power for log axis
                int minN = (int)Math.Floor(Math.Log(min, logbase));
                int maxN = (int)Math.Ceiling(Math.Log(max, logbase));
                int i;

                // Without an explicit step only i = 0 passes the inner test, giving one tick per
                // power. A step passed in (MajorUnit) subdivides each power and turns off the
                // major-count thinning below. Steps above the base are clamped to it, and a
                // non-positive step returns null.
                double lstep = logbase;
                if (!double.IsNaN(step))
                {
                    // If specified, ax.MajorUnit is always a "minor" unit
                    lstep = step;

                    // Signal that this is based on minor unit
                    limitTicks = false;
                }

                if (lstep > logbase)
                    lstep = logbase;

                if (lstep <= 0)
                    return res;

                // Tic mark values would have ceil((maxN-minN) * logbase/lstep) entries, unless 
                // some would exceed limits
                int nticks = (int)(((maxN - minN) + 1) * logbase / lstep);

                // If we have too many, try rounded (sig1) values
                if (nticks > 128)
                {
                    // Over 128 ticks, the step becomes a tenth or fifth of the base when the base
                    // is a power of 10 or 5, else a sixteenth. If that still exceeds 128, one tick
                    // per power is used. Example: base 10, range 1 to 10^20, step 1: 21*10 = 210
                    // ticks, lstep 1 again gives 210, so lstep returns to 10.
                    if (CanDivide(logbase, 10))
                    {
                        lstep = logbase / 10;
                    }
                    else if (CanDivide(logbase, 5))
                    {
                        lstep = logbase / 5;
                    }
                    else
                    {
                        lstep = logbase / 16;
                    }

                    nticks = (int)(((maxN - minN) + 1) * logbase / lstep);

                    if (nticks > 128)
                    {
                        lstep = logbase;
                    }
                }


                // For log scale, skipping major ticks when requested
                int skip = 1;
                int n;
                // With thinning on, only every skip-th power is visited so the count stays near
                // the axis's major count. 9 ticks and 2 majors give skip 5, visiting minN and
                // minN+5.
                if (limitTicks)
                {
                    n = ax.GetMajorCount();
                    if (nticks > n)
                        skip = (nticks / n) + 1;
                }

                double[] values = new double[nticks];
                int ntics1 = 0;
                for (n = minN; n <= maxN; n += skip)
                {
                    double xmin = Math.Pow(logbase, n);
                    // Example with base 10, min 1, max 1000 and lstep 1: ticks 1..9, 10..90,
                    // 100..900 and 1000; larger values from the last power are dropped.
                    for (i = 0; i * lstep < (logbase - 1); i++)
                    {
                        double val = xmin * (1 + (i * lstep));
                        if (val >= min && val <= max)
                        {
                            values[ntics1] = val;
                            ntics1++;
                        }
                    }
                }
                // The buffer is trimmed to the values actually stored.
                res = new double[ntics1];
                Array.Copy(values, res, ntics1);
            }
            catch
            {
            }
            return res;
        }

        /// <summary>
        /// Create value labels for axis
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <param name="ax"></param>
        /// <returns></returns>
        public static ValueLabels CreateLogAxisLabels(double min, double max, IAxis ax)
        {
            // Falls back to two labels at min and max when ComputeAxisValues returns null.
            ValueLabels v = new ValueLabels();

            v.ValuesList = ComputeAxisValues(min, max, ax.MajorUnit, ax, true);
            if (v.ValuesList != null)
            {
                int n = v.ValuesList.Length;
                v.DisplayValue = new string[n];
                for (int i = 0; i < n; i++)
                {
                    v.DisplayValue[i] = ax.FormatAnnotation(v.ValuesList[i]);
                }
            }
            else
            {
                v.ValuesList = new double[] { min, max };
                int n = v.ValuesList.Length;
                v.DisplayValue = new string[n];
                for (int i = 0; i < n; i++)
                {
                    v.DisplayValue[i] = ax.FormatAnnotation(v.ValuesList[i]);
                }
            }
            return v;
        }

        /// <summary>
        /// Determines whether the numerator is a power of the denominator.
        /// </summary>
        /// <param name="numerator">The numerator.</param>
        /// <param name="denominator">The denominator.</param>
        /// <returns></returns>
        static bool CanDivide(double numerator, double denominator)
        {
            // Needs the numerator to be an exact multiple, then divides until the quotient is at
            // most 1; only a quotient landing exactly on 1 counts. Examples: (100, 10) goes 10
            // then 1, true; (20, 10) goes 2 then 0.2, false; (10, 10) gives 1 at once, true.
            if ((numerator % denominator) == 0.0)
            {
                double q = numerator / denominator;
                while (q > 1)
                    q /= denominator;

                return q == 1.0;
            }
            return false;
        }
    }

    /// <summary>
    /// suppor class for mesh generator
    /// </summary>
    internal struct MeshInfo
    {
        public System.Windows.Media.Media3D.Point3D[] Positions;
        public System.Windows.Media.Media3D.Vector3D[] Normals;
        public int[] TriangleIndices;
        public System.Windows.Point[] TextureCoordinates;
        /// <summary>
        /// Counts toward IsEmpty alongside Positions.
        /// </summary>
        public System.Windows.Media.Media3D.Point3D[] MaterialCoordinates;
        public System.Windows.Media.Media3D.Point3D[] SideVertices;
        /// <summary>
        /// Gets whether the mesh is empty; setting it clears the mesh.
        /// </summary>
        public bool IsEmpty
        {
            // Empty only when both Positions and MaterialCoordinates are null; the other arrays
            // are not checked. The setter clears both whatever value is assigned.
            get { return Positions == null && MaterialCoordinates == null; }
            set
            {
                Positions = null;
                MaterialCoordinates = null;
            }
        }

        /// <summary>
        /// Empty mesh
        /// </summary>
        public static MeshInfo Empty = new MeshInfo();

        /// <summary>
        /// convert to geometry
        /// </summary>
        /// <returns></returns>
        public System.Windows.Media.Media3D.MeshGeometry3D ToGeometry()
        {
            // Each non-null array is copied into a new WPF collection; null arrays leave the
            // matching geometry property null.
            return new System.Windows.Media.Media3D.MeshGeometry3D()
            {
                Positions = Positions == null ? null : new System.Windows.Media.Media3D.Point3DCollection(Positions),
                Normals = Normals == null ? null : new System.Windows.Media.Media3D.Vector3DCollection(Normals),
                TextureCoordinates = TextureCoordinates == null ? null : new System.Windows.Media.PointCollection(TextureCoordinates),
                TriangleIndices = TriangleIndices == null ? null : new System.Windows.Media.Int32Collection(TriangleIndices),
            };
        }


        /// <summary>
        /// Transform mesh
        /// </summary>
        /// <param name="m3"></param>
        public void Transform(System.Windows.Media.Media3D.Matrix3D m3)
        {
            // Matrix3D.Transform on an array rewrites its elements in place, so any struct copy
            // sharing these arrays sees the change. Normals use the same matrix; vector transforms
            // ignore its translation part.
            if (Positions != null)
                m3.Transform(Positions);

            if (Normals != null)
                m3.Transform(Normals);
        }

        /// <summary>
        /// These counts treat a null array as zero-length, so Combine can merge partly filled
        /// meshes.
        /// </summary>
        private int NPositions
        {
            get { return Positions != null ? Positions.Length : 0; }
        }

        private int NNormals
        {
            get { return Normals != null ? Normals.Length : 0; }
        }

        private int NTriangleIndices
        {
            get { return TriangleIndices != null ? TriangleIndices.Length : 0; }
        }

        private int NTextureCoordinates
        {
            get { return TextureCoordinates != null ? TextureCoordinates.Length : 0; }
        }

        /// <summary>
        /// Combine 2 meshers together
        /// </summary>
        /// <param name="mesh0"></param>
        /// <param name="mesh1"></param>
        /// <returns></returns>
        public static MeshInfo Combine(MeshInfo mesh0, MeshInfo mesh1)
        {
            // Concatenates each array with mesh0's entries first. mesh1's triangle indices are
            // shifted by mesh0's position count so they still point at mesh1's vertices. Example:
            // with 4 positions in mesh0, a mesh1 index 2 becomes 6.
            MeshInfo res = new MeshInfo();

            // number of points
            int np0 = mesh0.NPositions;
            int np1 = mesh1.NPositions;
            int nn0 = mesh0.NNormals;
            int nn1 = mesh1.NNormals;
            int ntc0 = mesh0.NTextureCoordinates;
            int ntc1 = mesh1.NTextureCoordinates;
            int nti0 = mesh0.NTriangleIndices;
            int nti1 = mesh1.NTriangleIndices;

            // combined data
            System.Windows.Media.Media3D.Point3D[] comb_p = new System.Windows.Media.Media3D.Point3D[np0 + np1];
            System.Windows.Media.Media3D.Vector3D[] comb_n = new System.Windows.Media.Media3D.Vector3D[nn0 + nn1];
            System.Windows.Point[] comb_tc = new System.Windows.Point[ntc0 + ntc1];
            int[] comb_ti = new int[nti0 + nti1];

            // combine
            for (int i = 0; i < np0; i++) comb_p[i] = mesh0.Positions[i];
            for (int i = 0; i < np1; i++) comb_p[i + np0] = mesh1.Positions[i];

            for (int i = 0; i < nn0; i++) comb_n[i] = mesh0.Normals[i];
            for (int i = 0; i < nn1; i++) comb_n[i + nn0] = mesh1.Normals[i];

            for (int i = 0; i < ntc0; i++) comb_tc[i] = mesh0.TextureCoordinates[i];
            for (int i = 0; i < ntc1; i++) comb_tc[i + ntc0] = mesh1.TextureCoordinates[i];

            for (int i = 0; i < nti0; i++) comb_ti[i] = mesh0.TriangleIndices[i];
            for (int i = 0; i < nti1; i++) comb_ti[i + nti0] = mesh1.TriangleIndices[i] + np0;

            // The new mesh
            res.Positions = comb_p;
            res.TriangleIndices = comb_ti;

            // Positions and indices are always assigned, possibly empty, while normals and texture
            // coordinates stay null when neither input had any.
            if (comb_tc.Length > 0)
                res.TextureCoordinates = comb_tc;

            if (comb_n.Length > 0)
                res.Normals = comb_n;

            return res;
        }

    }


}
