/*
 * Checks the averaged velocity of sound from the good paths against a calculated value, as a ratio
 * judged against a limit supplied by the caller. Execute unpacks four positional arguments, sizes
 * the results to one or two slots by the sub-meter type fixed at construction, and dispatches. For
 * the four CheckSonicVX types, averages are rebuilt from the completed "VOS_Test" accumulators:
 * once for clamp paths alone and once for clamp plus spool piece paths. Otherwise the caller's
 * average and good-path count are used directly.
 */
using System;
using System.Collections.Generic;
using PrireRia;
using PrireRia.ISS;
using PrireRia.Meters;
using PrireRia.Parm;
using PrireRia.Utils;
using HealthCareDataModel;

namespace EvdeNia
{
    /// <summary>
    ///   Healthcare vos test
    /// </summary>
    public class VOSTest : HealthCareMultiOutcomeTest
    {

        private readonly eMeterType metertype;
        private readonly PathConfigurations pathconfigurations;

        public VOSTest (MasterTestManager mtm)
            : base ("VOS_Test", "VOS", mtm, string.Empty, 1)
        {
            metertype = mtm.SubMeterType;
            pathconfigurations = mtm.TestSubMeter.PathConfigurations;
            switch (metertype)
            {
                case eMeterType.CheckSonicVX:
                case eMeterType.CheckSonicVXL:
                case eMeterType.CheckSonicVXPlus:
                case eMeterType.CheckSonicVXLPlus:
                    SubOutcomes = new EHealthcareTestOutcome[2];
                    break;
                default:
                    SubOutcomes = new EHealthcareTestOutcome[1];
                    break;
            }
        }


        /// <summary>
        /// Arguments must arrive in order as boxed double, double, HealthCareLimits and int.
        /// Unboxing to another numeric type throws InvalidCastException, which is logged, marks the
        /// test FAILED and is rethrown.
        /// </summary>
        public override EHealthcareTestOutcome Execute (params object[] args)
        {
            try
            {
                ClearResults();
                var calculatedvos = (double)args[0];
                var averagevos = (double)args[1];
                Limits = new List<HealthCareLimits>
                {
                    (HealthCareLimits)args[2]
                };
                var goodpaths = (int)args[3];
                // There is one result slot per sub-outcome: two for CheckSonicVX types, one
                // otherwise.
                CalculatedResults = new double[SubOutcomes.Length];

                // default the outcome
                Outcome = EHealthcareTestOutcome.PASSED; 

                switch (metertype)
                {
                    case eMeterType.CheckSonicVX:
                    case eMeterType.CheckSonicVXL:
                    case eMeterType.CheckSonicVXPlus:
                    case eMeterType.CheckSonicVXLPlus:
                        ExecuteCheckSonicVX(calculatedvos);
                        break;
                    default:
                        ExecuteDefaultVOSCheck(calculatedvos, averagevos, goodpaths);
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

        /// <summary>
        /// The ratio is average over calculated, e.g. 1485 / 1500 = 0.99. With no good path, the
        /// result is 0 and both the sub-outcome and the overall outcome are NotPerformed.
        /// </summary>
        private void ExecuteDefaultVOSCheck(double calculatedvos, double averagevos, int goodpaths)
        {
            var lstResultNames = new List<string>();
            if (goodpaths > 0)
            {
                var vosratio = averagevos / calculatedvos;
                CalculatedResults[0] = vosratio;
                lstResultNames.Add("Avg/Calc VOS");
                ResultNames = lstResultNames.ToArray();
                BuildOutcome(lstResultNames[lstResultNames.Count - 1], vosratio, Limits[0], -1, false);
                ConvertResultsInfinityToNaN();
            }
            else
            {
                CalculatedResults[0] = 0;
                lstResultNames.Add("Avg/Calc VOS");
                ResultNames = lstResultNames.ToArray();
                Outcome = EHealthcareTestOutcome.NotPerformed;
                SubOutcomes[0] = EHealthcareTestOutcome.NotPerformed;
            }
        }

        /// <summary>
        /// Example: four good clamp paths summing 6000 and two good spool paths summing 2980,
        /// against a calculated 1500, give 1500 / 1500 = 1.0 and (8980 / 6) / 1500 ≈ 0.998. Both
        /// ratios are computed before the count checks, so a zero count yields only a NaN that is
        /// then replaced by 0 and NotPerformed.
        /// </summary>
        private void ExecuteCheckSonicVX(double calculatedvos)
        {
            var lstCompletedAccumulators = (List<WPFIssTagAccumulator>)TestManager.CompletedAccumulators["VOS_Test"];
            var lstResultNames = new List<string>();
            // Sums and counts must start at zero, because GatheringPathInformation adds to them
            // through ref rather than assigning.
            var vosclamp = 0.0;
            var pathsclamp = 0.0;
            var voswetted = 0.0;
            var pathswetted = 0.0;

            // Gathering clamp and wetted path information
            GatheringPathInformation(ePathType.ClampCheckSonic, ref vosclamp, ref pathsclamp);
            GatheringPathInformation(ePathType.SpoolPiece, ref voswetted, ref pathswetted);

            {
                var averagevosclampedpaths = vosclamp/pathsclamp;
                var averagevosallpaths = (vosclamp + voswetted)/(pathsclamp + pathswetted);
                var calculatedvossplitratio = averagevosclampedpaths/calculatedvos;
                var calculatedvosallratio = averagevosallpaths/calculatedvos;
                if (pathsclamp > 0)
                {
                    CalculatedResults[0] = calculatedvossplitratio;
                    lstResultNames.Add("Avg/Calc VOS");
                    BuildOutcome(lstResultNames[lstResultNames.Count - 1], calculatedvossplitratio, Limits[0], 0, false);
                }
                else
                {
                    {
                        lstResultNames.Add("Avg/Calc VOS");
                        CalculatedResults[0] = 0;
                        Outcome = EHealthcareTestOutcome.NotPerformed;
                        SubOutcomes[0] = EHealthcareTestOutcome.NotPerformed;
                    }
                }
                if (pathsclamp + pathswetted > 0)
                {
                    CalculatedResults[1] = calculatedvosallratio;
                    lstResultNames.Add("Avg/Calc All VOS");
                    // ResultNames is assigned only in this second block, after both labels are
                    // listed, so it holds both names in slot order.
                    ResultNames = lstResultNames.ToArray();
                    BuildOutcome(lstResultNames[lstResultNames.Count - 1], calculatedvosallratio, Limits[0], 1, false);
                }
                else
                {
                    {
                        lstResultNames.Add("Avg/Calc All VOS");
                        ResultNames = lstResultNames.ToArray();
                        CalculatedResults[1] = 0;
                        Outcome = EHealthcareTestOutcome.NotPerformed;
                        SubOutcomes[1] = EHealthcareTestOutcome.NotPerformed;
                    }
                }
            }
        }

        /// <summary>
        /// Adds each good path's Average, read at index position + 1, to pathvalue and counts it in
        /// pathcount. Paths that are not good contribute nothing.
        /// </summary>
        private void GatheringPathInformation (ePathType pathtype, ref double pathvalue, ref double pathcount)
        {
            var lstCompletedAccumulators = (List<WPFIssTagAccumulator>)TestManager.CompletedAccumulators["VOS_Test"];
            var lstConfiguredPaths = pathconfigurations.GetPathsByType(pathtype);
            foreach (var position in lstConfiguredPaths)
            {
                if (TestManager.IsGoodPath(position))
                {
                    pathvalue += lstCompletedAccumulators[position + 1].Average;
                    pathcount ++;
                }
            }
        }
    }
}
