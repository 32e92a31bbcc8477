/*
 * Measures flow asymmetry by comparing velocity-of-gas averages between groups of measurement
 * paths, choosing the groups and comparisons by meter type. Execute dispatches to one helper per
 * meter family. Each helper reads PathVOG averages by index, computes values through
 * HealthCareCalcs, appends all but the last result with AddToResults and finishes with SetResults,
 * which adds the last one and publishes the arrays and total outcome. The shared MinVelocity flag
 * is refreshed before each calculation because both the calculations and the per-result grading
 * read it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using PrireRia;
using PrireRia.Meters;
using PrireRia.Utils;
using Midafen.Languages;

namespace EvdeNia
{
  public class AsymmetryTest : HealthCareMultiOutcomeTest
  {
    #region "Private Fields"
    private LanguageManager languagemanager;
    private readonly eMeterType metertype;
    /// <summary>
    /// Filled from HealthCareUtils.ReturnMinVelocity by each helper and passed to both the
    /// asymmetry calculations and BuildOutcome.
    /// </summary>
    bool MinVelocity;
    #endregion

    public AsymmetryTest(MasterTestManager mtm)
      : base("Asymmetry", "Asymmetry", mtm, string.Empty, 3)
    {
      MinVelocity = false;
      metertype = mtm.SubMeterType;
      languagemanager = Application.Current.Resources["LangNew"] as LanguageManagerEx;
      // Reserves one, two or three sub-outcome slots by meter type; the AMX400 branch, for
      // example, grades two results, Axial then leftvsright.
      switch (mtm.SubMeterType)
      {
        case eMeterType.Q_Sonic_IIK:
        case eMeterType.Q_sonicPlus:
        case eMeterType.SenturionLC:
          SubOutcomes = new EHealthcareTestOutcome[1];
          break;
        case eMeterType.AMX400:
          SubOutcomes = new EHealthcareTestOutcome[2];
          break;
        default:
          SubOutcomes = new EHealthcareTestOutcome[3];
          break;
      }
    }
    /// <summary>
    /// Switches for the different meter types.
    /// </summary>
    /// <param name="args">The args.</param>
    /// <returns></returns>
    public override EHealthcareTestOutcome Execute(params object[] args)
    {
      try
      {
        ClearResults();
        // Stays NotPerformed for meter types with no case below, since no helper then replaces it.
        Outcome = EHealthcareTestOutcome.NotPerformed;
        Limits = new List<HealthCareLimits> { TestManager.TestLimits["Asymmetry_Test"] };
        var vogaccumualtor = (List<WPFIssTagAccumulator>)TestManager.CompletedAccumulators["PathVOG"];
        switch (metertype)
        {
          case eMeterType.SharkLT:
          case eMeterType.Q_Sonic:
          case eMeterType.SenturionLC:
            NotPerformedExecute();
            break;
          case eMeterType.SharkLTLC:
            AxialAsymmetryExecute(vogaccumualtor, new[] { 0, 1 });
            break;
          case eMeterType.Q_SonicIIKO:
            AxialAsymmetryExecute(vogaccumualtor, new[] { 1, 2 });
            break;
          case eMeterType.Q_Sonic_IIK:
            AxialAsymmetryExecute(vogaccumualtor, new[] { 1, 2, 3 });
            break;
          case eMeterType.AMX400:
            QSonicPlusAsymmetryExecute(vogaccumualtor);
            break;
          case eMeterType.SONIC_V2:
            // Direct paths are listed as left top, left bottom, right top, right bottom, followed
            // by the left and right axial paths; SONIC_V2 numbers its paths differently from the
            // other SONIC types.
            DirectAxialAsymmetryExecute(vogaccumualtor, new[] { 1, 2, 5, 6 }, new[] { 3, 4 });
            break;
          case eMeterType.SONIC_VI:
          case eMeterType.SONIC_VII:
          case eMeterType.SONIC_VX_III:
          case eMeterType.SONIC_VX:
            DirectAxialAsymmetryExecute(vogaccumualtor, new[] { 0, 1, 4, 5 }, new[] { 2, 3 });
            break;
          case eMeterType.Q_sonicPlus:
            CheckSonicVX3AsymmetryExecute(vogaccumualtor);
            break;
            
        }
      }
      catch (Exception e)
      {
        // Any failure in a helper, such as an index past the end of the accumulator list, is
        // logged, marks the test FAILED and is rethrown to the caller.
        Utils.WriteException(e);
        Outcome = EHealthcareTestOutcome.FAILED;
        throw;
      }
      return Outcome;
    }

    /// <summary>
    /// Produces three results in order. First the direct left pair against the direct right pair,
    /// then the two axial paths against each other. Last, a top group (left top, axial left, right
    /// top) against a bottom group (left bottom, axial right, right bottom). For SONIC_VI the top
    /// group reads paths 0, 2 and 4.
    /// </summary>
    private void DirectAxialAsymmetryExecute(List<WPFIssTagAccumulator>  vogaccumulator, int[] directpaths, int[] axialpaths)
    {
      var resultnames = new List<string>();
      var results = new List<double>();
      double directlefttop = vogaccumulator[directpaths[0]].Average;
      double directleftbottom = vogaccumulator[directpaths[1]].Average;
      double directrighttop = vogaccumulator[directpaths[2]].Average;
      double directrightbottom = vogaccumulator[directpaths[3]].Average;
      double axialleft = vogaccumulator[axialpaths[0]].Average;
      double axialright = vogaccumulator[axialpaths[1]].Average;
      MinVelocity = HealthCareUtils.ReturnMinVelocity(TestManager);
      double asymmetryvalue = HealthCareCalcs.QSonicAsymmetryCompare(new[] { directlefttop, directleftbottom },
        new[] { directrighttop, directrightbottom }, MinVelocity);
      AddToResults("leftvsright", results, resultnames, asymmetryvalue);
      double asymmetryaxialvalue = HealthCareCalcs.AxialAsymmetry(new[] { axialleft, axialright }, MinVelocity);
      AddToResults("Axial", results, resultnames, asymmetryaxialvalue);
      double asymmetryfourvalue = HealthCareCalcs.QSonicAsymmetryCompare(new[] { directlefttop, axialleft, directrighttop },
                                                                         new[] { directleftbottom, axialright, directrightbottom },
                                                                         MinVelocity);
      SetResults("topvsbottom", results, resultnames, asymmetryfourvalue);
    }

    /// <summary>
    /// Compares the single average at index 0 with the one at index 2 and stores it as the only
    /// result, labelled topvsbottom.
    /// </summary>
    private void CheckSonicVX3AsymmetryExecute(List<WPFIssTagAccumulator> vogaccumulator)
    {
      var resultnames = new List<string>();
      var results = new List<double>();
      double A = vogaccumulator[0].Average;
      double C = vogaccumulator[2].Average;
      MinVelocity = HealthCareUtils.ReturnMinVelocity(TestManager);
      double asymmetryvalue = HealthCareCalcs.QSonicAsymmetryCompare(new[] { A },
                                                new[] { C }, MinVelocity);
      SetResults("topvsbottom", results, resultnames, asymmetryvalue);
    }

    /// <summary>
    /// Uses fixed indexes: left paths 0 and 1, axial 2 and 3, right 4 and 5. This gives Axial as
    /// result 0 and leftvsright as result 1.
    /// </summary>
    private void QSonicPlusAsymmetryExecute(List<WPFIssTagAccumulator> vogaccumulator)
    {
      var resultnames = new List<string>();
      var results = new List<double>();
      double directlefttop = vogaccumulator[0].Average;
      double directleftbottom = vogaccumulator[1].Average;
      double directrighttop = vogaccumulator[4].Average;
      double directrightbottom = vogaccumulator[5].Average;
      double axialleft = vogaccumulator[2].Average;
      double axialright = vogaccumulator[3].Average;
      MinVelocity = HealthCareUtils.ReturnMinVelocity(TestManager);
      double asymmetryaxialvalue = HealthCareCalcs.AxialAsymmetry(new[] { axialleft, axialright }, MinVelocity);
      AddToResults("Axial", results, resultnames, asymmetryaxialvalue);
      double asymmetryfourvalue = HealthCareCalcs.QSonicAsymmetryCompare(new[] { directlefttop, directleftbottom },
                                                                         new[] { directrighttop, directrightbottom },
                                                                         MinVelocity);
      SetResults("leftvsright", results, resultnames, asymmetryfourvalue);
    }

    /// <summary>
    /// Compares the averages of all listed axial paths in the given order, yielding one Axial
    /// result; the Q_Sonic_IIK case passes three paths.
    /// </summary>
    private void AxialAsymmetryExecute(List<WPFIssTagAccumulator> vogaccumulator, int[] axialpaths)
    {
      var resultnames = new List<string>();
      var results = new List<double>();
      double[] pathresults = GetPathAverages(vogaccumulator, axialpaths);
      MinVelocity = HealthCareUtils.ReturnMinVelocity(TestManager);
      double asymmetryresult = HealthCareCalcs.AxialAsymmetry(pathresults, MinVelocity);       
      SetResults("Axial", results, resultnames, asymmetryresult);
    }

    /// <summary>
    /// Keeps the order of the index array, so pathresults[i] belongs to path axialpaths[i].
    /// </summary>
    private static double[] GetPathAverages(List<WPFIssTagAccumulator> vogaccumulator, int[] axialpaths)
    {
      var pathresults = new double[axialpaths.Length];
      for (int i = 0; i < axialpaths.Length; i++)
      {
        pathresults[i] = vogaccumulator[axialpaths[i]].Average;
      }
      return pathresults;
    }

    private void NotPerformedExecute()
    {
      // With outcome false, a localized empty name is added but no value, leaving
      // CalculatedResults empty and ResultNames with one entry.
      SetResults(string.Empty, new List<double>(), new List<string>(), 0.0, false);
    }

    private void AddToResults(string name, List<double> results, List<string> resultnames, double asymmetryvalue)
    {
      // The name is a language key translated here, so result labels follow the current UI
      // language.
      resultnames.Add(languagemanager.GetText(name));
      results.Add(asymmetryvalue);
      // Count() - 1 is the index of the value just appended, so results are graded at positions 0,
      // 1, 2 in the order they were added.
      BuildOutcome(resultnames.Last(), asymmetryvalue, Limits[0], results.Count() - 1, MinVelocity);
    }

    private void SetResults(string name, List<double> results, List<string> resultnames, double asymmetryvalue, bool outcome = true)
    {
      resultnames.Add(languagemanager.GetText(name));
      if (outcome)
      {
        results.Add(asymmetryvalue);
        BuildOutcome(resultnames.Last(), asymmetryvalue, Limits[0], results.Count() - 1, MinVelocity);
      }
      // Published only here, after the last value, so the arrays include every value the calling
      // helper collected.
      CalculatedResults = results.ToArray();
      ResultNames = resultnames.ToArray();
      // Computed after the final BuildOutcome call so that call is included; infinite values are
      // then turned into NaN.
      Outcome = GetTotalOutcome();
      ConvertResultsInfinityToNaN();
    }
  }
}
