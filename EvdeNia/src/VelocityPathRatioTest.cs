/*
 * Compares each path's average velocity from the completed "PathVOG" accumulators with the overall
 * average from the first "VOG" accumulator. The absolute ratio is judged against a per-path limit
 * chosen by the path's localized type name. When the minimum-velocity check returns true, each
 * ratio is replaced by the midpoint of its warning limits, and that flag is passed to
 * BuildOutcome. Finally, results, names, limits and sub-outcomes are permuted together into
 * display order before being stored.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using PrireRia;
using PrireRia.ISS;
using PrireRia.Meters;
using PrireRia.Utils;
using Midafen.Languages;
using HealthCareDataModel;

// ReSharper disable CheckNamespace

namespace EvdeNia
{
    /// <summary>
    ///   Healthcare veLocity path ratio test, also known as VOG Ratio.
    /// </summary>
    public class VelocityPathRatioTest : HealthCareMultiOutcomeTest
    {
        private LanguageManager mLanguage;

        /// <summary>
        ///   Flag set from the minimum velocity check
        /// </summary>
        public bool MinVelocity;

        private readonly eMeterType metertype;
        private readonly PathConfigurations pathconfigurations;

        public VelocityPathRatioTest (MasterTestManager mtm)
            : base ("VelocityPathRatio", "VOG Ratio", mtm, string.Empty, mtm.NumPaths)
        {
            // Cast with as, so mLanguage is null if the resource is of another type; it is used
            // only to name path types for limit keys.
            mLanguage = Application.Current.Resources["LangNew"] as LanguageManagerEx;
            metertype = mtm.SubMeterType;
            pathconfigurations = mtm.PathConfigurations;
            MinVelocity = false;
            SubOutcomes = new EHealthcareTestOutcome[mtm.NumPaths];
        }

        /// <summary>
        /// Any exception is logged, leaves the test FAILED and is rethrown; the args are not read.
        /// </summary>
        public override EHealthcareTestOutcome Execute (params object[] args)
        {
            try
            {
                DefaultVelocityPathRatioExecute();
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
        /// This method is the default way to calculate the VOG Path ratio
        /// </summary>
        private void DefaultVelocityPathRatioExecute ()
        {
            ClearResults();

            var lstCalculatedResults = new List<double>();
            var lstResultNames = new List<string>();

            var lstPathsVOG = (List<WPFIssTagAccumulator>)TestManager.CompletedAccumulators["PathVOG"];
            var lstVOG = (List<WPFIssTagAccumulator>)TestManager.CompletedAccumulators["VOG"];

            NumBars = -1;
            Outcome = EHealthcareTestOutcome.PASSED;
            Limits = new List<HealthCareLimits>();
            // Only the first VOG accumulator is read, and it is the divisor for every path.
            var vogAvgForAllPaths = lstVOG[0].Average;

            // We need to know how many paths are good so that we can calculate the average
            var goodpaths = GetNumGoodPaths(lstPathsVOG);

            // Refreshed on every execution and left in the public field afterwards.
            MinVelocity = HealthCareUtils.ReturnMinVelocity(TestManager);

            // For each path get the average velocity and calculate the path ratio
            for (var path = 0; path < TestManager.NumPaths; path++)
            {
                var pathType = PathConfigurations.GetPathTypeString(TestManager.PathConfigurations.GetPathType(path), mLanguage);
                // One limit is appended per path in path order, so Limits[path] is this path's
                // limit until the reordering below.
                Limits.Add(TestManager.TestLimits["VelocityPathRatio_" + pathType + "_Test"]);

                // The accumulator is matched by name from the I/O number and the 1-based path
                // number.
                var lstVOGForCurrentPath =
                    lstPathsVOG.Find(
                        p => p.Name == string.Format("MeasAppl$I0{0}$Diagnostics$VoGpath$Path_{1}$Val", TestManager.IONumber, path + 1));
                var pathvogaverage = lstVOGForCurrentPath.Average;

                // Example: warning limits of 0.95 and 1.05 give 1.0 when MinVelocity is set.
                // Otherwise a path average of 10.2 against an overall 10.0 gives 1.02, and
                // Math.Abs keeps the ratio positive when the velocities are negative.
                var pathratio = MinVelocity ? (Limits[Limits.Count - 1].HighWarning + Limits[Limits.Count - 1].LowWarning)/2 : Math.Abs(pathvogaverage/vogAvgForAllPaths);

                // Setup Outo comes
                if (TestManager.IsGoodPath(path))
                {
                    lstCalculatedResults.Add(pathratio);
                    var subrowLabel = string.Format("{0}", TestManager.PathConfigurations.Paths[path].PathLabel);
                    lstResultNames.Add(subrowLabel);
                    BuildOutcome(subrowLabel, pathratio, Limits[path], path,MinVelocity);
                }
                else
                {
                    lstCalculatedResults.Add(0.0);
                    var subrowLabel = string.Format("{0}", TestManager.PathConfigurations.Paths[path].PathLabel);
                    lstResultNames.Add(subrowLabel);
                    SubOutcomes[path] = EHealthcareTestOutcome.NotPerformed;
                }
            }

            if (goodpaths == 0)
            {
                Outcome = EHealthcareTestOutcome.NotPerformed;
            }

            // This must run before the lists become arrays, since it reorders them in place
            // together with Limits and SubOutcomes.
            RearrangeToDisplayOrder(lstCalculatedResults, lstResultNames);
            CalculatedResults = lstCalculatedResults.ToArray();
            ConvertResultsInfinityToNaN();
            ResultNames = lstResultNames.ToArray();
        }

        /// <summary>
        /// Puts into slot k the entry whose display number is k, swapping results, names, limits,
        /// sub-outcomes and display numbers together. Example: display numbers [2, 0, 1] become [0,
        /// 2, 1] after slot 0 and [0, 1, 2] after slot 1. With unique display numbers, earlier
        /// slots already hold smaller numbers and are never moved; a number no path has leaves its
        /// slot unchanged.
        /// </summary>
        private void RearrangeToDisplayOrder (List<double> results, List<string> names)
        {
            var arrDisplayNumbers = new int[TestManager.PathConfigurations.Paths.Count];
            for (var i = 0; i < arrDisplayNumbers.Length; i++)
            {
                arrDisplayNumbers[i] = TestManager.PathConfigurations.Paths[i].DisplayNumber;
            }

            for (var iPosition = 0; iPosition < results.Count; iPosition++)
            {
                for (var iDestination = 0; iDestination < results.Count; iDestination++)
                {
                    if (arrDisplayNumbers[iDestination] == iPosition)
                    {
                        var temp = results[iPosition];
                        results[iPosition] = results[iDestination];
                        results[iDestination] = temp;
                        var tempname = names[iPosition];
                        names[iPosition] = names[iDestination];
                        names[iDestination] = tempname;
                        var templimit = Limits[iPosition];
                        Limits[iPosition] = Limits[iDestination];
                        Limits[iDestination] = templimit;
                        var tempoutcome = SubOutcomes[iPosition];
                        SubOutcomes[iPosition] = SubOutcomes[iDestination];
                        SubOutcomes[iDestination] = tempoutcome;
                        var tempdisplay = arrDisplayNumbers[iPosition];
                        arrDisplayNumbers[iPosition] = arrDisplayNumbers[iDestination];
                        arrDisplayNumbers[iDestination] = tempdisplay;
                        break;
                    }
                }
            }
        }


        /// <summary>
        /// Counts the indices 0 to Count - 1 that TestManager reports as good; the list's length is
        /// used only as the bound.
        /// </summary>
        private int GetNumGoodPaths (List<WPFIssTagAccumulator> lstAccumulators)
        {
            var goodpaths = 0;
            for (var i = 0; i < lstAccumulators.Count; i++)
            {
                if (TestManager.IsGoodPath(i)) goodpaths++;
            }
            return goodpaths;
        }
    }
}
