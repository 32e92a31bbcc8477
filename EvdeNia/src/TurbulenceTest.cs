/*
 * Scores flow turbulence for each path as the coefficient of variation, in percent, of the last
 * five path-velocity samples that MasterTestManager froze in CompletedAccumulators. Execute walks
 * every path index and computes a value only for paths that IsGoodPath accepts, then passes each
 * value to BuildOutcome against the Turbulence_Test limits. Bad paths get 0.0 and NotPerformed, so
 * the results stay aligned with path indices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrireRia;
using PrireRia.ISS;
using PrireRia.Meters;
using PrireRia.Parm;
using PrireRia.Utils;
using HealthCareDataModel;

namespace EvdeNia
{
    /// <summary>
    ///   Healthcare turbulence test
    /// </summary>
    public class TurbulenceTest : HealthCareMultiOutcomeTest
    {
        /// <summary>
        ///   Flag set from the minimum velocity check
        /// </summary>
        public bool MinVelocity;

        /// <summary>
        ///   Turbulence test constructor
        /// </summary>
        /// <param name="mtm"> </param>
        public TurbulenceTest (MasterTestManager mtm)
            : base ("TurbulenceTest", "Turbulence", mtm, "%", mtm.NumPaths)
        {
            // Every CalculateTurbulence call reassigns this flag, so after Execute it reflects the
            // last good path computed.
            MinVelocity = false;
        }


        /// <summary>
        ///   Execute turbulence test
        /// </summary>
        /// <param name="args"> </param>
        /// <returns> </returns>
        public override EHealthcareTestOutcome Execute (params object[] args)
        {
            try
            {
                ClearResults();
                var lstCalculatedResults = new List<double>();
                var lstResultNames = new List<string>();
                Limits = new List<HealthCareLimits>
                         {
                             TestManager.TestLimits["Turbulence_Test"]
                         };

                // default the outcome
                Outcome = EHealthcareTestOutcome.PASSED;
                var goodpaths = 0;
                for (var count = 0; count < TestManager.NumPaths; count++)
                {
                    if (TestManager.IsGoodPath(count))
                    {
                        goodpaths++;
                        // CalculateTurbulence must run before BuildOutcome because it sets the
                        // MinVelocity flag that BuildOutcome receives.
                        var turbulence = CalculateTurbulence(count);
                        lstCalculatedResults.Add(turbulence);
                        lstResultNames.Add(TestManager.PathConfigurations.Paths[count].PathLabel);

                        //Setup suboutcome
                        BuildOutcome(string.Format("path {0}", count + 1), turbulence, Limits[0], count,MinVelocity);
                    }
                    else
                    {
                        // These placeholders keep CalculatedResults, ResultNames and SubOutcomes
                        // indexed by path number.
                        lstCalculatedResults.Add(0.0);
                        lstResultNames.Add(TestManager.PathConfigurations.Paths[count].PathLabel);
                        SubOutcomes[count] = EHealthcareTestOutcome.NotPerformed;
                    }
                }
                // With no good path, the overall outcome becomes NotPerformed instead of the
                // default PASSED.
                if (goodpaths == 0)
                {
                    Outcome = EHealthcareTestOutcome.NotPerformed;
                }
                CalculatedResults = lstCalculatedResults.ToArray();
                ConvertResultsInfinityToNaN();
                ResultNames = lstResultNames.ToArray();
            }
            catch (Exception ex)
            {
                // The exception is logged and the outcome marked FAILED, then rethrown so the
                // caller still sees it.
                Utils.WriteException(ex);
                Outcome = EHealthcareTestOutcome.FAILED;
                throw;
            }
            return Outcome;
        }


        /// <summary>
        ///   Method to calculate the turbulence of the flow
        /// </summary>
        /// <param name="path"> </param>
        /// <returns> </returns>
        private double CalculateTurbulence (int path)
        {
            // get accumulator
            var acc =
                ((List<WPFIssTagAccumulator>)TestManager.CompletedAccumulators["PathVOG"]).
                    Find(a => a.Name ==
                        string.Format("MeasAppl$I0{0}$Diagnostics$VoGpath$Path_{1}$Val", TestManager.IONumber, path + 1));

            // get the velocity profile as an array of doubles
            var velocityprofiletemp = new double[5];
            // This copies the last five samples, so the accumulator needs at least five values;
            // the tag names number paths from 1, hence path + 1 in the lookup above.
            Array.Copy(acc.Values, acc.Values.Count() - 5, velocityprofiletemp, 0, 5);
            var averagevelocity = velocityprofiletemp.Average();
            MinVelocity = HealthCareUtils.ReturnMinVelocity(TestManager);

            // stdev of the array
            var stdDevOfVelocity = Utils.CalcStdDev(velocityprofiletemp);

            // When MinVelocity is set, the result is the midpoint of the last limit's warning
            // bounds, so LowWarning 2 and HighWarning 4 give 3. Otherwise a stdev of 0.5 over an
            // average of -10 gives 0.5 / 10 × 100 = 5 %.
            return MinVelocity ? (Limits[Limits.Count - 1].HighWarning + Limits[Limits.Count - 1].LowWarning)/2 : ((stdDevOfVelocity / Math.Abs(averagevelocity)) * 100);
        }
    }
}
