/*
 * Computes swirl angles in degrees for several SICK meter families and grades them against the
 * SwirlAngle_Test limits. Beam angles are read from meter parameter tags at construction and
 * reloaded whenever the parameters change. Execute dispatches on meter type. One variant averages
 * precomputed swirl-path accumulators into a "Swirl" result. Other variants derive a "Direct"
 * angle from the VOG difference between opposite-direction path groups. A "Swirl" result, a
 * "Direct" result, or both are produced, depending on the meter type. When minimum velocity is not
 * reached, the angles are reported as 0 and the flag is passed to BuildOutcome.
 */
using System;
using System.Collections.Generic;
using PrireRia;
using PrireRia.Meters;
using PrireRia.Utils;
using System.Linq;
using System.Windows;
using Midafen.Languages;

namespace EvdeNia
{
    public class SwirlAngleTest : HealthCareMultiOutcomeTest
    {
        Midafen.Languages.LanguageManager mLanguage;
        private readonly eMeterType metertype;
        private int ionumber;
        /// <summary>
        /// Refreshed from HealthCareUtils.ReturnMinVelocity before each calculation. When true,
        /// computed angles are forced to 0 and the flag is forwarded to BuildOutcome.
        /// </summary>
        private bool minVelocity = false;
        private int[] CWPaths { get; set; }
        private int[] CCWPaths { get; set; }
        private int[] DirectPaths { get; set; }
        /// <summary>
        /// Snapshot of the beam-angle parameters, kept so ValidateBeamAngles can detect a change
        /// and trigger a reload.
        /// </summary>
        private Double[] AllBeamAngles{ get; set; }
        /// <summary>
        /// Combined clockwise/counter-clockwise beam angle; set to 0 for the multi-path SICK types,
        /// which only use the direct angle.
        /// </summary>
        private Double BeamAngle { get; set; }
        /// <summary>
        /// Beam-angle factor that multiplies the relative VOG offset in ExecuteDirectPathSwirls.
        /// </summary>
        private Double DirectBeamAngle { get; set; }
        private int[] AllPaths { get; set; }
        /// <summary>
        /// Factor converting radians from Math.Atan into degrees, about 57.2958.
        /// </summary>
        private Double Pienumber = 180 / Math.PI;
        /// <summary>
        /// metertype and ionumber must be assigned before LoadBeamAngles, which reads both.
        /// SetupSubOutcomes fixes the SubOutcomes length that each calculation later uses to size
        /// CalculatedResults.
        /// </summary>
        public SwirlAngleTest(MasterTestManager mtm)
            : base("SwirlAngle_Test", "Swirl Angle", mtm, "°", 1)
        {
            Pienumber = 180 / Math.PI;
            minVelocity = false;

            //use new lang
            mLanguage = Application.Current.Resources["LangNew"] as PrireRia.LanguageManagerEx;
            metertype = mtm.SubMeterType;
            ionumber = mtm.IONumber;
            LoadBeamAngles();
            SetupSubOutcomes();
        }


        /// <summary>
        /// Beam angles are revalidated first, so every branch works with current geometry. For
        /// IllegalMeter nothing is computed and Outcome is returned as it stands.
        /// </summary>
        public override EHealthcareTestOutcome Execute(params object[] args)
        {
            try
            {
                ValidateBeamAngles();
                switch (metertype)
                {
                    case eMeterType.SICK2MHFR:
                        CalcQSonicMaxSwirl();
                        break;
                    case eMeterType.SICK4MHFR:
                        CalcCheckSonic3();
                        break;
                    case eMeterType.SICK2MHFR32Path:  case eMeterType.SICK6AG6:                     
                    case eMeterType.SICK8MOD:  case eMeterType.SICK4MHFR64Path:
                        CalcCheckSonic6();
                        break;
                    case eMeterType.IllegalMeter:
                        break;
                    default:
                        CalcQSonicPlus();
                        break;
                }

            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
                Outcome = EHealthcareTestOutcome.FAILED;
                throw;
            }
            return Outcome;
        }

