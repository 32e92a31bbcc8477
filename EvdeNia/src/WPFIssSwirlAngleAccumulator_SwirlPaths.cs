using System; 
using System.Collections.Generic;
using System.Configuration; 
using System.Linq; 
using PrireRia.Meters;
using HealthCareDataModel;


namespace EvdeNia
{
    /// <summary>
    /// This class supports swirl accumulations using the paths of the meter since the mastertestmanger doesn't 
    /// yet have a ConfiguredPaths property yet.
    /// </summary>
    public class WPFIssSwirlAngleAccumulator_SwirlPaths : WpfIssSwirlAngleAccumulator
    {
        /// <summary>
        /// Constructor.  Note that the base class constructors call CalculateValue() so everything that is used in CalculateValue() must already be constructed
        /// </summary>
        public WPFIssSwirlAngleAccumulator_SwirlPaths(string name, int maxValues, MasterTestManager mtm)
            : base(mtm, name, maxValues)
        {
            mastertestmanager = mtm;
            IONumber = mastertestmanager.TestSubMeter.ionumber;
            SubMeterType = GetMeterType();
            LoadSwirlVOGLimits();
            LoadBeamAngles();
        }

        /// <summary>
        /// Load (or reload) all the beam angle arrays and the average beam angle
        /// </summary>
        void LoadBeamAngles()
        {
            AllBeamAngles = new double[8];
            AllBeamAngles = HealthCareCalcs.GetAllBeamsPaths(mastertestmanager.Meter.ParameterTags, IONumber);

            double cwAverageBeamAngle, ccwAverageBeamAngle, averageBeamAngle;

            switch (mastertestmanager.TestSubMeter.MeterType)
            {
                case eMeterType.Sonic_4999_Digital:
                    break;
                case eMeterType.Sonic_35M:
                case eMeterType.Sonic_40M:
                case eMeterType.Sonic_25M:
                case eMeterType.Sonic_40M_Digital:
                case eMeterType.Sonic_65M:
                    DirectPaths = mastertestmanager.PathConfigurations.GetPathsByType(ePathType.Direct);
                    AllPaths = testmanager.PathConfigurations.GetAllPaths();
                    averageBeamAngle = HealthCareCalcs.GetAverageBeamAngleByPath(testmanager.Meter.ParameterTags, DirectPaths, IONumber);
                    BeamAngle = HealthCareCalcs.CalcBeamAngle(new double[] { averageBeamAngle });
                    break;
                default:
                    CWPaths = testmanager.PathConfigurations.GetPathsByTypeAndDirection(ePathType.Angle, ePathDirection.CW);
                    CCWPaths = testmanager.PathConfigurations.GetPathsByTypeAndDirection(ePathType.Angle, ePathDirection.CCW);
                    AllPaths = testmanager.PathConfigurations.GetAllPaths();

                    cwAverageBeamAngle = HealthCareCalcs.GetAverageBeamAngleByPath(testmanager.Meter.ParameterTags, CWPaths, IONumber);
                    ccwAverageBeamAngle = HealthCareCalcs.GetAverageBeamAngleByPath(testmanager.Meter.ParameterTags, CCWPaths, IONumber);
                    BeamAngle = HealthCareCalcs.CalcBeamAngle(new double[] { cwAverageBeamAngle, ccwAverageBeamAngle });
                    break;
            }
        }

        /// <summary>
        /// Load the minimums VOGs allowed or use the defaults
        /// </summary>
        void LoadSwirlVOGLimits()
        {
            CWAverageVOGLimit = 0.3;
            if (ConfigurationManager.AppSettings["MinSwirlAverageCWVOG"] != null)
            {
                double parsed;
                if (double.TryParse(ConfigurationManager.AppSettings["MinSwirlAverageCWVOG"], out parsed)) cwaveragevoglimit = parsed;
            }

            CCWAverageVOGLimit = 0.3;
            if (ConfigurationManager.AppSettings["MinSwirlAverageCCWVOG"] != null)
            {
                double parsed;
                if (double.TryParse(ConfigurationManager.AppSettings["MinSwirlAverageCCWVOG"], out parsed)) ccwaveragevoglimit = parsed;
            }

            ALLAverageVOGLimit = 0.3;
            if (ConfigurationManager.AppSettings["MinSwirlAverageAllVOG"] != null)
            {
                double parsed;
                if (double.TryParse(ConfigurationManager.AppSettings["MinSwirlAverageAllVOG"], out parsed)) allaveragevoglimit = parsed;
            }
        }

