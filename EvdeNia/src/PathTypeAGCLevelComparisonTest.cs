/*
 * Compares the AGC level of every pair of paths of one path type, using the 'AGCLevels_Test'
 * accumulators. The constructor sizes the outcome array with GetNumOutcomesForPathType. Execute
 * then fills one result, name and sub-outcome per pair in the same i < j order, so both must count
 * pairs the same way. Each path's level is the mean of its GainTrA and GainTrB averages, and a
 * pair's result is the absolute ratio of the first path's level to the second's.
 */
namespace EvdeNia
{
    using System;
    using System.Collections.Generic;
    using System.Windows;

    using Midafen.Languages;

    using PrireRia;
    using PrireRia.Meters;
    using PrireRia.Utils;

    public class PathTypeAGCLevelComparisonTest : HealthCareMultiOutcomeTest
    {
        #region Fields

        /// <summary>
        /// Read from the 'LangNew' application resource. The 'as' cast leaves it null if that
        /// resource is not a LanguageManagerEx, and the GetText call in Execute would then throw.
        /// </summary>
        private LanguageManager mLanguage;

        private readonly ePathType mPathType;

        #endregion

        #region Constructors and Destructors

        public PathTypeAGCLevelComparisonTest(MasterTestManager mtm, ePathType pathType)
            : base(
                "AGCLevelComparison", 
                PathConfigurations.GetLabelPathTypeString(pathType) + " Path AGC Level Comparison", 
                mtm, 
                string.Empty, 
                GetNumOutcomesForPathType(mtm, pathType))
        {
            this.mLanguage = Application.Current.Resources["LangNew"] as LanguageManagerEx;
            this.mPathType = pathType;
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Counts unordered pairs as n*(n-1)/2. For example, 4 paths give 6 outcomes, 3 paths give
        /// 3, and 0 or 1 path gives 0. For 2 paths the formula and the special case both give 1.
        /// </summary>
        public static int GetNumOutcomesForPathType(MasterTestManager mtm, ePathType pathType)
        {
            int numPaths = mtm.PathConfigurations.GetPathsByType(pathType).Length;
            int numOutcomes = numPaths * (numPaths - 1) / 2;

            if (numPaths == 2)
            {
                // Special case for 2 paths as there will only be 1 outcome as
                // the first comparison will result in the other combination
                numOutcomes = 1;
            }

            return numOutcomes;
        }

        /// <summary>
        /// If a lookup throws, for example on a missing accumulator list or tag, the exception is
        /// logged, Outcome becomes FAILED and the exception is rethrown, so the caller still sees
        /// the failure.
        /// </summary>
        public override EHealthcareTestOutcome Execute(params object[] args)
        {
            int[] arrPathNums;
            try
            {
                this.ClearResults();

                var allAccumulators =
                    (List<WPFIssTagAccumulator>)this.TestManager.CompletedAccumulators["AGCLevels_Test"];

                var arrResults = new List<double>();
                var arrResultsNames = new List<string>();

                int iAccumulator = 0;
                string pathname = PathConfigurations.GetPathTypeString(this.mPathType, this.mLanguage);
                string limitname = string.Format("AGCLevel_{0}Comparison_Test", pathname);
                // Every pair is judged against this one limit, whose key embeds the path type
                // string.
                this.Limits = new List<HealthCareLimits> { this.TestManager.TestLimits[limitname] };

                arrPathNums = this.TestManager.PathConfigurations.GetPathsByType(this.mPathType);

                // Starts as PASSED before any pair is scored. It is set to NotPerformed below when
                // no pair had two good paths.
                this.Outcome = EHealthcareTestOutcome.PASSED;
                int iPassedPaths = 0;
                // Visits each unordered pair once. For paths [0, 2, 5] the pairs are (0,2), (0,5)
                // and (2,5), which matches the count from GetNumOutcomesForPathType.
                for (int i = 0; i < arrPathNums.Length - 1; i++)
                {
                    for (int j = i + 1; j < arrPathNums.Length; j++)
                    {
                        // Tag names use 1-based path numbers, hence the +1.
                        int tempi = i;
                        double pathAAGCLevelA =
                            allAccumulators.Find(p => p.Name == string.Format("MeasAppl$I0{0}$Diagnostics$DSP_TrSNRGain$Path_{1}$GainTrA$Val", this.TestManager.IONumber, arrPathNums[tempi] + 1)).Average;
                        double pathAAGCLevelB =
                            allAccumulators.Find(p => p.Name == string.Format("MeasAppl$I0{0}$Diagnostics$DSP_TrSNRGain$Path_{1}$GainTrB$Val", this.TestManager.IONumber, arrPathNums[tempi] + 1)).Average;
                        double pathAAGCLevel = (pathAAGCLevelA + pathAAGCLevelB) / 2;

                        int tempj = j;
                        double pathBAGCLevelA =
                            allAccumulators.Find(p => p.Name == string.Format("MeasAppl$I0{0}$Diagnostics$DSP_TrSNRGain$Path_{1}$GainTrA$Val", this.TestManager.IONumber, arrPathNums[tempj] + 1)).Average;
                        double pathBAGCLevelB =
                            allAccumulators.Find(p => p.Name == string.Format("MeasAppl$I0{0}$Diagnostics$DSP_TrSNRGain$Path_{1}$GainTrB$Val", this.TestManager.IONumber, arrPathNums[tempj] + 1)).Average;
                        double pathBAGCLevel = (pathBAGCLevelA + pathBAGCLevelB) / 2;

                        // Levels of 40 and 50 give 0.8. A zero second level gives infinity (or NaN
                        // for 0/0); ConvertResultsInfinityToNaN turns infinity into NaN in the
                        // stored results.
                        double calcAGCLevel = Math.Abs(pathAAGCLevel / pathBAGCLevel);

                        // Only pairs whose paths are both good are scored. Other pairs still get a
                        // slot with a 0 result and a NotPerformed sub-outcome, so results, names
                        // and sub-outcomes stay aligned by pair index.
                        if (TestManager.IsGoodPath(arrPathNums[i]) && TestManager.IsGoodPath(arrPathNums[j]))
                        {
                            iPassedPaths++;
                            arrResults.Add(calcAGCLevel);

                            // The result name stacks the two path labels on separate lines.
                            arrResultsNames.Add(string.Format("{0}\r\n{1}", 
                                TestManager.PathConfigurations.Paths[arrPathNums[i]].PathLabel, 
                                TestManager.PathConfigurations.Paths[arrPathNums[j]].PathLabel));
                            BuildOutcome(
                                string.Format(mLanguage.GetText("PathcomparedtoPath"), pathname, 
                                    arrPathNums[i] + 1, 
                                    arrPathNums[j] + 1), 
                                calcAGCLevel, 
                                this.Limits[0], 
                                iAccumulator++, 
                                false);
                        }
                        else
                        {
                            arrResults.Add(0);
                            arrResultsNames.Add(string.Format("{0}\r\n{1}",
                                TestManager.PathConfigurations.Paths[arrPathNums[i]].PathLabel,
                                TestManager.PathConfigurations.Paths[arrPathNums[j]].PathLabel));
                            // iAccumulator advances in both branches, so the sub-outcome index
                            // always equals the pair's position in the loop.
                            this.SubOutcomes[iAccumulator++] = EHealthcareTestOutcome.NotPerformed;
                        }
                    }
                }

                if (iPassedPaths == 0)
                {
                    Outcome = EHealthcareTestOutcome.NotPerformed;
                }

                this.CalculatedResults = arrResults.ToArray();
                ConvertResultsInfinityToNaN();
                this.ResultNames = arrResultsNames.ToArray();
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
                this.Outcome = EHealthcareTestOutcome.FAILED;
                throw;
            }

            return this.Outcome;
        }
        #endregion
    }
}
