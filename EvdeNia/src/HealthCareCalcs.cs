/*
 * Static numeric helpers for path data: asymmetry ratios, averages, and beam angles read as
 * doubles from PathAngle tags of one IO number. Tag reads go through GetTagValue, which turns a
 * missing or unparsable tag into 0, so the tag-based methods return 0 for absent paths instead of
 * failing.
 */
using System;
using System.Linq;
using PrireRia.ISS;
using PrireRia.Utils;


namespace EvdeNia
{
    public static class HealthCareCalcs
    {
        /// <summary>
        /// Multiplying degrees by this value gives radians.
        /// </summary>
        public static double PI180 = Math.PI/180;

        /// <summary>
        /// Returns the largest over the smallest absolute value, so [2, -4, 8] gives 8 / 2 = 4. It
        /// returns 0 when minvelocity is true or any value is zero.
        /// </summary>
        public static double AxialAsymmetry(double[] paths, bool minvelocity)
        {
            var aa = 0.0;

            if (minvelocity == false)
            {
                double largest=Double.MinValue;
                double smallest = Double.MaxValue;

                for (int i = 0; i < paths.Length; i++)
                {
                    largest = Math.Max(largest,Math.Abs(paths[i]));
                    smallest = Math.Min(smallest, Math.Abs(paths[i]));
                }

                if (smallest != 0)
                {
                    aa = largest/smallest;
                }
             }

             return aa;
            }

        /// <summary>
        /// Ratio of the two arrays' means, so means 10 and 8 give 1.25. It returns 0 when
        /// minvelocity is true or p2's mean is 0. When minvelocity is false both arrays must be
        /// non-empty, because Enumerable.Average throws on an empty sequence.
        /// </summary>
        public static double QSonicAsymmetryCompare(double[] p1, double[] p2, bool minvelocity)
        {
            var qaa = 0.0;

            if (minvelocity == false)
            {
                var avg1 = p1.Average();
                var avg2 = p2.Average(); 

                if (avg2 != 0)
                    qaa = avg1 / avg2;
            }

            return qaa;
        }

        /// <summary>
        /// Mean angle converted to radians, so [30, 60] gives 45 * PI180, about 0.785. Null or
        /// empty input gives 0.
        /// </summary>
        public static double CalcBeamAngle(double[] paths)
        {
            var ba = 0.0;

            if (paths != null && paths.Length != 0)
            {
                ba = GetArrayAverage(paths)*PI180;
            }

            return ba;
        }

        /// <summary>
        /// Returns 0 for null or empty input instead of throwing.
        /// </summary>
        public static double GetArrayAverage(double[] array)
        {
            var avg = 0.0;

            if (array != null && array.Length != 0)
            {
                var sum = 0.0;

                for (var i = 0; i < array.Length; i++)
                    sum += array[i];

                avg = sum/array.Length;
            }

            return avg;
        }

        /// <summary>
        /// Always reads eight slots, Path_1 to Path_8, whatever the path count, and absent tags
        /// give 0. CompareBeamPaths expects arrays of this length.
        /// </summary>
        public static double[] GetAllBeamsPaths(WPFIssTagList tags, int ionumber)
        {
            var casnbeam = new double[8];

            for (var i = 0; i < 8; i++)
            {
                var pathtag = string.Format("MeasAppl$I0{0}$Parameter$SpoolPiece$PathAngle$Path_{1}$Val", ionumber, i + 1);

                casnbeam[i] = GetTagValue(tags, pathtag);
            }

            return casnbeam;
        }

        /// <summary>
        /// Exact element-wise equality over the first eight entries, so both arrays need at least
        /// eight elements.
        /// </summary>
        public static bool CompareBeamPaths(double[] oldbeams, double[] newbeams)
        {
            var same = true;

            for (var i = 0; i < 8; i++)
            {
                if (oldbeams[i] != newbeams[i])
                {
                    same = false;
                    break;
                }
            }

            return same;
        }

        private static double GetTagValue(WPFIssTagList tags, string tagname)
        {
            var tagvalue = 0.0;

            double d;

            if (tags[tagname] != null)
            {
                // Parses the value's text with the current culture.
                if (double.TryParse(tags[tagname].Value.ToString(), out d))
                {
                    tagvalue = d;
                }
            }

            return tagvalue;
        }

        /// <summary>
        /// Takes 0-based path indexes and averages their angles as stored, without the radian
        /// conversion CalcBeamAngle applies. Null or empty input gives 0.
        /// </summary>
        public static double GetAverageBeamAngleByPath(WPFIssTagList tags, int[] paths, int ionumber)
        {
            var avgbeamangle = 0.0;

            if (paths != null && paths.Length != 0)
            {
                var angleofbeams = new double[paths.Length];

                for (var i = 0; i < paths.Length; i++)
                {
                    angleofbeams[i] = 0;

                    var p = paths[i];
                    // path is 0 base
                    var pathtag = string.Format("MeasAppl$I0{0}$Parameter$SpoolPiece$PathAngle$Path_{1}$Val", ionumber,
                        p + 1);

                    angleofbeams[i] = GetTagValue(tags, pathtag);
                }

                avgbeamangle = GetArrayAverage(angleofbeams);
            }

            return avgbeamangle;
        }
    }
}
