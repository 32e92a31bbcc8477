/*
 * Computes profile factors as ratios of mean VoGpath values between groups of good paths and
 * judges them against the ProfileFactor limits. Execute chooses a variant by meter type.
 * CheckSonicVX and the listed orifice types compare axial with velocity-axis paths,
 * CheckSonicVTFive is skipped, and all other types compare axial with swirl paths. Each variant
 * produces two results, the ratio each way. It keeps Limits, results and names in the same order
 * by adding the limit even when a ratio can't be computed.
 */
namespace EvdeNia
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    using PrireRia;
    using PrireRia.ISS;
    using PrireRia.Meters;
    using PrireRia.Utils;

    public class ProfileFactorTest : HealthCareMultiOutcomeTest
    {
        #region Fields

        private readonly eMeterType metertype;

        /// <summary>
        /// Set from HealthCareUtils.ReturnMinVelocity at the start of each run. When true, each
        /// ratio is replaced by the midpoint of its limit, and the flag is also passed to
        /// BuildOutcome.
        /// </summary>
        private bool MinVelocity;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// The base is given 4 outcomes, while each run builds at most two.
        /// </summary>
        public ProfileFactorTest(MasterTestManager mtm, string sOutcomeUnit)
            : base("Profile Factor", "Profile Factor", mtm, sOutcomeUnit, 4)
        {
            this.MinVelocity = false;
            this.metertype = mtm.SubMeterType;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Localized labels in the same order as ProfileNames. If 'LangNew' is not a
        /// LanguageManagerEx, six null entries are returned. FindResource itself throws when the
        /// key is absent.
        /// </summary>
        public static string[] ProfileLabelNames
        {
            get
            {
                var langMngr = Application.Current.FindResource("LangNew") as LanguageManagerEx;
                var names = new string[6];
                if (langMngr != null)
                {
                    names = new[]
                                {
                                    langMngr.GetText("AxialSwirlSlash"), 
                                    langMngr.GetText("AxialHalfSquareDash"), 
                                    langMngr.GetText("SwirlHalfSquareSlash"), 
                                    langMngr.GetText("SwirlAxial"), 
                                    langMngr.GetText("DirectAxialSlash"), 
                                    langMngr.GetText("AxialDirectSlash")
                                };
                }

                return names;
            }
        }

        /// <summary>
        /// Returns a new array on each call. Indices 0 and 3 are used by the axial/swirl variant,
        /// and indices 4 and 5 by the velocity-axis variant.
        /// </summary>
        public static string[] ProfileNames
        {
            get
            {
                var names = new[]
                                {
                                    "Axial/Swirl", 
                                    "Axial/HalfSquare", 
                                    "Swirl/HalfSquare", 
                                    "Swirl/Axial", 
                                    "Direct/Axial", 
                                    "Axial/Direct"
                                };


                return names;
            }
        }
        #endregion

        #region Public Methods and Operators

        public override EHealthcareTestOutcome Execute(params object[] args)
        {
            try
            {
                switch (this.metertype)
                {
                    case eMeterType.CheckSonicVX:
                    case eMeterType.ChkSonicOrificeCM1:
                    case eMeterType.ChkSonicOrificeCM2:
                    case eMeterType.ChkSonicOrificeCM3:
                    case eMeterType.ChkSonicOrificeCM5:
                    case eMeterType.ChkSonicOrificeMTR:
                        this.CheckSonicVXProfileFactorExecute();
                        break;
                    case eMeterType.CheckSonicVTFive:
                        break;
                    default:
                        this.DefaultProfileFactorExecute();
                        break;
                }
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

        /// <summary>
        /// Axial versus velocity-axis variant. Result 0 is axial over velocity-axis, labelled
        /// 'Axial/Direct', and result 1 is the inverse, labelled 'Direct/Axial'. Both reuse the
        /// axial/swirl limit names.
        /// </summary>
        private void CheckSonicVXProfileFactorExecute()
        {
            this.ClearResults();

            var resultslist = new List<double>();
            var resultnames = new List<string>();

            List<int> goodpaths = this.TestManager.GetGoodPaths();
            var axpaths = GetGoodPathsByType(goodpaths, this.TestManager.PathConfigurations.GetAxialPaths());
            var vaPaths = GetGoodPathsByType(goodpaths, this.TestManager.PathConfigurations.GetPathsByType(ePathType.VelocityAxis));

            this.Outcome = EHealthcareTestOutcome.PASSED;

            this.Limits = new List<HealthCareLimits>();

            this.MinVelocity = HealthCareUtils.ReturnMinVelocity(this.TestManager);
            int iOutcomeCounter = 0;

            this.GetPathsVOGAverage(axpaths);
            this.GetPathsVOGAverage(vaPaths);

            double dResult;
            // Without good paths of both kinds, a 0 result is recorded and the limit is still
            // added. This keeps Limits[0] and Limits[1] aligned with the two result slots.
            if (vaPaths.Count() > 0 && axpaths.Count() > 0)
            {
                dResult = this.CalculateProfileFactor(axpaths, vaPaths, "ProfileFactor_Axial_Swirl_Test");
                resultslist.Add(dResult);
                resultnames.Add(ProfileNames[5]);
                this.BuildOutcome(resultnames[resultnames.Count - 1], dResult, this.Limits[this.Limits.Count - 1], iOutcomeCounter++, this.MinVelocity);
            }
            else
            {
                this.Limits.Add(this.TestManager.TestLimits["ProfileFactor_Axial_Swirl_Test"]);
                resultslist.Add(0);
                resultnames.Add(ProfileNames[5]);
            }

            if (axpaths.Count() > 0 && vaPaths.Count() > 0)
            {
                dResult = this.CalculateProfileFactor(vaPaths, axpaths, "ProfileFactor_Swirl_Axial_Test");
                resultslist.Add(dResult);
                resultnames.Add(ProfileNames[4]);
                this.BuildOutcome(resultnames[resultnames.Count - 1], dResult, this.Limits[this.Limits.Count - 1], iOutcomeCounter, this.MinVelocity);
            }
            else
            {
                this.Limits.Add(this.TestManager.TestLimits["ProfileFactor_Swirl_Axial_Test"]);
                resultslist.Add(0);
                resultnames.Add(ProfileNames[4]);
            }

            // With no good paths at all, the test is NotPerformed.
            if (this.TestManager.GetGoodPaths().Count == 0)
            {
                this.Outcome = EHealthcareTestOutcome.NotPerformed;
            }

            if (resultslist.Count == 0)
            {
                resultslist.Add(0);
                resultslist.Add(0);
            }

            this.CalculatedResults = resultslist.ToArray();

            if (resultnames.Count == 0)
            {
                resultnames.Add(ProfileNames[5]);
                resultnames.Add(ProfileNames[4]);
            }

            this.ResultNames = resultnames.ToArray();
            ConvertResultsInfinityToNaN();
        }

        /// <summary>
        /// Axial versus swirl variant. Result 0 is axial over swirl ('Axial/Swirl') and result 1 is
        /// swirl over axial ('Swirl/Axial').
        /// </summary>
        private void DefaultProfileFactorExecute()
        {
            this.ClearResults();

            var resultslist = new List<double>();
            var resultnames = new List<string>();

            List<int> goodpaths = this.TestManager.GetGoodPaths();
            var axpaths = GetGoodPathsByType(goodpaths, this.TestManager.PathConfigurations.GetAxialPaths());
            int numaxpaths = axpaths.Length;
            var swpaths = GetGoodPathsByType(goodpaths, this.TestManager.PathConfigurations.GetSwirlPaths());
            int numswpaths = swpaths.Length;
            this.Outcome = EHealthcareTestOutcome.PASSED;

            this.Limits = new List<HealthCareLimits>();

            this.MinVelocity = HealthCareUtils.ReturnMinVelocity(this.TestManager);
            int iOutcomeCounter = 0;

            double dResult;
            if (swpaths.Count() > 0 && axpaths.Count() > 0)
            {
                dResult = this.CalculateProfileFactor(axpaths, swpaths, "ProfileFactor_Axial_Swirl_Test");
                resultslist.Add(dResult);
                resultnames.Add(ProfileNames[0]);
                this.BuildOutcome(resultnames[resultnames.Count - 1], dResult, this.Limits[this.Limits.Count - 1], iOutcomeCounter++, this.MinVelocity);
            }
            else
            {
                this.Limits.Add(this.TestManager.TestLimits["ProfileFactor_Axial_Swirl_Test"]);
                resultslist.Add(0);
                resultnames.Add(ProfileNames[0]);
            }

            if (axpaths.Count() > 0 && swpaths.Count() > 0)
            {
                dResult = this.CalculateProfileFactor(swpaths, axpaths, "ProfileFactor_Swirl_Axial_Test");
                resultslist.Add(dResult);
                resultnames.Add(ProfileNames[3]);
                this.BuildOutcome(resultnames[resultnames.Count - 1], dResult, this.Limits[this.Limits.Count - 1], iOutcomeCounter++, this.MinVelocity);
            }
            else
            {
                this.Limits.Add(this.TestManager.TestLimits["ProfileFactor_Swirl_Axial_Test"]);
                resultslist.Add(0);
                resultnames.Add(ProfileNames[3]);
            }

            if (this.TestManager.GetGoodPaths().Count == 0)
            {
                this.Outcome = EHealthcareTestOutcome.NotPerformed;
            }

            // For ChkSonicOrificeMTRcf2 the computed values are kept, but the outcome is
            // NotPerformed and both names are blanked. Both names always exist here because each
            // branch above adds one.
            if (TestManager.SubMeterType == eMeterType.ChkSonicOrificeMTRcf2)
            {
                Outcome = EHealthcareTestOutcome.NotPerformed;
                resultnames[0] = string.Empty;
                resultnames[1] = string.Empty;
            }

            this.CalculatedResults = resultslist.ToArray();

            if (!resultnames.Contains(ProfileNames[0]) && numswpaths > 0 && numaxpaths > 0 && TestManager.SubMeterType != eMeterType.ChkSonicOrificeMTRcf2)
            {
                resultnames.Add(ProfileNames[0]);
            }

            if (!resultnames.Contains(ProfileNames[3]) && numaxpaths > 0 && numswpaths > 0 && TestManager.SubMeterType != eMeterType.ChkSonicOrificeMTRcf2)
            {
                resultnames.Add(ProfileNames[3]);
            }

            this.ResultNames = resultnames.ToArray();
            ConvertResultsInfinityToNaN();
        }

        /// <summary>
        /// Adds the limit first, so the caller's Limits[Count - 1] is this limit. The result is the
        /// mean numerator VoGpath over the mean denominator VoGpath: 10.2 over 10.0 gives 1.02.
        /// With MinVelocity set, the limit midpoint is used instead, so limits of 1.0 and 1.2 give
        /// 1.1. A zero denominator yields infinity, which is later turned into NaN.
        /// </summary>
        private double CalculateProfileFactor(int[] numeratorPaths, int[] denomPaths, string limitname)
        {
            double result = 0.0;
            this.Limits.Add(this.TestManager.TestLimits[limitname]);
            double numeratorPathsVOG = this.GetPathsVOGAverage(numeratorPaths);
            double denPathsVOG = this.GetPathsVOGAverage(denomPaths);
            if (this.MinVelocity)
            {
                result = (this.Limits[this.Limits.Count - 1].HighLimit + this.Limits[this.Limits.Count - 1].LowLimit) / 2;
            }
            else
            {
                result = numeratorPathsVOG / denPathsVOG;
            }

            return result;
        }

        /// <summary>
        /// Keeps the paths of the given type that are also good, in the type's order. For example,
        /// paths [1, 3, 5] with good paths [0, 1, 5] give [1, 5].
        /// </summary>
        private int[] GetGoodPathsByType(List<int> goodpaths, int[] pathtypepaths)
        {
            var results = new List<int>();
            foreach (var path in pathtypepaths)
            {
                if (goodpaths.Contains(path))
                {
                    results.Add(path);
                }
            }

            return results.ToArray();
        }
        /// <summary>
        /// Looks up each path's VoGpath accumulator by its 1-based tag name and averages their
        /// averages. No paths gives 0.0. A missing tag leaves a null entry, and reading its Average
        /// throws into Execute's handler.
        /// </summary>
        private double GetPathsVOGAverage(IEnumerable<int> arrPaths)
        {
            var lstAllPathVOGAccumulators = (List<WPFIssTagAccumulator>)this.TestManager.CompletedAccumulators["PathVOG"];

            List<WPFIssTagAccumulator> lstPathVOGAccumulators =
                arrPaths.Select(
                    iPath =>
                    lstAllPathVOGAccumulators.Find(
                        acc =>
                        acc.Name == string.Format("MeasAppl$I0{0}$Diagnostics$VoGpath$Path_{1}$Val", this.TestManager.IONumber,iPath + 1))).ToList();

            double pathsavg = 0.0;
            if (lstPathVOGAccumulators.Count > 0)
            {
                pathsavg = lstPathVOGAccumulators.Average(a => a.Average);
            }

            return pathsavg;
        }

    }
}
