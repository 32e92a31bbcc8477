/*
 * Exercises Calculations.CalcMeterFactor, which turns a full-scale value and an output frequency
 * into meter factor text, and ClsSignalParam, whose setters turn screen values into stored
 * detection settings.
 */
using WPF.PL.WPFMain.Windows.Main.MeterConfig;
using WPF.PL.WPFMain.Windows.Main.MeterConfig.Signal;
using Xunit;

namespace GasFlowMeters.Tests
{
    /// <summary>Meter configuration (010 MeterConfig): the logic beneath the configuration screens.</summary>
    public class MeterConfigTests
    {
        [Fact]
        public void MeterFactorTurnsAnHourlyVolumeFlowIntoPulsesPerUnit()
        {
            // 3600 m3/h at 1000 Hz is 1 m3/s, so 1000 pulses a cubic metre; the report asks for four decimals.
            Assert.Equal(1000.0, double.Parse(Calculations.CalcMeterFactor("3600", "1000", "PhVolFlowrate", "")));
            // 7200 m3/h is 2 m3/s, so 1000 Hz gives 500 pulses per cubic metre; the expected text
            // uses the same N4 formatting, so it matches in any culture.
            Assert.Equal((500.0).ToString("N4"), Calculations.CalcMeterFactor("7200", "1000", "PhVolNormFlowrate", "N4"));
        }

        [Fact]
        public void MeterFactorOfASpeedOutputUsesTheValueAsItIs()
        {
            // 1000 Hz divided by 20 gives 50, with no hour-to-second step.
            Assert.Equal(50.0, double.Parse(Calculations.CalcMeterFactor("20", "1000", "PhSpeed", "")));
        }

        [Fact]
        public void MeterFactorIsZeroWhenAValueDoesNotParse()
        {
            // An empty value, or a word given as the frequency, yields the text "0" rather than an
            // exception.
            Assert.Equal("0", Calculations.CalcMeterFactor("", "1000", "PhVolFlowrate", ""));
            Assert.Equal("0", Calculations.CalcMeterFactor("3600", "fast", "PhVolFlowrate", ""));
        }

        [Fact]
        public void SignalThresholdAbove100SwitchesToFourPeakAndShowsTheExcess()
        {
            var p = new ClsSignalParam { DetectionMethod = "3 Peak" };
            // 150 is above 100 in 3 Peak, so the method becomes 4 Peak, 150 is stored and the
            // screen shows 150 - 100 = 50.
            p.ConfigDetectionThreshold = 150;
            Assert.Equal("4 Peak", p.DetectionMethod);
            Assert.Equal(150, p.DetectionThreshold);
            Assert.Equal(50, p.ConfigDetectionThreshold);
            // 250 stores 200 and shows 100.
            p.ConfigDetectionThreshold = 250;
            Assert.Equal(200, p.DetectionThreshold);
            Assert.Equal(100, p.ConfigDetectionThreshold);
        }

        [Fact]
        public void SignalThresholdInFourPeakIsOffsetBy100AndPseudoEnvelopeTakesItAsIs()
        {
            var p = new ClsSignalParam { DetectionMethod = "4 Peak" };
            // Already in 4 Peak, the screen value is shifted up, so 30 stores 130.
            p.ConfigDetectionThreshold = 30;
            Assert.Equal(130, p.DetectionThreshold);

            var q = new ClsSignalParam { DetectionMethod = "3 Peak", DetectionMethodType = "Pseudo Env." };
            // With Pseudo Env., neither the switch nor the offset applies.
            q.ConfigDetectionThreshold = 150;
            Assert.Equal(150, q.DetectionThreshold);
            Assert.Equal(150, q.ConfigDetectionThreshold);
            Assert.Equal("3 Peak", q.DetectionMethod);
        }

        [Fact]
        public void SignalLabelsTakeAnIndexOrALabelAndIgnoreOtherText()
        {
            // "1" selects a label by index, while "2nd" is taken as the label itself.
            var p = new ClsSignalParam { DetectionMethodType = "1", ZeroCross = "2nd" };
            Assert.Equal("Pseudo Env.", p.DetectionMethodType);
            Assert.Equal("2nd", p.ZeroCross);
            p.ZeroCross = "0";
            // Text that is neither an index nor a label leaves the earlier label in place.
            p.DetectionMethodType = "QSonic 9";
            Assert.Equal("1st", p.ZeroCross);
            Assert.Equal("Pseudo Env.", p.DetectionMethodType);
        }
    }
}
