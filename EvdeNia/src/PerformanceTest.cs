/*
 * Reports each path's mean performance plus the overall average, from the 'Performance_Test'
 * accumulator list read in path order. CalculatedResults holds the average in slot 0 and path n in
 * slot n+1. Per-path outcomes use index n, while the average outcome is built with index -1.
 */
namespace EvdeNia
{
    using System;
    using System.Collections.Generic;

    public class PerformanceTest : HealthCareMultiOutcomeTest
    {
        #region Constructors and Destructors

        public PerformanceTest(MasterTestManager mtm)
            : base("Performance", "Performance", mtm, string.Empty, mtm.NumPaths)
        {
        }

        #endregion

        #region Public Methods and Operators

        public override EHealthcareTestOutcome Execute(params object[] args)
        {
            try
            {
                this.ClearResults();
                this.CalculatedResults = new double[this.TestManager.NumPaths + 1];
                var lstResultNames = new List<string>();

                this.Limits = new List<HealthCareLimits> { this.TestManager.TestLimits["Performance_Test"] };

                double dblAverageTest = this.GetAveragePerformance();

                var lstAllPerformanceAccumulators = (List<WPFIssTagAccumulator>)this.TestManager.CompletedAccumulators["Performance_Test"];
                this.Outcome = EHealthcareTestOutcome.PASSED;

                this.CalculatedResults[0] = dblAverageTest;
                lstResultNames.Add("AVERAGE PERFORMANMCE");
                this.BuildOutcome(lstResultNames[lstResultNames.Count - 1], dblAverageTest, this.Limits[0], -1, false);

                // The accumulator list is indexed by path number, so it must be ordered by path.
                // An entry that can't be read is logged and reported as 0.
                for (int pathNum = 0; pathNum < this.TestManager.NumPaths; pathNum++)
                {
                    double meanResult;
                    try
                    {
                        meanResult = lstAllPerformanceAccumulators[pathNum].Average;
                    }
                    catch (Exception ex)
                    {
                        meanResult = 0;
                        PrireRia.Utils.Utils.WriteException(ex);
                    }

                    this.CalculatedResults[pathNum + 1] = meanResult;

                    lstResultNames.Add(this.TestManager.PathConfigurations.Paths[pathNum].PathLabel);
                    this.BuildOutcome(
                        this.TestManager.PathConfigurations.Paths[pathNum].PathLabel, meanResult, this.Limits[0], pathNum, false);
                }

                this.ResultNames = lstResultNames.ToArray();
                ConvertResultsInfinityToNaN();
            }
            catch (Exception ex)
            {
                PrireRia.Utils.Utils.WriteException(ex);
                this.Outcome = EHealthcareTestOutcome.FAILED;
                throw;
            }

            return this.Outcome;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Sums each path's accumulator average and divides by NumPaths. An unreadable path counts
        /// as 0, so three paths at 100 and one missing give 75. With no paths the division is 0/0,
        /// which gives NaN.
        /// </summary>
        private double GetAveragePerformance()
        {
            double totalavg = 0.0;
            var lstAllPerformanceAccumulators = (List<WPFIssTagAccumulator>)this.TestManager.CompletedAccumulators["Performance_Test"];

            for (int pathNum = 0; pathNum < this.TestManager.NumPaths; pathNum++)
            {
                double meanResult;
                try
                {
                    meanResult = lstAllPerformanceAccumulators[pathNum].Average;
                }
                catch (Exception)
                {
                    // ignored
                    meanResult = 0.0;
                }

                totalavg += meanResult;
            }

            return totalavg / this.TestManager.NumPaths;
        }

        #endregion
    }
}
