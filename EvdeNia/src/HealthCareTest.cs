/*
 * Base types for health-care tests that compare computed results against HealthCareLimits and
 * build up an overall outcome and a text report. A subclass implements Execute and fills
 * CalculatedResults. It passes each result with its limits through BuildOutcome, which grades it,
 * appends a line to OutcomeDetail and merges the grade into Outcome. The multi-outcome variant
 * also records each grade in a SubOutcomes slot and combines the slots in GetTotalOutcome, while
 * ClearResults resets this state between runs.
 */
using System;
using System.Collections.Generic;
using Midafen.Languages;
using PrireRia;
using PrireRia.Utils;

namespace EvdeNia
{
  public abstract  class HealthCareMultiOutcomeTest : HealthCareTest
    {
          /// <summary>
          /// Resets the base outcome and detail text, then sets every slot to NotPerformed; the
          /// array length chosen in the constructor is kept.
          /// </summary>
          public override  void ClearResults()
        {
            base.ClearResults();
            for (int i = 0; i < SubOutcomes.Length; i++)
                SubOutcomes[i] = EHealthcareTestOutcome.NotPerformed;
        }

          public  EHealthcareTestOutcome[] SubOutcomes { get; set; }
          protected HealthCareMultiOutcomeTest(string testname, string labelname, MasterTestManager mtm, string outcomeunit, int numsuboutcomes)
            : base(testname , labelname, mtm, outcomeunit)
        {
            SubOutcomes = new EHealthcareTestOutcome[numsuboutcomes];
        }
        /// <summary>
        /// When MinVelocity is true, the base call returns NotPerformed and the slot is left
        /// unchanged. A suboutcome of -1 grades the result and updates Outcome without storing it
        /// in any slot.
        /// </summary>
        protected EHealthcareTestOutcome BuildOutcome(string testDescription, double result, HealthCareLimits limits, int suboutcome = -1, bool MinVelocity = false)
        {
            EHealthcareTestOutcome outcome = base.BuildOutcome(testDescription, result, limits, MinVelocity);
            // fill the specific suboutcome index with outcome

            if ((!MinVelocity) && (suboutcome != -1))
                SubOutcomes[suboutcome] = outcome;
            return outcome;
        }

          /// <summary>
          /// FAILED wins at once and ends the loop, WARNING outranks PASSED, and NotPerformed slots
          /// are ignored. So [PASSED, WARNING, PASSED] gives WARNING, while an empty array or one
          /// that is all NotPerformed gives NotPerformed.
          /// </summary>
          public EHealthcareTestOutcome GetTotalOutcome()
        {
            EHealthcareTestOutcome retVal = EHealthcareTestOutcome.NotPerformed;
            // if any suboutcome is failed then retval is failed
            for (int i = 0; i < SubOutcomes.Length; i++)
            {
                if (SubOutcomes[i] == EHealthcareTestOutcome.FAILED)
                {
                    retVal = EHealthcareTestOutcome.FAILED;
                    break;
                }
                else if (SubOutcomes[i] == EHealthcareTestOutcome.WARNING)
                    retVal = EHealthcareTestOutcome.WARNING;
                else if ((SubOutcomes[i] == EHealthcareTestOutcome.PASSED) && (retVal != EHealthcareTestOutcome.WARNING))
                    retVal = EHealthcareTestOutcome.PASSED;
            }

            return retVal;
        }
    }
  
    public abstract class HealthCareTest
    {
        public abstract EHealthcareTestOutcome Execute(params object[] args);

        public double[] CalculatedResults { get; protected set; }
        public string Label { get; set; }
        public List<HealthCareLimits> Limits { get; protected set; }
        private LanguageManager languagemanager;
        public string Name { get; set; }
        public int NumBars { get; set; }
        public EHealthcareTestOutcome Outcome { get; set; }
        /// <summary>
        /// Html Result of the test
        /// </summary>
        public string OutcomeDetail { get; set; }
        public string OutcomeUnit { get; set; }
        public string[] ResultNames { get; protected set; }
        public MasterTestManager TestManager { get; set; }

        protected HealthCareTest(string sName, string sLabel, MasterTestManager mtm, string sOutcomeUnit) 
        {
            // The language manager comes from the running WPF application's resources, so the
            // constructor needs Application.Current to exist; BuildOutcome reads its localized
            // texts through this field.
            languagemanager = System.Windows.Application.Current.Resources["LangNew"] as LanguageManagerEx;
            Name = sName;
            Label = sLabel;
            TestManager = mtm;
            OutcomeUnit = sOutcomeUnit;
            NumBars = -1;
        }