        /// <summary>
        /// Averages the last VOG value of the given zero-based paths, skipping values at or above
        /// 1,000,000. For example, values 5, 7 and 2,000,000 give (5+7)/2 = 6. If every value is
        /// skipped, Double.MaxValue is returned as a marker.
        /// </summary>
        protected double GetAverageVOGForPaths(int[] arrPaths)
        {
            // Reads the live Accumulators collection, unlike the calculations, which read
            // CompletedAccumulators.
            List<WPFIssTagAccumulator> accsVOG = (List<WPFIssTagAccumulator>)TestManager.Accumulators["PathVOG"];
            double accum = 0;
            int iAverageCount = 0;
            foreach (int path in arrPaths)
            {
                string tagName = string.Format("MeasAppl$I0{0}$Diagnostics$VoGpath$Path_{1}$Val", ionumber, path + 1);
                // Single throws if no accumulator, or more than one, matches the tag name.
                WPFIssTagAccumulator acc = accsVOG.Single(a => a.Name == tagName);
                if (acc.LastValue < 1000000)
                {
                    accum += acc.LastValue;
                    iAverageCount++;
                }
            }
            if (iAverageCount > 0)
                accum /= iAverageCount;
            else
                accum = Double.MaxValue;
            return accum;
        }

        /// <summary>
        /// Direct-only variant: compares path 0 (clockwise group) against path 2 (counter-clockwise
        /// group) and writes slot 0. If either path is bad, a zero NotPerformed "Direct" result is
        /// written.
        /// </summary>
        private void CalcCheckSonic3()
        {
            ClearResults();

            CalculatedResults = new double[SubOutcomes.Length];
            List<string>  resultNames = new List<string>(); ;

            List<WPFIssTagAccumulator> accsVOG = (List<WPFIssTagAccumulator>)TestManager.CompletedAccumulators["PathVOG"];
            Limits = new List<HealthCareLimits>() { TestManager.TestLimits["SwirlAngle_Test"] };

            Outcome = EHealthcareTestOutcome.PASSED;

            if (TestManager.IsGoodPath(0) && TestManager.IsGoodPath(2))
            {
                minVelocity = HealthCareUtils.ReturnMinVelocity(TestManager);
                ExecuteDirectPathSwirls(resultNames, new[] { 0 }, new[] { 2 }, 0);
            }
            else
            {
                CalculatedResults[0] = 0;
                resultNames.Add("Direct");
                ResultNames = resultNames.ToArray();
                SubOutcomes[0] = EHealthcareTestOutcome.NotPerformed;
                Outcome = EHealthcareTestOutcome.NotPerformed;
            }
        }

        /// <summary>
        /// Direct-only variant using paths {0,5} against {1,4}. Paths 0, 1, 2, 4 and 5 must all be
        /// good, otherwise a zero NotPerformed "Direct" result is written.
        /// </summary>
        private void CalcCheckSonic6()
        {
            ClearResults();

            CalculatedResults = new double[SubOutcomes.Length];
            List<string> resultNames = new List<string>(); ;

            Limits = new List<HealthCareLimits>() { TestManager.TestLimits["SwirlAngle_Test"] };

            if (TestManager.IsGoodPath(0) && TestManager.IsGoodPath(2) && TestManager.IsGoodPath(1) && TestManager.IsGoodPath(4) && TestManager.IsGoodPath(5))
            {
                minVelocity = HealthCareUtils.ReturnMinVelocity(TestManager);
                ExecuteDirectPathSwirls(resultNames, new[] { 0, 5 }, new[] { 1, 4 }, 0);
            }
            else
            {
                CalculatedResults[0] = 0;
                resultNames.Add("Direct");
                ResultNames = resultNames.ToArray();
                SubOutcomes[0] = EHealthcareTestOutcome.NotPerformed;
                Outcome = EHealthcareTestOutcome.NotPerformed;
            }
        }