        /// <summary>                                                
        /// Get the meter type of the sub meter under test, or of the meter if there is no such sub meter
        /// </summary>
        eMeterType GetMeterType()
        {
            eMeterType mtrType = mastertestmanager.Meter.MeterType;
            if (mastertestmanager != null && mastertestmanager.Meter != null && mastertestmanager.Meter.SubMeters != null && mastertestmanager.Meter.SubMeters.Count > mastertestmanager.IONumber - 1)
            {
                mtrType = mastertestmanager.Meter.SubMeters[mastertestmanager.IONumber - 1].MeterType;
            }

            return mtrType;
        }

        /// <summary>
        /// This only needs to be done if the Constructor was done with meter paths before they were set.  If this is the case, recalculate
        /// the beam angles and the beam angle average.
        /// </summary>
        void ValidateBeamAngles()
        {
            double[] allbeams = new double[8];

            allbeams = HealthCareCalcs.GetAllBeamsPaths(testmanager.Meter.ParameterTags, IONumber);
            if (!HealthCareCalcs.CompareBeamPaths(AllBeamAngles, allbeams))
            {
                LoadBeamAngles();
            }
        }


        /// <summary>
        /// Next methods override base class accumulator.  This is so I can do these calcs without adding to accumulator.
        /// </summary>
        public double CalculateLogValue(double[] vogs)
        {
            return CalculateValueSwirlValue(vogs);
        }

        /// <summary>
        /// Calculates the swirl value from the accumulated path VOGs.
        /// </summary>
        protected override double CalculateValue()
        {
            return CalculateValueSwirlValue(null);
        }

        /// <summary>
        /// Pick either Quantum SV or CheckSonic swirl calculations
        /// </summary>
        double CalculateValueSwirlValue(double[] vog)
        {
            double swirlValue = 0.0;

            ValidateBeamAngles();           // a backup just in case b/c the accumulator may be constructed before the paths are configured
            
            try
            {
                switch (SubMeterType)
                {
                    case eMeterType.Sonic_4999:
                        swirlValue = CalcQSonicPlus(vog);

                        break;
                    case eMeterType.Sonic_25M:
                        swirlValue = CalcCheckSonic3(vog);
                        break;
                    case eMeterType.Sonic_35M:
                    case eMeterType.Sonic_40M:
                    case eMeterType.Sonic_40M_Digital:
                    case eMeterType.Sonic_65M:
                        swirlValue = CalcCheckSonic6(vog);
                        break;
                    case eMeterType.Sonic_4999_Digital:
                        break;
                    default:
                        // try the default as SV
                        swirlValue = CalcQSonicPlus(vog);
                        break;
                }
            }
            catch
            {
            }

            return swirlValue;
        }

        /// <summary>
        /// Do the calculation for the CheckSonic 3 (5-10 in sizes).  Note that the accumulator is to contain the beam
        /// angle of the paths.  The test accumulator, otoh, has an array of the beam angles of the paths.
        /// </summary>
        double CalcCheckSonic3(double[] vogs)
        {
            double swirlValue;

            if (testmanager.IsGoodPath(0) && testmanager.IsGoodPath(2))         //could also use the averagevog references
            {
                AccumOutcome = EHealthcareTestOutcome.PASSED;

                double vogpath0 = 0.0, vogpath2 = 0.0;
                if (vogs == null)
                {
                    List<WPFIssTagAccumulator> pathVogs = (List<WPFIssTagAccumulator>)mastertestmanager.Accumulators["PathVOG"];
                    vogpath0 = pathVogs[0].Average;
                    vogpath2 = pathVogs[2].Average;
                }
                else
                {
                    vogpath0 = vogs[0];
                    vogpath2 = vogs[2];
                }
                
                double firstVog = vogpath0;
                double secondVog = vogpath2;
                double meanVog = (vogpath0 + vogpath2) / 2.0;
                double ratio = (firstVog - secondVog) / meanVog;
                double swirlRad = Math.Atan(BeamAngle * ratio);
                swirlValue = PIENUMBER * swirlRad;
            }
            else
            {
                swirlValue = 0.0;
                AccumOutcome = EHealthcareTestOutcome.NotPerformed;
            }

            return swirlValue;
        }