        public virtual void ClearResults()
        {
            Outcome = EHealthcareTestOutcome.NotPerformed ;
            OutcomeDetail  = string.Empty ;
        }

        /// <summary>
        /// Looks up the name the test manager stores for the limits object at the given index of
        /// Limits. The match uses ==, which compares references because HealthCareLimits defines no
        /// == operator.
        /// </summary>
        public string GetLimitsName(int index)
        {
            return ((List<Entry<string, HealthCareLimits>>)TestManager.TestLimits).Find(de => de.Value == this.Limits[index]).Key;
        }

        /// <summary>
        /// Grades one result in priority order: NaN fails, then the high and low hard limits apply,
        /// then the high and low warning levels, with NaN bounds skipped. Only the first matching
        /// case adds a line to OutcomeDetail; for HighWarning 8 and HighLimit 10, a value of 9
        /// gives WARNING and 11 gives FAILED.
        /// </summary>
        protected EHealthcareTestOutcome BuildOutcome(string sTestDescription, double dResult, HealthCareLimits limits,bool MinVelocity)
        {
            EHealthcareTestOutcome retVal = EHealthcareTestOutcome.PASSED;
            if (Double.IsNaN(dResult))
            {
                retVal = EHealthcareTestOutcome.FAILED;
                OutcomeDetail += string.Format(languagemanager.GetText("Theresultvalue"), sTestDescription);
            }
            else if ((!double.IsNaN(limits.HighLimit)) && (dResult > limits.HighLimit))
            {
                retVal = EHealthcareTestOutcome.FAILED;
                OutcomeDetail += string.Format("The value {0:####0.####} for {1} is above the limit of {2:####0.####}\r\n", dResult, sTestDescription, limits.HighLimit);
            }
            else if ((!double.IsNaN(limits.LowLimit)) && (dResult < limits.LowLimit))
            {
                retVal = EHealthcareTestOutcome.FAILED;
                OutcomeDetail += string.Format(languagemanager.GetText("Thevaluelimitlevel"), dResult, sTestDescription, limits.LowLimit);
            }
            else if ((!double.IsNaN(limits.HighWarning)) && (dResult > limits.HighWarning))
            {
                if (retVal == EHealthcareTestOutcome.PASSED) retVal = EHealthcareTestOutcome.WARNING;
                OutcomeDetail += string.Format("The value {0:####0.####} for {1} is above the warning level of {2:####0.####}\r\n", dResult, sTestDescription, limits.HighWarning);
            }
            else if ((!double.IsNaN(limits.LowWarning)) && (dResult < limits.LowWarning))
            {
                if (retVal == EHealthcareTestOutcome.PASSED) retVal = EHealthcareTestOutcome.WARNING;
                OutcomeDetail += string.Format(languagemanager.GetText("Thevaluewarninglevel"), dResult, sTestDescription, limits.LowWarning);
            }

            // Outcome moves only from PASSED to any grade, or from WARNING to FAILED. A FAILED or
            // NotPerformed Outcome is left as it is, so Outcome must already be PASSED or WARNING
            // for a grade to be recorded.
            if (Outcome == EHealthcareTestOutcome.PASSED)
                   Outcome = retVal;
            else if ((Outcome == EHealthcareTestOutcome.WARNING) && (retVal != EHealthcareTestOutcome.PASSED))
                Outcome = retVal;

            // The detail text has already been appended, but both the test's Outcome and the
            // returned grade are forced to NotPerformed, overriding anything recorded earlier.
            if (MinVelocity) 
            {
                Outcome = EHealthcareTestOutcome.NotPerformed;
                retVal = Outcome;
            }

            return retVal;
        }
       
      /// <summary>
      /// Replaces positive or negative infinity with NaN in place, so that BuildOutcome's NaN
      /// branch grades such results as FAILED; CalculatedResults must already be set.
      /// </summary>
      protected void ConvertResultsInfinityToNaN()
      {
        for (int i = 0 ;i < CalculatedResults.Length ;i++)
          if (double.IsInfinity(CalculatedResults[i]))
            CalculatedResults[i] = double.NaN;
      }
    }
}
