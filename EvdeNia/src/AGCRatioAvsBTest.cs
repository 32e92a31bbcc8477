/*
 * Computes, for each measurement path, the ratio of the averaged gain A tag to the averaged gain B
 * tag, using the accumulators stored by the completed AGCLevels_Test, and grades each ratio
 * against one shared limit. Paths the manager marks as bad get a zero result and a NotPerformed
 * sub-outcome. If no path is good, the whole test is NotPerformed.
 */
using System;
using System.Collections.Generic;
using PrireRia.Parm;
using PrireRia.Utils;

namespace EvdeNia
{
  public class AGCRatioAvsBTest : HealthCareMultiOutcomeTest
  {
    public AGCRatioAvsBTest(MasterTestManager testmanager)
      : base("AGCRatioAvsB_Test", "AGCRatioAvsB_Test", testmanager, string.Empty, testmanager.NumPaths)
    {
    }

    public override EHealthcareTestOutcome Execute(params object[] args)
    {
      try
      {
        ClearResults();
        CalculatedResults = new double[TestManager.NumPaths];
        Limits = new List<HealthCareLimits> { TestManager.TestLimits["AGCRatioAvsB_Test"] };
        // If the AGC levels run has no accumulators under this key, the exception is logged, the
        // outcome is set to FAILED and the exception is rethrown.
        var tagAccumulatorList = (List<WPFIssTagAccumulator>)TestManager.CompletedAccumulators["AGCLevels_Test"];

        Outcome = EHealthcareTestOutcome.PASSED;
        ResultNames = new string[TestManager.NumPaths];
        int j = 0;
        int goodPathCount = 0;
        for (int i = 0; i < TestManager.NumPaths; i++)
        {
          int currentPathNumber = i;
          if (TestManager.IsGoodPath(i))
          {
            // Each path appends a copy of the first limit, so the list ends with NumPaths + 1
            // entries, while grading only reads Limits[0].
            Limits.Add(Limits[0]);

            // Tag names use the 1-based path number, so index 0 reads Path_1. Averages of 2.0 and
            // 4.0 give 0.5, and a zero B average gives infinity, which is turned into NaN below. A
            // tag that is not found makes Find return null and throws.
            double agcratio = tagAccumulatorList.Find(p => p.Name == $"MeasAppl$I0{TestManager.IONumber}$Diagnostics$DSP_TrSNRGain$Path_{currentPathNumber + 1}$GainTrA$Val").Average / tagAccumulatorList.Find(p => p.Name == $"MeasAppl$I0{TestManager.IONumber}$Diagnostics$DSP_TrSNRGain$Path_{currentPathNumber + 1}$GainTrB$Val").Average;
            CalculatedResults[j] = agcratio;

            ResultNames[j] = TestManager.PathConfigurations.Paths[currentPathNumber].PathLabel;

            BuildOutcome(ResultNames[j], CalculatedResults[j], Limits[0], i, false);

            // j grows in both branches, so it always equals i and results stay aligned with path
            // positions.
            j++;
            goodPathCount++;
          }
          else
          {
            Limits.Add(Limits[0]);
            CalculatedResults[j] = 0.0;
            ResultNames[j] = TestManager.PathConfigurations.Paths[currentPathNumber].PathLabel;
            SubOutcomes[j] = EHealthcareTestOutcome.NotPerformed;
            j++;
          }
        }

        if (goodPathCount == 0)
        {
          Outcome = EHealthcareTestOutcome.NotPerformed;
        }

        ConvertResultsInfinityToNaN();
      }
      catch (Exception e)
      {
        Utils.WriteException(e);
        Outcome = EHealthcareTestOutcome.FAILED;
        throw;
      }
      return Outcome;
    }
  }
}
