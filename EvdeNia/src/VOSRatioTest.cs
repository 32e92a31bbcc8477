/*
 * Computes a velocity-of-sound ratio for each path from the averages in the completed "VOS_Test"
 * accumulators, and judges each ratio against the "VOSRatio_Test" limit. Execute picks one of two
 * schemes from the sub-meter type fixed at construction. For the four CheckSonicVX types, each
 * path gets two ratios: one against the average of good paths of its own type, and one against the
 * average of all good paths. Otherwise each path is compared with the average of the other good
 * paths. Paths that are not good get a zero result and a NotPerformed sub-outcome, and the whole
 * test is NotPerformed when no path is good.
 */
using System;
using System.Collections.Generic;
using PrireRia;
using PrireRia.ISS;
using PrireRia.Meters;
using PrireRia.Utils;
using HealthCareDataModel;

namespace EvdeNia
{
    /// <summary>
    ///   Healthcare vos ratio test
    /// </summary>
    public class VOSRatioTest : HealthCareMultiOutcomeTest
    {
        private readonly eMeterType metertype;
        private readonly PathConfigurations pathconfigurations;

        public VOSRatioTest (MasterTestManager mtm)
            : base ("VOSRatio_Test", "VOS Ratio", mtm, string.Empty, mtm.NumPaths)
        {
            metertype = mtm.SubMeterType;
            pathconfigurations = mtm.PathConfigurations;
            switch (metertype)
            {
                case eMeterType.CheckSonicVX:
                case eMeterType.CheckSonicVXL:
                case eMeterType.CheckSonicVXPlus:
                case eMeterType.CheckSonicVXLPlus:
                    // CheckSonicVX types report two results per path, so they need twice as many
                    // sub-outcome slots; this switch must list the same types as the one in
                    // Execute.
                    SubOutcomes = new EHealthcareTestOutcome[mtm.NumPaths*2];
                    break;
                default:
                    SubOutcomes = new EHealthcareTestOutcome[mtm.NumPaths];
                    break;
            }
        }