        /// <summary>
        /// Two-result variant: slot 0 holds the averaged swirl-path angle and slot 1 the direct
        /// angle from paths {1,6} against {2,5}. It requires zero-based paths 1, 2, 5 and 6 to be
        /// good.
        /// </summary>
        private void CalcQSonicMaxSwirl()
        {
            ClearResults();

            List<string> resultNames = new List<string>();

            CalculatedResults = new double[SubOutcomes.Length];
            List<WPFIssTagAccumulator> accsVOG = (List<WPFIssTagAccumulator>)TestManager.CompletedAccumulators["PathVOG"];
            Limits = new List<HealthCareLimits>() { TestManager.TestLimits["SwirlAngle_Test"] };
            List<WPFIssTagAccumulator> accsCross = (List<WPFIssTagAccumulator>)TestManager.CompletedAccumulators["SwirlAngle_SwirlPaths"];
            Outcome = EHealthcareTestOutcome.PASSED;

            if (TestManager.IsGoodPath(1) && TestManager.IsGoodPath(2) && TestManager.IsGoodPath(5) && TestManager.IsGoodPath(6))
            {
                minVelocity = HealthCareUtils.ReturnMinVelocity(TestManager);               

                double swirlSwirlAngle = 0;
                if (!minVelocity)
                {
                    foreach (WPFIssTagAccumulator acc in accsCross)
                    {
                        swirlSwirlAngle += acc.LastValue;
                    }
                    // Plain mean of each accumulator's last value. An empty list would make this
                    // 0/0, which is NaN.
                    swirlSwirlAngle /= accsCross.Count;
                }

                CalculatedResults[0] = swirlSwirlAngle;
                resultNames.Add("Swirl");
                // Build an Outcome (PASS, ATTENTION, WARNING, FAILED)
                BuildOutcome("Swirl", swirlSwirlAngle, Limits[0], 0, minVelocity);
                // The "Direct" name is appended after "Swirl", so ResultNames order matches result
                // slots 0 and 1.
                ExecuteDirectPathSwirls(resultNames, new[] { 1, 6 }, new[] { 2, 5 }, 1);
            }
            else
            {
                CalculatedResults[0] = 0;
                resultNames.Add("Swirl");
                SubOutcomes[0] = EHealthcareTestOutcome.NotPerformed;

                CalculatedResults[1] = 0;
                resultNames.Add("Direct");
                ResultNames = resultNames.ToArray();
                SubOutcomes[1] = EHealthcareTestOutcome.NotPerformed;
                Outcome = EHealthcareTestOutcome.NotPerformed;
            }
        }

        /// <summary>
        /// Averages the last VOG values of each path group, then divides the difference by the
        /// overall mean and converts it to an angle. The accumulator list is indexed directly by
        /// path number, so its order must match path order. The result goes into the given slot and
        /// is graded against Limits[0].
        /// </summary>
        private void ExecuteDirectPathSwirls(List<string> resultNames, int[] directcwpaths, int[] directccwpaths, int index)
        {
            List<WPFIssTagAccumulator> accsVOG = (List<WPFIssTagAccumulator>)TestManager.CompletedAccumulators["PathVOG"];
            double CWVOGSum = 0;
            double CCWVOGSum = 0;


            for (int i = 0; i < directcwpaths.Length; i++)
            {
                CWVOGSum += accsVOG[directcwpaths[i]].LastValue;
            }
            double CWVOGAvg = CWVOGSum / directcwpaths.Length;

            for (int i = 0; i < directccwpaths.Length; i++)
            {
                CCWVOGSum += accsVOG[directccwpaths[i]].LastValue;
            }
            double CCWVOGAvg = CCWVOGSum / directccwpaths.Length;

            double VOGAvg = (CWVOGSum + CCWVOGSum) / (directcwpaths.Length + directccwpaths.Length);
            // Example: CW average 10 and CCW average 12 give an overall mean of 11 and an offset
            // of 2/11 ≈ 0.182.
            double offset = (CCWVOGAvg - CWVOGAvg) / VOGAvg;

            double swirltestAngle = 0;
            if (!minVelocity)
            {
                // With DirectBeamAngle = 1, the example becomes atan(0.182) ≈ 0.180 rad ≈ 10.3°. A
                // negative offset yields a negative angle.
                swirltestAngle = Pienumber * (Math.Atan(DirectBeamAngle * offset));
            }
            CalculatedResults[index] = swirltestAngle;
            resultNames.Add("Direct");
            ResultNames = resultNames.ToArray();
            BuildOutcome("Direct", swirltestAngle, Limits[0], index, minVelocity);
        }

