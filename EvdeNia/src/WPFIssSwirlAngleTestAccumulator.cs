/*
 * Computes a swirl angle in degrees from averaged per-path VOG readings, choosing the formula from
 * the meter type of the sub meter under test. The constructor picks the relevant path sets for
 * that type and stores a beam angle in radians. CalculateValue then switches on the same meter
 * type, so the formulas read the path arrays and beam angle that the constructor set for that
 * type.
 */
using System; 
using System.Collections.Generic; 
using PrireRia.Meters;
using HealthCareDataModel;

namespace EvdeNia
{
    public class WPFIssSwirlAngleTestAccumulator : WpfIssSwirlAngleAccumulator
    {

        /// <summary>
        /// Constructor
        /// </summary>
        public WPFIssSwirlAngleTestAccumulator(string name, int maxValues, MasterTestManager mtm)
            : base(mtm, name, maxValues)
        {
            // Stored before the switch below, which reads the sub meter type and path
            // configurations from it.
            mastertestmanager = mtm;

            switch (mastertestmanager.TestSubMeter.MeterType)
            {
                // Beam angle is the mean of the CW and CCW average path angles, treated as degrees
                // and converted to radians. For example, 45 and 45 give 45°, or about 0.7854 rad.
                case eMeterType.Sonic_4999:
                    CWPaths = testmanager.PathConfigurations.GetPathsByTypeAndDirection(ePathType.Angle, ePathDirection.CW);
                    CCWPaths = testmanager.PathConfigurations.GetPathsByTypeAndDirection(ePathType.Angle, ePathDirection.CCW);
                    AverageCWPathAngle = GetAverageBeamAngle(CWPaths);
                    AverageCCWPathAngle = GetAverageBeamAngle(CCWPaths);
                    BeamAngle = ((AverageCWPathAngle + AverageCCWPathAngle) / 2.0) * (Math.PI / 180.0);
                    break;
                // These types use only direct paths. The 25M shares this branch, but its formula
                // reads fixed path indices and uses only BeamAngle.
                case eMeterType.Sonic_25M:
                case eMeterType.Sonic_35M:
                case eMeterType.Sonic_40M:
                case eMeterType.Sonic_40M_Digital:
                case eMeterType.Sonic_65M:
                    DirectPaths = mastertestmanager.PathConfigurations.GetPathsByType(ePathType.Direct);
                    AverageDirectPathAngle = GetAverageBeamAngle(DirectPaths);
                    BeamAngle = (AverageDirectPathAngle) * (Math.PI / 180.0);
                    break;
                // No paths or beam angle are set here, so BeamAngle stays 0. CalculateValue
                // returns 0 for this type.
                case eMeterType.Sonic_4999_Digital:
                    break;
                default:
                    CWPaths = testmanager.PathConfigurations.GetPathsByTypeAndDirection(ePathType.Angle, ePathDirection.CW);
                    CCWPaths = testmanager.PathConfigurations.GetPathsByTypeAndDirection(ePathType.Angle, ePathDirection.CCW);
                    AverageCWPathAngle = GetAverageBeamAngle(CWPaths);
                    AverageCCWPathAngle = GetAverageBeamAngle(CCWPaths);
                    BeamAngle = ((AverageCWPathAngle + AverageCCWPathAngle) / 2.0) * (Math.PI / 180.0);
                    break;
            }
        }


        /// <summary>
        /// Do check of swirl angle for meter type.  This is the abstract method that it has to implement.
        /// </summary>
        protected override double CalculateValue()
        {
            double swirlValue = 0.0;

            switch (mastertestmanager.TestSubMeter.MeterType)
            {
                case eMeterType.Sonic_4999:
                    swirlValue = CalcQSonicPlus();
                    break;
                case eMeterType.Sonic_25M:
                    swirlValue = CalcCheckSonic3();
                    break;
                case eMeterType.Sonic_35M:
                case eMeterType.Sonic_40M:
                case eMeterType.Sonic_40M_Digital:
                case eMeterType.Sonic_65M:
                    swirlValue = CalcCheckSonic6();
                    break;
                case eMeterType.Sonic_4999_Digital:
                    break;
                default:
                    swirlValue = CalcQSonicPlus();
                    break;
            }

            return swirlValue;
        }

