/*
 * Computes a peak skip transit time for each good path from path lengths and average VoSpath
 * values in the 'VOS_Test' accumulators. CalcPeakSkip must run before ExecutePeakSkip. It fills
 * mResults with one value per good path pair taken from two different groups (swirl/axial,
 * axial/velocity-axis, swirl/velocity-axis) and caches the good path list that ExecutePeakSkip
 * reads. ExecutePeakSkip then gives every path one slot. It averages the pair values that include
 * a good path and marks every other path NotPerformed.
 */
namespace EvdeNia
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using PrireRia;
    using PrireRia.ISS;
    using PrireRia.Meters;
    using PrireRia.Utils;

    public class PeakSkipTransitTimeTest : HealthCareMultiOutcomeTest
    {
        /// <summary>
        /// Holds one pair result: the two path indices it came from and its value. ExecutePeakSkip
        /// finds a result under either of its two paths.
        /// </summary>
        private class PeakSkipResult
        {
            #region Fields

            public readonly double Result;

            public readonly List<int> Paths = new List<int>();

            #endregion

            #region Constructors and Destructors

            public PeakSkipResult(int path1, int path2, double result)
            {
                this.Paths.Add(path1);
                this.Paths.Add(path2);
                this.Result = result;
            }

            #endregion
        }

        #region Fields

        private readonly eMeterType metertype;

        private List<WPFIssTagAccumulator> vospathaccumulator;

        private List<PeakSkipTransitTimeTest.PeakSkipResult> mResults;

        private List<int> goodPaths;


        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// The base outcome count is the number of good paths at construction time. ExecutePeakSkip
        /// later replaces SubOutcomes with an array of NumPaths entries.
        /// </summary>
        public PeakSkipTransitTimeTest(MasterTestManager mtm)
            : base("PeakSkipTransitTime", "PeakSkipTransitTime", mtm, "µs", mtm.GetGoodPaths().Count())
        {
            this.metertype = mtm.SubMeterType;
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// For CheckSonicVTFive and ChkSonicOrificeMTRcf2 nothing is computed, and the current
        /// Outcome is returned unchanged. Errors are logged, set Outcome to FAILED and are
        /// rethrown.
        /// </summary>
        public override EHealthcareTestOutcome Execute(params object[] args)
        {
            try
            {
                switch (this.metertype)
                {
                    case eMeterType.CheckSonicVTFive:
                        break;

                    case eMeterType.ChkSonicOrificeMTRcf2:
                        break;

                    default:
                        this.CalcPeakSkip();
                        this.ExecutePeakSkip();
                        break;
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
                this.Outcome = EHealthcareTestOutcome.FAILED;
                throw;
            }

            return this.Outcome;
        }

        private void CalcPeakSkip()
        {
            // Tests for calculated accumulator results
            this.mResults = new List<PeakSkipResult>();
            this.vospathaccumulator = (List<WPFIssTagAccumulator>)this.TestManager.CompletedAccumulators["VOS_Test"];
            this.goodPaths = this.TestManager.GetGoodPaths();
            var swirlPaths = this.TestManager.PathConfigurations.GetSwirlPaths();
            var axPaths = this.TestManager.PathConfigurations.GetAxialPaths();
            var vaPaths = this.TestManager.PathConfigurations.GetPathsByType(ePathType.VelocityAxis);
            // Each block needs both groups to be non-empty. A path that belongs to two
            // comparisons, such as an axial path with both swirl and velocity-axis partners,
            // collects results from both.
            if (swirlPaths.Length != 0 && axPaths.Length != 0)
            {
                this.CalculatePeakSkipTransitTime(swirlPaths, axPaths, this.goodPaths);
            }

            if (axPaths.Length != 0 && vaPaths.Length != 0)
            {
                this.CalculatePeakSkipTransitTime(axPaths, vaPaths, this.goodPaths);
            }

            if (swirlPaths.Length != 0 && vaPaths.Length != 0)
            {
                this.CalculatePeakSkipTransitTime(swirlPaths, vaPaths, this.goodPaths);
            }
        }

        private void ExecutePeakSkip()
        {
            this.ClearResults();
            // Sized to all paths, because every path, good or not, gets one sub-outcome below.
            this.SubOutcomes = new EHealthcareTestOutcome[this.TestManager.NumPaths];

            this.Limits = new List<HealthCareLimits> { this.TestManager.TestLimits["PeakSkipTransitTime_Test"] };

            this.Outcome = EHealthcareTestOutcome.PASSED;

            var arrResults = new List<double>();
            var arrResultsNames = new List<string>();

            int outcomeInc = 0;
            int numPaths = 0;
            // outcomeInc advances in both branches, so the result, name and sub-outcome indices
            // equal the path number.
            for (int pathnumber = 0; pathnumber < this.TestManager.NumPaths; pathnumber++)
            {
                if (goodPaths.Contains(pathnumber))
                {
                    double result = double.NaN;
                    numPaths++;
                    // Collects every pair result that names this path as either member. For
                    // example, results of 1.0 and 3.0 average to 2.0. A good path with no partner
                    // keeps NaN.
                    var pathResults = this.mResults.FindAll(r => r.Paths.Contains(pathnumber));
                    if (pathResults.Count() > 0)
                    {
                        result = pathResults.Average(p => p.Result);
                    }

                    arrResults.Add(result);
                    arrResultsNames.Add(this.TestManager.PathConfigurations.Paths[pathnumber].PathLabel);
                    this.BuildOutcome(
                        this.TestManager.PathConfigurations.Paths[pathnumber].PathLabel, result, this.Limits[0], outcomeInc++, false);
                }
                else
                {
                    arrResults.Add(0);
                    arrResultsNames.Add(this.TestManager.PathConfigurations.Paths[pathnumber].PathLabel);
                    this.SubOutcomes[outcomeInc++] = EHealthcareTestOutcome.NotPerformed;
                }
            }

            // Queries the good paths again. With none, the whole test is NotPerformed.
            if (TestManager.GetGoodPaths().Count == 0)
            {
                Outcome = EHealthcareTestOutcome.NotPerformed;
            }

            this.CalculatedResults = arrResults.ToArray();
            this.ResultNames = arrResultsNames.ToArray();
            ConvertResultsInfinityToNaN();
        }

        /// <summary>
        /// Pairs each good path of the first group with each good path of the second group and
        /// appends one PeakSkipResult per pair. If a VoSpath tag is missing, Find returns null and
        /// reading Average throws into Execute's handler.
        /// </summary>
        private void CalculatePeakSkipTransitTime(IEnumerable<int> paths1, IEnumerable<int> paths2,IEnumerable<int> goodpaths)
        {
            foreach (var path1 in paths1)
            {
                if (goodpaths.Contains(path1))
                {
                    double path1Length = GetPathLength(path1);
                    double eVOSp =
                        vospathaccumulator.Find(
                            p => p.Name == string.Format("MeasAppl$I0{0}$Diagnostics$VoSpath$Path_{1}$Val", TestManager.IONumber, path1 + 1)).Average;
                    foreach (var path2 in paths2)
                    {
                        if (goodpaths.Contains(path2))
                        {
                            double vosp = vospathaccumulator.Find(p => p.Name == string.Format("MeasAppl$I0{0}$Diagnostics$VoSpath$Path_{1}$Val", TestManager.IONumber, path2 + 1)).Average;
                            double path2Length = GetPathLength(path2);
                            double p1OverVospl1 = path1Length / eVOSp;
                            double p3OverVospl3 = path2Length / vosp;
                            double l1OverL2 = path1Length / path2Length;

                            // The expression reduces to L1/c1 - L1/c2: the difference in time to
                            // cross path1's length at the two paths' VoSpath averages. With L1 =
                            // 1.0, c1 = 1000 and c2 = 1001 it gives about 0.999 after scaling by
                            // 1e6.
                            double peakSkipResult = (p1OverVospl1 - p3OverVospl3 * l1OverL2) * 1000000.0; // Converted to microseconds
                            this.mResults.Add(new PeakSkipResult(path1, path2, peakSkipResult));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the meter's path length parameter tag (1-based in the tag name) and converts
        /// inches to feet. Any other unit is returned as stored.
        /// </summary>
        private double GetPathLength(int path)
        {
            WPFIssTag pathTag =
                TestManager.Meter.ParameterTags[string.Format("MeasAppl$I0{0}$Parameter$SpoolPiece$PathLength$Path_{1}$Val", TestManager.IONumber, path + 1)];
            double pathLength = Convert.ToDouble(pathTag.Value);
            if (pathTag.Unit == "in" || pathTag.Unit == "UnInches")
            {
                pathLength = ConversionFactors.ConvertInchesToFeet(pathLength);
            }

            return pathLength;
        }

        #endregion
    }
}
