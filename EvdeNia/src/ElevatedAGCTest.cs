/*
 * Checks the averaged gain tag value of each transducer, A then B, on every path against the
 * "AGCElevated_Level_Test" limit, using accumulators that an earlier "AGCLevels_Test" run left in
 * the test manager. Paths the manager marks bad get 0 and NotPerformed, and the whole test becomes
 * NotPerformed when no path is good. Each result also gets a two-line display name built from its
 * path label.
 */
using PrireRia.Utils;
using System;
using System.Collections.Generic;
using PrireRia.Meters;

namespace EvdeNia
{
    public class ElevatedAGCTest : HealthCareMultiOutcomeTest
    {
        /// <summary>
        /// Two sub-outcome slots per path, one for each transducer.
        /// </summary>
        public ElevatedAGCTest(MasterTestManager mtm) : base("Elevated AGC", "Elevated AGC", mtm, string.Empty, mtm.NumPaths * 2)
        {
            ;
        }

        public override EHealthcareTestOutcome Execute(params object[] args)
        {
            ClearResults();

            int resultindex = 0;

            try
            {
                int numSubOutcomes = TestManager.NumPaths*2;

                CalculatedResults = new double[numSubOutcomes];
                ResultNames = new string[numSubOutcomes];

                Outcome = EHealthcareTestOutcome.PASSED;
                // The limit lookup here and the accumulator lookup below both need entries stored
                // under these keys before Execute runs.
                Limits = new List<HealthCareLimits>() {TestManager.TestLimits["AGCElevated_Level_Test"]};

                List<WPFIssTagAccumulator> agclevelsacc =
                    (List<WPFIssTagAccumulator>) TestManager.CompletedAccumulators["AGCLevels_Test"];
                int numgoodpath = 0;


                // Slots fill in the order path 0 A, path 0 B, path 1 A, and so on, so slot =
                // path*2 + (0 for A, 1 for B); for example, path 1 transducer B lands in slot 3.
                for (int pathnumber = 0; pathnumber < TestManager.NumPaths; pathnumber++) // pathnumber - 0 based
                {
                    string[] tranducers = new[] { "A", "B" };

                    foreach (string transducer in tranducers)
                    {
                        if (TestManager.IsGoodPath(pathnumber))
                        {
                            // Counts good path-transducer pairs, and only a count of zero is acted
                            // on.
                            numgoodpath++;
                            // Transducer M$I0 Diagnostics $DSP_TrSNRGain $Path_1 $GainTrA $Backing $Slope

                            ResultNames[resultindex] = GetResultName(pathnumber, transducer);    // it may exceed 4 characters.

                            // Tag path numbers are 1-based, so pathnumber 0 reads Path_1.
                            string tag = string.Format("MeasAppl$I0{0}$Diagnostics$DSP_TrSNRGain$Path_{1}$GainTr{2}$Val",TestManager.IONumber, pathnumber + 1,transducer);
                            CalculatedResults[resultindex++] = agclevelsacc.Find(p => p.Name == tag).Average;

                            string teststepname = string.Format("Path {0} Transducer {1}", pathnumber + 1, transducer);

                            // resultindex was already advanced above, so resultindex - 1 is this
                            // transducer's slot.
                            BuildOutcome(teststepname, CalculatedResults[resultindex - 1], Limits[0], resultindex - 1, false);
                        }
                        else
                        {
                            CalculatedResults[resultindex] = 0;
                            ResultNames[resultindex] = GetResultName(pathnumber, transducer);

                            SubOutcomes[resultindex++] = EHealthcareTestOutcome.NotPerformed;
                        }
                    }
                }

                // With no good path, this replaces the initial PASSED.
                if (numgoodpath == 0)
                {
                    Outcome = EHealthcareTestOutcome.NotPerformed;
                }

                ConvertResultsInfinityToNaN();
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
                Outcome = EHealthcareTestOutcome.FAILED;

                // Outcome is set to FAILED before rethrowing, so the object records the failure
                // and the caller still receives the exception.
                throw;
            }

            return Outcome;
        }

        private string GetResultName(int iPath, string sTransducer)
        {
            string resultname = TestManager.PathConfigurations.Paths[iPath].PathLabel + sTransducer;

            // For example, label "AB12" with "A" gives "AB12A": the meter types listed below split
            // it after four characters into "AB12\r\nA", and others split after two into
            // "AB\r\n12A". Names of four or fewer characters get a blank second line, so every
            // name spans two lines.
            if (resultname.Length > 4)
            {
                // Need to break it

                switch (TestManager.SubMeterType)
                {
                    case eMeterType.DSS:
                    case eMeterType.USM3_DSS:
                    case  eMeterType.USM3_K_S:
                    case eMeterType.MAG_DSS:
                        resultname = resultname.Substring(0, 4) + "\r\n" + resultname.Substring(4);
                        break;
                    default :
                        resultname = resultname.Substring(0, 2) + "\r\n" + resultname.Substring(2);
                        break;
                }
               
            }
            else
            {
                resultname += "\r\n ";
            }


            return resultname;
        }
    }

}