        /// <summary>
        /// Any exception is logged, leaves the test FAILED and is rethrown, so the caller still
        /// sees it. The args are not read.
        /// </summary>
        public override EHealthcareTestOutcome Execute (params object[] args)
        {
            try
            {
                switch (metertype)
                {
                    case eMeterType.CheckSonicVX:
                    case eMeterType.CheckSonicVXL:
                    case eMeterType.CheckSonicVXPlus:
                    case eMeterType.CheckSonicVXLPlus:
                        ExecuteVOSRatioForCheckSonicVX();
                        break;
                    default:
                        ExecuteDefaultVOSRatio();
                        break;
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
                Outcome = EHealthcareTestOutcome.FAILED;
                throw;
            }
            return Outcome;
        }


        private void ExecuteDefaultVOSRatio ()
        {
            var goodpaths = 0;
            ClearResults();
            CalculatedResults = new double[TestManager.NumPaths];
            Limits = new List<HealthCareLimits>
                     {
                         TestManager.TestLimits["VOSRatio_Test"]
                     };
            NumBars = -1;
            var lstResultNames = new List<string>();

            // default the outcome
            Outcome = EHealthcareTestOutcome.PASSED;

            // Entry 0 of this list is not read as a path: path n is read at index n + 1, so the
            // list needs at least NumPaths + 1 accumulators.
            var lstCompletedAccumulators = (List<WPFIssTagAccumulator>)TestManager.CompletedAccumulators["VOS_Test"];

            for (var position = 0; position < TestManager.NumPaths; position++)
            {
                // Calculate path vos average excluding the paths current velocity.
                var pathvos = lstCompletedAccumulators[position + 1].Average;
                var pathvosexcludingone = GetPathsVOSAverageExcludingOne(lstCompletedAccumulators, position);
                // This equals the others' average divided by this path's average. Example: this
                // path at 1500 and other good paths averaging 1480 give 1480 / 1500 ≈ 0.987.
                // Double division does not throw: a zero path average gives infinity, and a lone
                // good path gives NaN because the excluded average is 0 / 0.
                var vosratio = 1 / (pathvos / pathvosexcludingone);

                // The ratio is computed for every path, but only good paths keep it and get a
                // sub-outcome against the single limit.
                if (TestManager.IsGoodPath(position))
                {
                    goodpaths++;
                    CalculatedResults[position] = vosratio;
                    lstResultNames.Add(TestManager.PathConfigurations.Paths[position].PathLabel);
                    BuildOutcome(lstResultNames[lstResultNames.Count - 1], vosratio, Limits[0], position,false);
                }
                else
                {
                    // Paths that are not good still get a label, so names and results stay aligned
                    // index for index.
                    CalculatedResults[position] = 0.0;
                    lstResultNames.Add(TestManager.PathConfigurations.Paths[position].PathLabel);
                    SubOutcomes[position] = EHealthcareTestOutcome.NotPerformed;
                }
            }
            // Outcome starts PASSED and BuildOutcome may change it; with no good path it becomes
            // NotPerformed instead.
            if (goodpaths == 0)
            {
                Outcome = EHealthcareTestOutcome.NotPerformed;
            }
            ResultNames = lstResultNames.ToArray();
            ConvertResultsInfinityToNaN();
        }

        /// <summary>
        /// Slot p holds path p's ratio against its own type's average, and slot p + 6 holds its
        /// ratio against all good paths. Clamp paths are processed before spool piece paths, and
        /// the good-path count is threaded through both calls.
        /// </summary>
        private void ExecuteVOSRatioForCheckSonicVX ()
        {
            var goodpaths = 0;
            ClearResults();
            NumBars = 6;
            CalculatedResults = new double[TestManager.Meter.NumPaths*2];
            var lstCompletedAccumulators = (List<WPFIssTagAccumulator>)TestManager.CompletedAccumulators["VOS_Test"];
            Limits = new List<HealthCareLimits>
                     {
                         TestManager.TestLimits["VOSRatio_Test"]
                     };
            var resultNames = new string[TestManager.Meter.NumPaths*2];

            // default the outcome
            Outcome = EHealthcareTestOutcome.PASSED;

            // First calculate the clamp paths
            goodpaths = CalcCheckSonicVXByType(ePathType.ClampCheckSonic, goodpaths, resultNames);

            // Now calculate the spool piece paths
            goodpaths = CalcCheckSonicVXByType(ePathType.SpoolPiece, goodpaths, resultNames);

            if (goodpaths == 0)
            {
                Outcome = EHealthcareTestOutcome.NotPerformed;
            }
            ResultNames = resultNames;
            ConvertResultsInfinityToNaN();
        }

        /// <summary>
        /// Returns the incoming goodpaths plus the good paths of this type, counting each path once
        /// even though it yields two results.
        /// </summary>
        private int CalcCheckSonicVXByType (ePathType pathtype, int goodpaths, string[] resultNames)
        {
            var lstCompletedAccumulators = (List<WPFIssTagAccumulator>)TestManager.CompletedAccumulators["VOS_Test"];

            var lstPaths = pathconfigurations.GetPathsByType(pathtype);
            foreach (var position in lstPaths)
            {
                var pathvos = lstCompletedAccumulators[position + 1].Average;
                // Neither average depends on position, so every pass gets the same two values. A
                // type with no good path gives 0 / 0 = NaN.
                var pathsvostype = GetPathsVOSByType(pathtype);
                var pathsvosall = GetPathsVOSAverageAll(lstCompletedAccumulators);
                // Unlike the default branch, these ratios are not inverted. Example: a path at
                // 1490, its type averaging 1500 and all good paths averaging 1495, gives 1490 /
                // 1500 ≈ 0.9933 and 1490 / 1495 ≈ 0.9967.
                var calculatedvosratiopath = pathvos/pathsvostype;
                var calculatedvosratiototal = pathvos/pathsvosall;

                if (TestManager.IsGoodPath(position))
                {
                    goodpaths++;
                    CalculatedResults[position] = calculatedvosratiopath;
                    // Both ratios are judged against the same limit, and each sub-outcome index
                    // matches its result index.
                    CalculatedResults[position + 6] = calculatedvosratiototal;
                    resultNames[position] = TestManager.PathConfigurations.Paths[position].PathLabel;
                    BuildOutcome(resultNames[position], calculatedvosratiopath, Limits[0], position,false);
                    resultNames[position + 6] = TestManager.PathConfigurations.Paths[position].PathLabel;
                    BuildOutcome(resultNames[position + 6], calculatedvosratiototal, Limits[0], position + 6,false);
                }
                else
                {
                    CalculatedResults[position] = 0.0;
                    CalculatedResults[position + 6] = 0.0;
                    resultNames[position] = TestManager.PathConfigurations.Paths[position].PathLabel;
                    SubOutcomes[position] = EHealthcareTestOutcome.NotPerformed;
                    resultNames[position + 6] = TestManager.PathConfigurations.Paths[position].PathLabel;
                    SubOutcomes[position + 6] = EHealthcareTestOutcome.NotPerformed;
                }
            }
            return goodpaths;
        }

        /// <summary>
        /// Mean of every good path's Average, read at index i + 1; with no good path this is 0 / 0
        /// = NaN.
        /// </summary>
        private double GetPathsVOSAverageAll (List<WPFIssTagAccumulator> lstAccumulators)
        {
            var lstcompleteaccumulators = (List<WPFIssTagAccumulator>)TestManager.CompletedAccumulators["VOS_Test"];
            var calculatedsum = 0.0;
            var goodpaths = 0;
            for (var i = 0; i < TestManager.NumPaths; i++)
            {
                if (TestManager.IsGoodPath(i))
                {
                    calculatedsum += lstcompleteaccumulators[i + 1].Average;
                    goodpaths++;
                }
            }
            calculatedsum /= goodpaths;
            return calculatedsum;
        }

        /// <summary>
        /// Mean over the good paths configured for pathtype; a NaN from an empty type spreads into
        /// every ratio of that type.
        /// </summary>
        private double GetPathsVOSByType (ePathType pathtype)
        {
            var lstCompletedAccumulators = (List<WPFIssTagAccumulator>)TestManager.CompletedAccumulators["VOS_Test"];
            var calculatedsum = 0.0;
            var goodpaths = 0;
            var lstConfiguredPaths = pathconfigurations.GetPathsByType(pathtype);
            foreach (var position in lstConfiguredPaths)
            {
                if (TestManager.IsGoodPath(position))
                {
                    calculatedsum += lstCompletedAccumulators[position + 1].Average;
                    goodpaths++;
                }
            }
            calculatedsum /= goodpaths;
            return calculatedsum;
        }

        /// <summary>
        /// Mean of the good paths other than excludedpath, read from the passed list at index i +
        /// 1. Example: 1500, 1480, 1490 and 1470 with path 0 excluded give 4440 / 3 = 1480.
        /// </summary>
        private double GetPathsVOSAverageExcludingOne (List<WPFIssTagAccumulator> lstAccumulators, int excludedpath)
        {
            var calculatedsum = 0.0;
            var goodpaths = 0;
            for (var i = 0; i < TestManager.NumPaths; i++)
            {
                if (TestManager.IsGoodPath(i) && i != excludedpath)
                {
                    calculatedsum += lstAccumulators[i + 1].Average;
                    goodpaths++;
                }
            }
            calculatedsum /= goodpaths;
            return calculatedsum;
        }
    }
}