        /// <summary>
        /// Default variant: averages the swirl-path accumulators into a single "Swirl" result. It
        /// needs at least one good clockwise and one good counter-clockwise TRIDIANGLE path.
        /// </summary>
        private void CalcQSonicPlus()
        {
            ClearResults();
            CalculatedResults = new double[SubOutcomes.Length];
            List<WPFIssTagAccumulator> accsCross = (List<WPFIssTagAccumulator>)TestManager.CompletedAccumulators["SwirlAngle_SwirlPaths"];
            Limits = new List<HealthCareLimits>() { TestManager.TestLimits["SwirlAngle_Test"] };

            if (TestManager.GetGoodPathsByPathTypeAndDir(ePathType.TRIDIANGLE, ePathDirection.CLOCKWISE).Count >= 1 &&
                TestManager.GetGoodPathsByPathTypeAndDir(ePathType.TRIDIANGLE, ePathDirection.COUNTERCLOCKWISE).Count >= 1)
            {
                Outcome = EHealthcareTestOutcome.PASSED;
                minVelocity = HealthCareUtils.ReturnMinVelocity(TestManager);
                double swirlSwirlAngle = 0;
                if (!minVelocity)
                {
                    foreach (WPFIssTagAccumulator acc in accsCross)
                    {
                        swirlSwirlAngle += acc.LastValue;
                    }
                    swirlSwirlAngle /= accsCross.Count;
                }

                CalculatedResults[0] = swirlSwirlAngle;
                // Build an Outcome (PASS, ATTENTION, WARNING, FAILED)
                BuildOutcome(mLanguage.GetText("Swirlpathswirlangle"), swirlSwirlAngle, Limits[0], 0, minVelocity );
                ResultNames = new string[] { "Swirl" };

            }
            else
            {
                CalculatedResults[0] = 0;
                SubOutcomes[0] = EHealthcareTestOutcome.NotPerformed;
                Outcome = EHealthcareTestOutcome.NotPerformed;
                ResultNames = new string[] { "Swirl" };


            }
            // Infinity from the averaging is turned into NaN before the results are used further.
            ConvertResultsInfinityToNaN();
        }

        /// <param name="beamAngle">Double value (cw+ccw)/2</param>
        /// <param name="arrCWPaths">CWBeam paths</param>
        /// <param name="arrCCWPaths">CCWBeam paths</param>
        /// <returns>Returns SwirlSwirlangle</returns>
        private double GetSwirlSwirlAngle(double beamAngle, int[] arrCWPaths, int[] arrCCWPaths)
        {
            double swirlSwirlAngle;
            double CWVOGAvg = GetAverageVOGForPaths(arrCWPaths);
            double CCWVOGAvg = GetAverageVOGForPaths(arrCCWPaths);

            // Averages with magnitude 0.3 or below give 0. The Double.MaxValue marker from
            // GetAverageVOGForPaths is passed through as the result.
            if ((Math.Abs(CWVOGAvg) > 0.3) && (Math.Abs(CCWVOGAvg) > 0.3))
            {
                if ((CWVOGAvg < Double.MaxValue) && (CCWVOGAvg < Double.MaxValue))
                {
                    double nom = (CWVOGAvg - CCWVOGAvg);
                    double den = Math.Abs((CWVOGAvg + CCWVOGAvg) / 2);

                    swirlSwirlAngle = nom / den;

                    // Math.Tan takes radians. For example, CW 10 and CCW 8 give 2/9 ≈ 0.222; with
                    // beamAngle = π/4 the cotangent is 1, so the result is atan(0.222) ≈ 0.219 rad
                    // ≈ 12.5°.
                    swirlSwirlAngle = Math.Atan((1.0 / Math.Tan(beamAngle)) * swirlSwirlAngle) * Pienumber; 
                }
                else
                    swirlSwirlAngle = Double.MaxValue;
            }
            else
                swirlSwirlAngle = 0.0;

            return swirlSwirlAngle;
        }

