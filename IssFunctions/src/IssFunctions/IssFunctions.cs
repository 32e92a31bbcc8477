/*
 * Named numeric functions are evaluated from an ArrayList of loosely typed arguments. Evaluate
 * lowercases the name and dispatches to a private helper. Each helper turns the arguments into
 * doubles with GetDoublesList, unpacks them by position (often a leading count n followed by n
 * values), and forwards them to Midafen.Lib.Math routines. IsCustomFunction reports which names
 * are recognised, some of them only when its mcl flag is set. Errors never propagate: helpers
 * return NaN or 0, and the only shared state is the read-only parsing culture.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Collections.Generic;

using Midafen.Lib.Math;

using DciMath = Midafen.Lib.Math;

namespace IssFunctions
{
    public static class IssFunctions
    {
        /// <summary>
        /// Parsing always uses en-US rules whatever the machine culture is, so "1.5" reads as 1.5
        /// everywhere and "1,5" is rejected rather than read as 1.5.
        /// </summary>
        static readonly CultureInfo mCulture = new CultureInfo("en-US");

        /// <summary>
        /// The boxed result type depends on the function: double for most, short for the path
        /// counts and path status, double? for sr, and string or double for gettime. Because every
        /// helper catches its own exceptions, a failing calculation comes back as NaN or 0 from the
        /// helper rather than reaching the catch below.
        /// </summary>
        public static object Evaluate(string functionName, ArrayList parameters)
        {
            try
            {
                // Matching is case-insensitive through a current-culture ToLower, so every case
                // label must be written in lowercase. A null name throws here and ends at the
                // final return 0.
                switch (functionName.ToLower())
                {
                    case "minimum":
                        return MinFromArray(parameters);
                    case "minimumrange":
                        return MinFromArrayWithSize(parameters);
                    case "maximum":
                        return MaxFromArray(parameters);
                    case "maximumrange":
                        return MaxFromArrayWithSize(parameters);
                    case "sum":
                        return SumFromArray(parameters);
                    case "sumrange":
                        return SumFromArrayWithSize(parameters);
                    case "average":
                        return AverageFromArray(parameters);
                    case "averagerange":
                        return AverageFromArrayWithSize(parameters);

                    case "axpaths":
                        return AxialPaths(parameters);
                    case "swpaths":
                        return SwirlPaths(parameters);
                    case "hspaths":
                        return HalfSquarePaths(parameters);

                    case "asymfactax":
                        return CalculateAsymmetryFactorForAxialAsymmetry(parameters);
                    case "asymfactrightleft":
                        return CalculateAsymmetryFactorForRightLeftAsymmetry(parameters);
                    case "asymfacttopbottom":
                        return CalculateAsymmetryFactorForTopBottomAsymmetry(parameters);
                    // Two names share one handler here, so "flowprofilefactor" gives exactly the
                    // same result as "fpfaxsw".
                    case "flowprofilefactor":
                    case "fpfaxsw":
                        return CalculateFlowProfileFactorForAxialSwirlPaths(parameters);
                    case "fpfaxhs":
                        return CalculateFlowProfileFactorForAxialHalfSquarePaths(parameters);
                    case "fpfswhs":
                        return CalculateFlowProfileFactorForSwirlHalfSquarePaths(parameters);
                    case "performance":
                        return CalculatePerformance(parameters);
                    case "performanceavg":
                        return CalculatePerformanceAverage(parameters);
                    case "ratio":
                        return CalculateRatio(parameters);
                    case "rtdiff":
                        return CalculateRelativeTimingDifference(parameters);
                    case "rtdiffpath":
                        return CalculateRelativeTimingDifferenceForOnePath(parameters);
                    case "snr1":
                        return CalculateSignalNoiseRatioType1(parameters);
                    case "snr2":
                        return CalculateSignalNoiseRatioType2(parameters);
                    case "snr3":
                        return CalculateSignalNoiseRatioType3(parameters);
                    case "snratio":
                        return CalculateSignalNoiseRatio(parameters);
                    case "swirlangle1":
                        return CalculateSwirlAngleForOneSwirlPair(parameters);
                    case "swirlangle2":
                        return CalculateSwirlAngleForTwoSwirlPairs(parameters);
                    case "swirlangle":
                        return CalculateSwirlAngle(parameters);
                    case "turbulence1":
                        return CalculateTurbulenceType1(parameters);
                    case "turbulence2":
                        return CalculateTurbulenceType2(parameters);
                    case "turbulence":
                        return CalculateTurbulence(parameters);
                    case "vogratio":
                        return CalculateVogRatio(parameters);
                    case "vosagainstvosaga10":
                        return CalculateVosAgainstVosAga10(parameters);
                    case "vosratio":
                        return CalculateVosRatio(parameters);
                    // "footprintvosratio" is an alias and runs the same deviation calculation as
                    // "vosratiodev".
                    case "footprintvosratio":
                    case "vosratiodev":
                        return CalculateVosRatioDeviation(parameters);
                    case "pathstatus":
                        return CalculatePathStatus(parameters);
                    case "sr":
                        return SetReset(parameters);
                    case "gettime":
                        return GetTime(parameters);
                    default:
                        // An unknown name yields null, which callers can tell apart from the 0
                        // returned after an exception.
                        return null;
                }
            }
            catch (Exception)
            {
            }

            // This is a boxed int 0, reached only when something throws outside the helpers, such
            // as a null functionName.
            return 0;
        }

        /// <summary>
        /// Every name that Evaluate dispatches appears in exactly one of the two groups below, so
        /// the two switches have to be kept in step when a function is added. Unknown names, and a
        /// null name caught below, give false.
        /// </summary>
        public static bool IsCustomFunction(string functionName, bool mcl)
        {
            try
            {
                switch (functionName.ToLower())
                {
                    case "minimum":
                    case "minimumrange":
                    case "maximum":
                    case "maximumrange":
                    case "sum":
                    case "sumrange":
                    case "average":
                    case "averagerange":
                    case "axpaths":
                    case "swpaths":
                    case "hspaths":
                    case "ratio":
                    case "snratio":
                    case "snr1":
                    case "snr2":
                    case "snr3":
                    case "swirlangle":
                    case "swirlangle1":
                    case "swirlangle2":
                    case "vogratio":
                    case "vosratio":
                    case "footprintvosratio":
                    case "vosratiodev":
                    case "sr":
                    case "gettime":
                        return true;

                    // These names count as custom functions only when mcl is true, even though
                    // Evaluate runs them either way.
                    case "asymfactax":
                    case "asymfactrightleft":
                    case "asymfacttopbottom":
                    case "flowprofilefactor":
                    case "fpfaxsw":
                    case "fpfaxhs":
                    case "fpfswhs":
                    case "performance":
                    case "performanceavg":
                    case "rtdiff":
                    case "rtdiffpath":
                    case "turbulence":
                    case "turbulence1":
                    case "turbulence2":
                    case "vosagainstvosaga10":
                    case "pathstatus":
                        return mcl;
                }
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// With no arguments this returns the current local time in the current culture's default
        /// format. Otherwise the first argument's text is used as a DateTime format string, such as
        /// "HH:mm:ss".
        /// </summary>
        static object GetTime(ArrayList parameters)
        {
            try
            {
                if (parameters.Count == 0)
                {
                    return DateTime.Now.ToString();
                }
                else
                {
                    // An invalid format string throws a FormatException, which sends control to
                    // the NaN return. The result is therefore either a string or a boxed double.
                    return DateTime.Now.ToString(parameters[0].ToString());
                }
            }
            catch (Exception)
            {
            }

            return double.NaN;
        }

        /// <summary>
        /// Arguments are ordered set, reset, held value. Reset takes priority over set, so (1, 1,
        /// 5) gives 0, (1, 0, 5) gives 1 and (0, 0, 5) gives 5.
        /// </summary>
        static double? SetReset(ArrayList parameters)
        {
            try
            {
                // If any argument is unconvertible, GetDoublesList returns null, and reading Count
                // then throws, which also ends in NaN.
                List<double> doubles = GetDoublesList(parameters);
                if (doubles.Count < 3)
                {
                    // Fewer than three values is treated as an error. The exception is caught just
                    // below, so the caller sees NaN.
                    throw new ArgumentException("SetReset(Sr) has to few values.");
                }

                double heldValue = doubles[2];

                // Any non-zero value counts as true, so 0.5 or -1 sets the output just as 1 does.
                bool bSet = !(doubles[0] == 0);
                if (doubles[1] != 0)
                {
                    return 0.0;
                }

                if (bSet)
                {
                    return 1.0;
                }

                return heldValue;
            }
            catch (Exception)
            {
            }

            return double.NaN;
        }

        /// <summary>
        /// Arguments are converted one by one, in order, into a new list. The list is empty for an
        /// empty input and null as soon as any element converts neither as a number nor as a
        /// boolean. Callers depend on that null throwing when it is dereferenced, which turns into
        /// their NaN or 0 result.
        /// </summary>
        static List<double> GetDoublesList(ArrayList values)
        {
            List<double> doublesList = new List<double>();
            try
            {
                foreach (object value in values)
                {
                    double doubleValue;
                    // NumberStyles.Float accepts surrounding whitespace, a leading sign, a decimal
                    // point and an exponent, but no thousands separators. For example, " -2.5e1 "
                    // gives -25, while "1,000" fails here.
                    if (System.Double.TryParse(value.ToString(), NumberStyles.Float, mCulture, out doubleValue))
                    {
                        doublesList.Add(doubleValue);
                        continue;
                    }

                    bool boolValue;
                    // This handles bool arguments, whose ToString gives "True" or "False", as well
                    // as those strings in any letter case. true becomes 1.0 and false becomes 0.0.
                    if (System.Boolean.TryParse(value.ToString(), out boolValue))
                    {
                        doublesList.Add(Convert.ToDouble(boolValue));
                        continue;
                    }

                    // A single bad element discards everything parsed so far: ["1", "x", "2"]
                    // yields null, not [1, 2].
                    doublesList = null;
                    break;
                }
            }
            catch (Exception)
            {
                // A null element makes value.ToString() throw, which also produces a null result.
                doublesList = null;
            }

            return doublesList;
        }

        /// <summary>
        /// The element count is passed separately as a short. A null list from GetDoublesList
        /// throws at ToArray and so gives NaN.
        /// </summary>
        static double MinFromArray(ArrayList parameters)
        {
            try
            {
                List<double> numbers = GetDoublesList(parameters);
                return DciMath.Utilities.MinFromArray(numbers.ToArray(), (short)numbers.Count);
            }
            catch (Exception)
            {
            }

            return double.NaN;
        }

        /// <summary>
        /// Unlike MinFromArray, only the array itself is passed, with no separate count. The same
        /// pairing holds for the max, sum and average functions below.
        /// </summary>
        static double MinFromArrayWithSize(ArrayList parameters)
        {
            try
            {
                List<double> numbers = GetDoublesList(parameters);
                return DciMath.Utilities.MinFromArrayWithSize(numbers.ToArray());
            }
            catch (Exception)
            {
            }

            return double.NaN;
        }

        /// <summary>
        /// This follows the same pattern as MinFromArray: all parsed values plus their count.
        /// </summary>
        static double MaxFromArray(ArrayList parameters)
        {
            try
            {
                List<double> numbers = GetDoublesList(parameters);
                return DciMath.Utilities.MaxFromArray(numbers.ToArray(), (short)numbers.Count);
            }
            catch (Exception)
            {
            }

            return double.NaN;
        }

        /// <summary>
        /// The parsed array is forwarded alone, as in MinFromArrayWithSize.
        /// </summary>
        static double MaxFromArrayWithSize(ArrayList parameters)
        {
            try
            {
                List<double> numbers = GetDoublesList(parameters);
                return DciMath.Utilities.MaxFromArrayWithSize(numbers.ToArray());
            }
            catch (Exception)
            {
            }

            return double.NaN;
        }

        /// <summary>
        /// All parsed values are forwarded together with their count as a short.
        /// </summary>
        static double SumFromArray(ArrayList parameters)
        {
            try
            {
                List<double> numbers = GetDoublesList(parameters);
                return DciMath.Utilities.SumFromArray(numbers.ToArray(), (short)numbers.Count);
            }
            catch (Exception)
            {
            }

            return double.NaN;
        }

        /// <summary>
        /// The parsed array is forwarded without a separate count.
        /// </summary>
        static double SumFromArrayWithSize(ArrayList parameters)
        {
            try
            {
                List<double> numbers = GetDoublesList(parameters);
                return DciMath.Utilities.SumFromArrayWithSize(numbers.ToArray());
            }
            catch (Exception)
            {
            }

            return double.NaN;
        }

        /// <summary>
        /// All parsed values are forwarded together with their count as a short.
        /// </summary>
        static double AverageFromArray(ArrayList parameters)
        {
            try
            {
                List<double> numbers = GetDoublesList(parameters);
                return DciMath.Utilities.AverageFromArray(numbers.ToArray(), (short)numbers.Count);
            }
            catch (Exception)
            {
            }

            return double.NaN;
        }

        /// <summary>
        /// The parsed array is forwarded without a separate count.
        /// </summary>
        static double AverageFromArrayWithSize(ArrayList parameters)
        {
            try
            {
                List<double> numbers = GetDoublesList(parameters);
                return DciMath.Utilities.AverageFromArrayWithSize(numbers.ToArray());
            }
            catch (Exception)
            {
            }

            return double.NaN;
        }

        /// <summary>
        /// Only the first argument is used. Convert.ToInt16 rounds it to the nearest whole number,
        /// with ties going to even, so 2.5 becomes 2 and 3.5 becomes 4. An empty, unparsable or
        /// out-of-range argument gives 0 rather than NaN.
        /// </summary>
        static short AxialPaths(ArrayList parameters)
        {
            try
            {
                return DciMath.Product.Usm.Properties.AxialPaths(Convert.ToInt16(GetDoublesList(parameters)[0]));
            }
            catch (Exception)
            {
            }

            return (short)0;
        }

        /// <summary>
        /// The first argument is rounded to a short in the same way as in AxialPaths, and any
        /// failure returns 0.
        /// </summary>
        static short SwirlPaths(ArrayList parameters)
        {
            try
            {
                return DciMath.Product.Usm.Properties.SwirlPaths(Convert.ToInt16(GetDoublesList(parameters)[0]));
            }
            catch (Exception)
            {
            }

            return (short)0;
        }

        /// <summary>
        /// The first argument is rounded to a short in the same way as in AxialPaths, and any
        /// failure returns 0.
        /// </summary>
        static short HalfSquarePaths(ArrayList parameters)
        {
            try
            {
                return DciMath.Product.Usm.Properties.HalfSquarePaths(Convert.ToInt16(GetDoublesList(parameters)[0]));
            }
            catch (Exception)
            {
            }

            return (short)0;
        }

        /// <summary>
        /// The layout is [n, sensorConfiguration, v1..vn]. For example, ["3", "1", "10", "11",
        /// "12"] passes [10, 11, 12] with n = 3 and configuration 1. If fewer than n values follow,
        /// or n is negative, GetRange throws and the result is NaN, while extra trailing values are
        /// ignored.
        /// </summary>
        static double CalculateAsymmetryFactorForAxialAsymmetry(ArrayList parameters)
        {
            try
            {
                List<double> values = GetDoublesList(parameters);
                short n = Convert.ToInt16(values[0]);
                short sensorConfiguration = Convert.ToInt16(values[1]);
                return DciMath.Product.Usm.Health.AsymmetryFactor.CalculateForAxialAsymmetry(values.GetRange(2, n).ToArray(), n, sensorConfiguration);
            }
            catch (Exception)
            {
            }

            return double.NaN;
        }

        /// <summary>
        /// This uses the same [n, sensorConfiguration, v1..vn] layout as the axial asymmetry
        /// function.
        /// </summary>
        static double CalculateAsymmetryFactorForRightLeftAsymmetry(ArrayList parameters)
        {
            try
            {
                List<double> values = GetDoublesList(parameters);
                short n = Convert.ToInt16(values[0]);
                short sensorConfiguration = Convert.ToInt16(values[1]);
                return DciMath.Product.Usm.Health.AsymmetryFactor.CalculateForRightLeftAsymmetry(values.GetRange(2, n).ToArray(), n, sensorConfiguration);
            }
            catch (Exception)
            {
            }

            return double.NaN;
        }

        /// <summary>
        /// There is no sensor configuration here, so the layout is [n, v1..vn], with the values
        /// starting at index 1.
        /// </summary>
        static double CalculateAsymmetryFactorForTopBottomAsymmetry(ArrayList parameters)
        {
            try
            {
                List<double> values = GetDoublesList(parameters);
                short n = Convert.ToInt16(values[0]);
                return DciMath.Product.Usm.Health.AsymmetryFactor.CalculateForTopBottomAsymmetry(values.GetRange(1, n).ToArray(), n);
            }
            catch (Exception)
            {
            }

            return double.NaN;
        }

        /// <summary>
        /// The layout is [n, sensorConfiguration, v1..vn]. Both "fpfaxsw" and "flowprofilefactor"
        /// land here.
        /// </summary>
        static double CalculateFlowProfileFactorForAxialSwirlPaths(ArrayList parameters)
        {
            try
            {
                List<double> values = GetDoublesList(parameters);
                short n = Convert.ToInt16(values[0]);
                short sensorConfiguration = Convert.ToInt16(values[1]);
                return DciMath.Product.Usm.Health.FlowProfileFactor.CalculateForAxialSwirlPaths(values.GetRange(2, n).ToArray(), n, sensorConfiguration);
            }
            catch (Exception)
            {
            }

            return double.NaN;
        }

        /// <summary>
        /// The layout is [n, v1..vn], with no sensor configuration.
        /// </summary>
        static double CalculateFlowProfileFactorForAxialHalfSquarePaths(ArrayList parameters)
        {
            try
            {
                List<double> values = GetDoublesList(parameters);
                short n = Convert.ToInt16(values[0]);
                return DciMath.Product.Usm.Health.FlowProfileFactor.CalculateForAxialHalfSquarePaths(values.GetRange(1, n).ToArray(), n);
            }
            catch (Exception)
            {
            }

            return double.NaN;
        }

        /// <summary>
        /// The layout is [n, v1..vn], with no sensor configuration.
        /// </summary>
        static double CalculateFlowProfileFactorForSwirlHalfSquarePaths(ArrayList parameters)
        {
            try
            {
                List<double> values = GetDoublesList(parameters);
                short n = Convert.ToInt16(values[0]);
                return DciMath.Product.Usm.Health.FlowProfileFactor.CalculateForSwirlHalfSquarePaths(values.GetRange(1, n).ToArray(), n);
            }
            catch (Exception)
            {
            }

            return double.NaN;
        }

        /// <summary>
        /// Exactly the first two values are passed in order, and any further values are ignored.
        /// </summary>
        static double CalculatePerformance(ArrayList parameters)
        {
            try
            {
                List<double> values = GetDoublesList(parameters);
                return DciMath.Product.Usm.Health.Performance.Calculate(values[0], values[1]);
            }
            catch (Exception)
            {
            }

            return double.NaN;
        }

        /// <summary>
        /// The layout is [n, v1..vn]. Only the n values after the count are averaged by the library
        /// call.
        /// </summary>
        static double CalculatePerformanceAverage(ArrayList parameters)
        {
            try
            {
                List<double> values = GetDoublesList(parameters);
                short n = Convert.ToInt16(values[0]);
                return DciMath.Product.Usm.Health.Performance.CalculateAverage(values.GetRange(1, n).ToArray(), n);
            }
            catch (Exception)
            {
            }

            return double.NaN;
        }

        /// <summary>
        /// The first two values are passed in order. Having fewer than two makes the indexer throw,
        /// which gives NaN.
        /// </summary>
        static double CalculateRatio(ArrayList parameters)
        {
            try
            {
                List<double> values = GetDoublesList(parameters);
                return DciMath.Product.Usm.Health.Ratio.Calculate(values[0], values[1]);
            }
            catch (Exception)
            {
            }

            return double.NaN;
        }

        /// <summary>
        /// The first four values are passed in order.
        /// </summary>
        static double CalculateRelativeTimingDifference(ArrayList parameters)
        {
            try
            {
                List<double> values = GetDoublesList(parameters);
                return DciMath.Product.Usm.Health.RelativeTimingDifference.Calculate(values[0], values[1], values[2], values[3]);
            }
            catch (Exception)
            {
            }

            return double.NaN;
        }

        /// <summary>
        /// The td block starts at index 2 and the v block always starts at index 10, whatever
        /// npaths is. For example, npaths = 4 reads td from indices 2 to 5 and v from 10 to 13,
        /// leaving indices 6 to 9 unread.
        /// </summary>
        static double CalculateRelativeTimingDifferenceForOnePath(ArrayList parameters)
        {
            try
            {
                List<double> values = GetDoublesList(parameters);
                short npaths = Convert.ToInt16(values[0]);
                // The path is given as a 1-based number and converted to a 0-based index, so path
                // 1 becomes 0 and path 0 becomes -1.
                short arrayIndexPath = (short)(Convert.ToInt16(values[1]) - 1);
                double[] td = values.GetRange(2, npaths).ToArray();
                double[] v = values.GetRange(10, npaths).ToArray();
                return DciMath.Product.Usm.Health.RelativeTimingDifference.CalculateForOnePath(td, v, npaths, arrayIndexPath);
            }
            catch (Exception)
            {
            }

            return double.NaN;
        }

        /// <summary>
        /// The first two values are passed in order.
        /// </summary>
        static double CalculateSignalNoiseRatioType1(ArrayList parameters)
        {
            try
            {
                List<double> values = GetDoublesList(parameters);
                return DciMath.Product.Usm.Health.SignalNoiseRatio.CalculateType1(values[0], values[1]);
            }
            catch (Exception)
            {
            }

            return double.NaN;
        }

        /// <summary>
        /// The first three values are passed in order.
        /// </summary>
        static double CalculateSignalNoiseRatioType2(ArrayList parameters)
        {
            try
            {
                List<double> values = GetDoublesList(parameters);
                return DciMath.Product.Usm.Health.SignalNoiseRatio.CalculateType2(values[0], values[1], values[2]);
            }
            catch (Exception)
            {
            }

            return double.NaN;
        }

        /// <summary>
        /// Only the first value is used.
        /// </summary>
        static double CalculateSignalNoiseRatioType3(ArrayList parameters)
        {
            try
            {
                List<double> values = GetDoublesList(parameters);
                return DciMath.Product.Usm.Health.SignalNoiseRatio.CalculateType3(values[0]);
            }
            catch (Exception)
            {
            }

            return double.NaN;
        }

        /// <summary>
        /// The first value is rounded to a short, as in AxialPaths, and passed ahead of the next
        /// three doubles.
        /// </summary>
        static double CalculateSignalNoiseRatio(ArrayList parameters)
        {
            try
            {
                List<double> values = GetDoublesList(parameters);
                return DciMath.Product.Usm.Health.SignalNoiseRatio.Calculate(Convert.ToInt16(values[0]), values[1], values[2], values[3]);
            }
            catch (Exception)
            {
            }

            return double.NaN;
        }

        /// <summary>
        /// The layout is [npaths, sensorConfiguration, a, b, v1..vnpaths]. The two scalars at
        /// indices 2 and 3 go after the array and configuration in the library call.
        /// </summary>
        static double CalculateSwirlAngleForOneSwirlPair(ArrayList parameters)
        {
            try
            {
                List<double> values = GetDoublesList(parameters);
                short npaths = Convert.ToInt16(values[0]);
                short sensorConfiguration = Convert.ToInt16(values[1]);
                return DciMath.Product.Usm.Health.SwirlAngle.CalculateForOneSwirlPair(values.GetRange(4, npaths).ToArray(), npaths, sensorConfiguration, values[2], values[3]);
            }
            catch (Exception)
            {
            }

            return double.NaN;
        }

        /// <summary>
        /// The layout is [npaths, sensorConfiguration, four scalars, v1..vnpaths], with the array
        /// starting at index 6.
        /// </summary>
        static double CalculateSwirlAngleForTwoSwirlPairs(ArrayList parameters)
        {
            try
            {
                List<double> values = GetDoublesList(parameters);
                short npaths = Convert.ToInt16(values[0]);
                short sensorConfiguration = Convert.ToInt16(values[1]);
                return DciMath.Product.Usm.Health.SwirlAngle.CalculateForTwoSwirlPairs(values.GetRange(6, npaths).ToArray(), npaths, sensorConfiguration, values[2], values[3], values[4], values[5]);
            }
            catch (Exception)
            {
            }

            return double.NaN;
        }

        /// <summary>
        /// The beam angles start at index 2 and the other array starts at the fixed index 10, in
        /// the same layout as rtdiffpath. The array taken from index 10 is passed first and the
        /// beam angles second.
        /// </summary>
        static double CalculateSwirlAngle(ArrayList parameters)
        {
            try
            {
                List<double> values = GetDoublesList(parameters);
                short npaths = Convert.ToInt16(values[0]);
                short sensorConfiguration = Convert.ToInt16(values[1]);
                double[] soundBeamAngle = values.GetRange(2, npaths).ToArray();
                return DciMath.Product.Usm.Health.SwirlAngle.Calculate(values.GetRange(10, npaths).ToArray(), soundBeamAngle, npaths, sensorConfiguration);
            }
            catch (Exception)
            {
            }

            return double.NaN;
        }

        /// <summary>
        /// The first two values are passed in order.
        /// </summary>
        static double CalculateTurbulenceType1(ArrayList parameters)
        {
            try
            {
                List<double> values = GetDoublesList(parameters);
                return DciMath.Product.Usm.Health.Turbulence.CalculateType1(values[0], values[1]);
            }
            catch (Exception)
            {
            }

            return double.NaN;
        }

        /// <summary>
        /// The first seven values are passed in order, and having fewer than seven gives NaN.
        /// </summary>
        static double CalculateTurbulenceType2(ArrayList parameters)
        {
            try
            {
                List<double> values = GetDoublesList(parameters);
                return DciMath.Product.Usm.Health.Turbulence.CalculateType2(values[0], values[1], values[2], values[3], values[4], values[5], values[6]);
            }
            catch (Exception)
            {
            }

            return double.NaN;
        }

        /// <summary>
        /// The first value is rounded to a short, and the next eight values follow as doubles, so
        /// nine arguments are needed.
        /// </summary>
        static double CalculateTurbulence(ArrayList parameters)
        {
            try
            {
                List<double> values = GetDoublesList(parameters);
                return DciMath.Product.Usm.Health.Turbulence.Calculate(Convert.ToInt16(values[0]), values[1], values[2], values[3], values[4], values[5], values[6], values[7], values[8]);
            }
            catch (Exception)
            {
            }

            return double.NaN;
        }

        /// <summary>
        /// The argument order is [x, y, pathNumber, sensorConfiguration]. The 1-based path number
        /// at index 2 becomes a 0-based index, so 3 becomes 2.
        /// </summary>
        static double CalculateVogRatio(ArrayList parameters)
        {
            try
            {
                List<double> values = GetDoublesList(parameters);
                short arrayIndexHighestVelocityPath = (short)(Convert.ToInt16(values[2]) - 1);
                short sensorConfiguration = Convert.ToInt16(values[3]);
                return DciMath.Product.Usm.Health.VogRatio.Calculate(values[0], values[1], arrayIndexHighestVelocityPath, sensorConfiguration);
            }
            catch (Exception)
            {
            }

            return double.NaN;
        }

        /// <summary>
        /// The first two values are passed in order.
        /// </summary>
        static double CalculateVosAgainstVosAga10(ArrayList parameters)
        {
            try
            {
                List<double> values = GetDoublesList(parameters);
                return DciMath.Product.Usm.Health.VosAga10Ratio.Calculate(values[0], values[1]);
            }
            catch (Exception)
            {
            }

            return double.NaN;
        }

        /// <summary>
        /// The layout is [n, pathNumber, sensorConfiguration, v1..vn]. The path number is 1-based
        /// and is reduced by one before the call.
        /// </summary>
        static double CalculateVosRatio(ArrayList parameters)
        {
            try
            {
                List<double> values = GetDoublesList(parameters);
                short n = Convert.ToInt16(values[0]);
                short arrayIndexHighestVelocityPath = (short)(Convert.ToInt16(values[1]) - 1);
                short sensorConfiguration = Convert.ToInt16(values[2]);
                return DciMath.Product.Usm.Health.VosRatio.Calculate(values.GetRange(3, n).ToArray(), n, arrayIndexHighestVelocityPath, sensorConfiguration);
            }
            catch (Exception)
            {
            }

            return double.NaN;
        }

        /// <summary>
        /// The layout is [n, pathNumber, v1..vn], with the path number converted to a 0-based
        /// index.
        /// </summary>
        static double CalculateVosRatioDeviation(ArrayList parameters)
        {
            try
            {
                List<double> values = GetDoublesList(parameters);
                short n = Convert.ToInt16(values[0]);
                short arrayIndexHighestVelocityPath = (short)(Convert.ToInt16(values[1]) - 1);
                return DciMath.Product.Usm.Health.VosRatioDeviation.Calculate(values.GetRange(2, n).ToArray(), n, arrayIndexHighestVelocityPath);
            }
            catch (Exception)
            {
            }

            return double.NaN;
        }

        /// <summary>
        /// The layout is [n, x, v1..vn]. The scalar at index 1 is passed last.
        /// </summary>
        static short CalculatePathStatus(ArrayList parameters)
        {
            try
            {
                List<double> values = GetDoublesList(parameters);
                short n = Convert.ToInt16(values[0]);
                short status = DciMath.Product.Usm.Health.PathStatus.Calculate(values.GetRange(2, n).ToArray(), n, values[1]);
                // A library status of -1 is reported as 0, the same value an exception yields, so
                // callers cannot tell the two cases apart.
                return (status == -1) ? (short)0 : status;
            }
            catch (Exception)
            {
            }

            return (short)0;
        }
    }
}