        /// <summary>
        /// Do swirl calculation for meters with three direct (axial) paths.
        /// </summary>
        double CalcCheckSonic3()
        {
            // The "PathVOG" accumulator entry must be a list with at least three entries, because
            // indices 0 and 2 are read.
            List<WPFIssTagAccumulator> pathVogs = (List<WPFIssTagAccumulator>)mastertestmanager.Accumulators["PathVOG"];
            double vogpath0 = pathVogs[0].Average;
            double vogpath2 = pathVogs[2].Average;

            double firstVog = vogpath0;
            double secondVog = vogpath2;
            // For example, VOGs of 10.5 and 9.5 give a mean of 10 and a ratio of 0.1. With
            // BeamAngle 0.5 rad, atan(0.05) is about 0.04996 rad, or about 2.86°. A zero mean
            // yields an infinite or NaN ratio, since double division does not throw.
            double meanVog = (vogpath0 + vogpath2) / 2.0;
            double ratio = (firstVog - secondVog) / meanVog;
            double swirlRad = Math.Atan(BeamAngle * ratio);
            double swirlValue = PIENUMBER * swirlRad;

            return swirlValue;
        }

        /// <summary>
        /// Do swirl calculation for meters with six measurement paths - only some are axial (direct)
        /// and some are angled paths.
        /// </summary>
        double CalcCheckSonic6()
        {
            // Only paths 0, 1, 4 and 5 are read, so the list needs at least six entries.
            List<WPFIssTagAccumulator> pathVogs = (List<WPFIssTagAccumulator>)mastertestmanager.Accumulators["PathVOG"];
            double vogpath0 = pathVogs[0].Average;
            double vogpath1 = pathVogs[1].Average;
            double vogpath4 = pathVogs[4].Average;
            double vogpath5 = pathVogs[5].Average;

            // For example, paths 0 and 5 at 10 and paths 1 and 4 at 9 give outer 10, inner 9, mean
            // 9.5 and ratio of about 0.105.
            double innerPairVog = (vogpath1 + vogpath4) / 2.0;
            double outerPairVog = (vogpath0 + vogpath5) / 2.0;
            double meanVog = (vogpath0 + vogpath1 + vogpath4 + vogpath5) / 4.0;
            double ratio = (outerPairVog - innerPairVog) / meanVog;

            double swirlRad = Math.Atan(BeamAngle * ratio);
            double swirlValue = PIENUMBER * swirlRad;

            return swirlValue;
        }

        /// <summary>
        /// Do swirl calculation for Quantems that use the SVSsiPlus - Q4999 and Q5050
        /// </summary>
        double CalcQSonicPlus()
        {
            double swirlValue;

            double avgvogcw = GetAverageVOGForPaths(CWPaths);   //uses only good paths
            double avgvogccw = GetAverageVOGForPaths(CCWPaths);

            // Both averages must exceed 0.3 in magnitude. Otherwise the result is 0.
            if (Math.Abs(avgvogcw) > 0.3 && Math.Abs(avgvogccw) > 0.3)
            {
                // If either average is not below double.MaxValue, the result is double.MaxValue.
                if (avgvogcw < double.MaxValue && avgvogccw < double.MaxValue)
                {
                    double swirlRatio = (avgvogcw - avgvogccw);
                    // Abs keeps the denominator positive, so the sign of the ratio follows CW
                    // minus CCW.
                    double swirlDenominator = Math.Abs((avgvogcw + avgvogccw) / 2.0F);
                    swirlRatio /= swirlDenominator;
                    // Multiplies the ratio by the cotangent of the beam angle. For example, with
                    // BeamAngle 0.7854 rad (cot = 1), CW 10.2 and CCW 9.8 give a ratio of 0.4 / 10
                    // = 0.04. atan(0.04) is about 0.04 rad, or about 2.29°.
                    swirlValue = Math.Atan((1.0 / Math.Tan(BeamAngle)) * swirlRatio) * PIENUMBER;
                }
                else
                {
                    swirlValue = double.MaxValue;
                }
            }
            else
                swirlValue = 0.0;

            return swirlValue;
        }


        #region Private Variables and Properties

        readonly MasterTestManager mastertestmanager;

        const double PIENUMBER = (180.0 / Math.PI);       //degrees per radian, 57.29577951308232

        int[] CWPaths { get; set; }
        int[] CCWPaths { get; set; }
        int[] DirectPaths { get; set; }
        double AverageCWPathAngle { get; set; }
        double AverageCCWPathAngle { get; set; }
        double AverageDirectPathAngle { get; set; }
        /// <summary>
        /// Held in radians, as Math.Tan and the Atan argument expect.
        /// </summary>
        double BeamAngle { get; set; }
        #endregion
    }
}