        /// <summary>
        /// Do the calulation for the CheckSonic 6 (35-100 in sizes).  Note that the accumulator is to contain the beam
        /// angle of the paths.  The test accumulator, otoh, has an array of the beam angles of the paths.
        /// </summary>
        double CalcCheckSonic6(double[] vogs)
        {
            double swirlValue;

            if (testmanager.IsGoodPath(0) && testmanager.IsGoodPath(1) && testmanager.IsGoodPath(4) && testmanager.IsGoodPath(5))
            {
                AccumOutcome = EHealthcareTestOutcome.PASSED;
                List<WPFIssTagAccumulator> pathVogs = (List<WPFIssTagAccumulator>)mastertestmanager.Accumulators["PathVOG"];

                double vogpath0 = 0.0, vogpath1 = 0.0, vogpath4 = 0.0, vogpath5 = 0.0;
                if (vogs == null)
                {
                    vogpath0 = pathVogs[0].Average;
                    vogpath1 = pathVogs[1].Average;
                    vogpath4 = pathVogs[4].Average;
                    vogpath5 = pathVogs[5].Average;
                }
                else
                {
                    vogpath0 = vogs[0];
                    vogpath1 = vogs[1];
                    vogpath4 = vogs[4];
                    vogpath5 = vogs[5];
                }

                double innerPairVog = (vogpath1 + vogpath4) / 2.0;
                double outerPairVog = (vogpath0 + vogpath5) / 2.0;
                double meanVog = (vogpath0 + vogpath1 + vogpath4 + vogpath5) / 4.0;
                double ratio = (outerPairVog - innerPairVog) / meanVog;
                double swirlRad = Math.Atan(BeamAngle * ratio);
                swirlValue = PIENUMBER * swirlRad;
            }
            else
            {
                swirlValue = 0.0;
                AccumOutcome = EHealthcareTestOutcome.NotPerformed;
            }

            return swirlValue;
        }

        /// <summary>
        /// Do the Quantem Swirl calculation impemented in software 
        /// </summary>
        double CalcQSonicPlus(double[] vogs)
        {
            double swirlValue;

            if (testmanager.GoodPathsCheck(CWPaths) >= 1 && testmanager.GoodPathsCheck(CCWPaths) >= 1)
            {

                AccumOutcome = EHealthcareTestOutcome.PASSED;

                //calculate swirl here
                double avgvogcw = GetVOGForPaths(CWPaths, vogs);
                double avgvogccw = GetVOGForPaths(CCWPaths, vogs);
                double avgvogAll = GetVOGForPaths(AllPaths, vogs);

                //perform only if VOGs are above limits
                if (Math.Abs(avgvogcw) > CWAverageVOGLimit && Math.Abs(avgvogccw) > CCWAverageVOGLimit && Math.Abs(avgvogAll) > ALLAverageVOGLimit)
                {
                    if (avgvogcw < double.MaxValue && avgvogccw < double.MaxValue)
                    {
                        double SwirlRatio = (avgvogcw - avgvogccw);
                        double SwirlDenominator = Math.Abs((avgvogcw + avgvogccw) / 2.0);
                        SwirlRatio /= SwirlDenominator;
                        swirlValue = Math.Atan(1.0 / Math.Tan(BeamAngle) * SwirlRatio) * PIENUMBER;
                    }
                    else
                    {
                        swirlValue = double.MaxValue;
                    }
                }
                else
                {
                    swirlValue = 0.0;
                }
            }
            else
            {
                swirlValue = 0.0;
                AccumOutcome = EHealthcareTestOutcome.NotPerformed;
            }

            return swirlValue;
        }

        /// <summary>
        /// Average VOG of the given paths, taken from the accumulators or from the given VOGs
        /// </summary>
        double GetVOGForPaths(int[] paths, double[] vogs)
        {
            double averageVog = 0.0;

            if (vogs == null)
            {
                averageVog = GetAverageVOGForPaths(paths);
            }
            else
            {
                averageVog = GetAverageVOGForPaths(paths, vogs);
            }

            return averageVog;
        }


        #region Private Fields

        private readonly MasterTestManager mastertestmanager;

        //fields to hold min average vogs for the swirl paths
        private double cwaveragevoglimit, ccwaveragevoglimit, allaveragevoglimit;
        #endregion


        #region Private Variables

        private const double PIENUMBER = 57.29577951308232;         //180 / PI, degrees per radian

        int[] CWPaths { get; set; }
        int[] CCWPaths { get; set; }
        int[] DirectPaths { get; set; }
        int[] AllPaths { get; set; }
        double[] AllBeamAngles { get; set; }
        double BeamAngle { get; set; }

        double CWAverageVOGLimit
        {
            get { return cwaveragevoglimit; }
            set { cwaveragevoglimit = value; }
        }
 
        double CCWAverageVOGLimit
        {
            get { return ccwaveragevoglimit; }
            set { ccwaveragevoglimit = value; }
        }

        double ALLAverageVOGLimit
        {
            get { return allaveragevoglimit; }
            set { allaveragevoglimit = value; }
        }
        #endregion
    }
}
