/*
 * The signal detection parameters of one path, as shown in a row of the signal tab: the path label
 * and the parameter items for the detection threshold, detection criteria, detection method,
 * inverted signal and zero crossing.
 */
using PrireRia.Parm;

namespace PrireRia.Meters
{
    public class SignalParameters
    {
        public SignalParameters(string pathLabel, ParmItem detectionThreshold, ParmItem detectionCriteria,
                                ParmItem detectionMethod, ParmItem inverted, ParmItem zeroCross)
        {
            PathLabel = pathLabel;
            DetectionThresholdPi = detectionThreshold;
            DetectionCriteriaPi = detectionCriteria;
            DetectionMethodPi = detectionMethod;
            InvertedPi = inverted;
            ZeroCrossPi = zeroCross;
        }

        public string PathLabel { get; set; }
        public ParmItem DetectionThresholdPi { get; set; }
        public ParmItem DetectionCriteriaPi { get; set; }
        public ParmItem DetectionMethodPi { get; set; }
        public ParmItem InvertedPi { get; set; }
        public ParmItem ZeroCrossPi { get; set; }
    }
}