        private void LoadBeamAngles()
        {
            AllBeamAngles = new Double[8];

            // Replaces the preceding array with whatever HealthCareCalcs returns; this becomes the
            // snapshot compared in ValidateBeamAngles.
            AllBeamAngles = HealthCareCalcs.GetAllBeamsPaths(TestManager.Meter.ParameterTags, ionumber);


            Double DirectBeamAngleAvg = 0;
            Double CWBeamAngleAvg = 0;
            Double CCWBeamAngleAvg = 0;
            // The multi-path SICK types only need the direct angle. Other types, SICK2MHFR
            // included, also need the clockwise and counter-clockwise groups. IllegalMeter leaves
            // the path and angle fields unchanged.
            switch (metertype)
            {
                case eMeterType.SICK2MHFR32Path:
                case eMeterType.SICK6AG6:
                case eMeterType.SICK4MHFR:
                case eMeterType.SICK8MOD:
                case eMeterType.SICK4MHFR64Path:
                    DirectPaths = TestManager.PathConfigurations.GetPathsByType(ePathType.LONGITUDAL);
                    AllPaths = TestManager.PathConfigurations.GetAllPaths();
                    DirectBeamAngleAvg = HealthCareCalcs.GetAverageBeamAngleByPath(TestManager.Meter.ParameterTags, DirectPaths, ionumber);
                    BeamAngle = 0;
                    DirectBeamAngle = HealthCareCalcs.CalcBeamAngle(new double[] { DirectBeamAngleAvg });
                    break;
                case eMeterType.IllegalMeter:
                    break;
                default:
                    CWPaths = TestManager.PathConfigurations.GetPathsByTypeAndDirection(ePathType.TRIDIANGLE, ePathDirection.CLOCKWISE);
                    CCWPaths = TestManager.PathConfigurations.GetPathsByTypeAndDirection(ePathType.TRIDIANGLE, ePathDirection.COUNTERCLOCKWISE);
                    DirectPaths = TestManager.PathConfigurations.GetPathsByType(ePathType.LONGITUDAL);
                    AllPaths = TestManager.PathConfigurations.GetAllPaths();
                    CWBeamAngleAvg = HealthCareCalcs.GetAverageBeamAngleByPath(TestManager.Meter.ParameterTags, CWPaths, ionumber);
                    CCWBeamAngleAvg = HealthCareCalcs.GetAverageBeamAngleByPath(TestManager.Meter.ParameterTags, CCWPaths, ionumber);
                    DirectBeamAngleAvg = HealthCareCalcs.GetAverageBeamAngleByPath(TestManager.Meter.ParameterTags, DirectPaths, ionumber);
                    // The clockwise and counter-clockwise averages are combined into BeamAngle;
                    // the direct average alone gives DirectBeamAngle.
                    BeamAngle = HealthCareCalcs.CalcBeamAngle(new Double[] { CWBeamAngleAvg, CCWBeamAngleAvg });
                    DirectBeamAngle = HealthCareCalcs.CalcBeamAngle(new Double[] { DirectBeamAngleAvg });
                    break;
            }     

        }

        private void ValidateBeamAngles()
        {
            Double[] currentBeamAngles = new Double[8];
            currentBeamAngles = HealthCareCalcs.GetAllBeamsPaths(TestManager.Meter.ParameterTags, ionumber);
            // Reloading only on a detected difference avoids recomputing the path groups and
            // angles on every Execute.
            if (!HealthCareCalcs.CompareBeamPaths(AllBeamAngles, currentBeamAngles))
                LoadBeamAngles();

        }

        /// <summary>
        /// Sets the number of graded results per meter type. Each calculation sizes
        /// CalculatedResults from this length.
        /// </summary>
        private void SetupSubOutcomes()
        {
            switch (metertype)
            {
                case eMeterType.SICK2MHFR:
                    // SICK2MHFR reports both "Swirl" and "Direct", so it needs two slots; every
                    // other type gets one.
                    SubOutcomes = new EHealthcareTestOutcome[2];
                    break;
                case eMeterType.SICK2MHFR32Path:
                case eMeterType.SICK4MHFR:
                case eMeterType.SICK4MHFR64Path:  case eMeterType.SICK6AG6:                   
                case eMeterType.SICK8MOD: 
                    SubOutcomes = new EHealthcareTestOutcome[1];
                    break;
                default:
                    SubOutcomes = new EHealthcareTestOutcome[1];
                    break;
            }
            
        }
    }
}
