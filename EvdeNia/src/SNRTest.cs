/*
 * Produces two SNR results per measurement path, one for transducer A and one for transducer B.
 * Execute reads the averaged SNR accumulator for each transducer by tag name and builds a two-line
 * display label. It grades good paths against the single SNR_Test limit set and marks unusable
 * paths NotPerformed with a zero value. If no path is usable, the overall outcome becomes
 * NotPerformed. Any exception is logged, sets FAILED and is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Midafen.Languages;
using PrireRia;
using PrireRia.Utils;
using Midafen.SkidFlow;


namespace EvdeNia
{
    public class SNRTest : HealthCareMultiOutcomeTest
    {
        Midafen.Languages.LanguageManager mLanguage;
        public SNRTest(MasterTestManager mtm)
            : base("SNR", "SNR", mtm, string.Empty, mtm.NumPaths * 2)
        {
            //use new lang
            mLanguage = Application.Current.Resources["LangNew"] as PrireRia.LanguageManagerEx;
        }

        public override EHealthcareTestOutcome Execute(params object[] args)
        {
            //A, B for each path
            // so every second results is for a upper and lower and not overall.

            try
            {
                ClearResults();
                // Accumulators are stored untyped, so the entry is cast back to its list type; the
                // cast throws if the entry holds another type.
                List<WPFIssTagAccumulator> accSNRs = (List<WPFIssTagAccumulator>)TestManager.CompletedAccumulators["SNR_Test"];
                Limits = new List<HealthCareLimits>() { TestManager.TestLimits["SNR_Test"] };
                CalculatedResults = new double[TestManager.NumPaths * 2];
                ResultNames = new string[TestManager.NumPaths * 2];
                // Shared slot counter for CalculatedResults, ResultNames and SubOutcomes. It
                // advances on both branches, so path i's A result lands at 2*i and its B result at
                // 2*i+1; for example, path index 1, transducer B goes to slot 3.
                int index = 0;
                Outcome = EHealthcareTestOutcome.PASSED;
                int iPathCount = 0;
                for (int i = 0; i < TestManager.NumPaths; i++)
                {
                    foreach (var Glbl in new String[] { "A", "B" })
                    {
                        // For IONumber 1, i = 0 and "A", the format gives
                        // "MeasAppl$I01$Diagnostics$DSP_TrSNRGain$Path_1$SNRTrA$Val".
                        String tagName;
                        // build tag name
                        tagName = string.Format("MeasAppl$I0{0}$Diagnostics$DSP_TrSNRGain$Path_{1}$SNRTr{2}$Val",
                                                TestManager.IONumber, i + 1, Glbl);

                        String sPathName;
                        sPathName = TestManager.PathConfigurations.Paths[i].PathLabel + Glbl;
                        // Long labels are split onto two lines. Label "Path1" plus "A" gives
                        // "Path1A" (6 chars): the listed SICK types break after 4 characters
                        // ("Path" / "1A") and others break after 2 ("Pa" / "th1A"). Labels of 4 or
                        // fewer characters get a padded second line instead.
                        if (sPathName.Length > 4)
                        {
                            switch (TestManager.SubMeterType)
                            {
                                case PrireRia.Meters.eMeterType.SICK2MHFR32Path:
                                case PrireRia.Meters.eMeterType.SICK6AG6:
                                case PrireRia.Meters.eMeterType.SICK8MOD:
                                case PrireRia.Meters.eMeterType.SICK4MHFR64Path:
                                    sPathName = sPathName.Substring(0, 4) + "\r\n" + sPathName.Substring(4);
                                    break;

                                default:
                                    sPathName = sPathName.Substring(0, 2) + "\r\n" + sPathName.Substring(2);
                                    break;
                            }
                        }
                        else
                        {
                            sPathName += "\r\n ";  //leave this empty space to fill in order not to make some circles looks bigger than others
                        }

                        if (TestManager.IsGoodPath(i))
                        {
                            iPathCount++;
                            // If no accumulator carries this tag name, Find returns null and
                            // reading Average throws, which ends up in the catch block below.
                            CalculatedResults[index] = accSNRs.Find(find => find.Name == tagName).Average;

                            ResultNames[index] = sPathName;

                            BuildOutcome(string.Format(mLanguage.GetText("SNRTestPathTransducer"), (i + 1), Glbl), CalculatedResults[index], Limits[0], index, false);

                            index++;
                        }
                        else
                        {
                            CalculatedResults[index] = 0d;
                            ResultNames[index] = sPathName;
                            // Post-increment keeps the slot numbering aligned with the good-path
                            // branch.
                            SubOutcomes[index++] = EHealthcareTestOutcome.NotPerformed;
                        }
                    }
                }

                // Counts only good transducer entries, so a meter with every path bad reports
                // NotPerformed instead of PASSED.
                if (iPathCount == 0)
                {
                    Outcome = EHealthcareTestOutcome.NotPerformed;
                }
                ConvertResultsInfinityToNaN();
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
                Outcome = EHealthcareTestOutcome.FAILED;
                throw;
            }
            return Outcome;
        }
    }
}
