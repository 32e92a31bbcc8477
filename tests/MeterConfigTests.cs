using WPF.PL.WPFMain.Windows.Main.MeterConfig;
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
            Assert.Equal((500.0).ToString("N4"), Calculations.CalcMeterFactor("7200", "1000", "PhVolNormFlowrate", "N4"));
        }

        [Fact]
        public void MeterFactorOfASpeedOutputUsesTheValueAsItIs()
        {
            Assert.Equal(50.0, double.Parse(Calculations.CalcMeterFactor("20", "1000", "PhSpeed", "")));
        }

        [Fact]
        public void MeterFactorIsZeroWhenAValueDoesNotParse()
        {
            Assert.Equal("0", Calculations.CalcMeterFactor("", "1000", "PhVolFlowrate", ""));
            Assert.Equal("0", Calculations.CalcMeterFactor("3600", "fast", "PhVolFlowrate", ""));
        }
    }
}
