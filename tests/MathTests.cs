/*
 * Runs the math library's self-tests, each of which returns a list of result strings, and requires
 * every entry to be the text True.
 */
using System;
using System.Collections.Generic;
using Midafen.Lib.Math;
using Midafen.Lib.Math.Conversion;
using Midafen.Lib.Math.Product.Usm;
using Midafen.Lib.Math.Product.Usm.Health;
using Xunit;
using HealthPerformance = Midafen.Lib.Math.Product.Usm.Health.Performance;

namespace GasFlowMeters.Tests
{
    // Midafen.Lib.Math through its own Test() methods (their references), on the Elm.dll stand-in.
    public class MathTests
    {
        /// <summary>
        /// An empty list also fails, so a self-test that reports nothing cannot pass.
        /// </summary>
        static void AllTrue(params Func<List<string>>[] tests)
        {
            foreach (var test in tests)
            {
                var results = test();
                Assert.NotEmpty(results);
                Assert.All(results, r => Assert.Equal("True", r));
            }
        }

        [Fact]
        public void CommonValuesAndConversionsMatchTheirReferences()
        {
            // Each method group converts to Func<List<string>> because every Test here takes no
            // arguments and returns a list of strings.
            AllTrue(Common.Test, Length.Test, Mass.Test, MassTime.Test, VolumeTime.Test, Pressure.Test, Density.Test,
                    Energy.Test, EnergyVolume.Test);
        }

        [Fact]
        public void HealthFiguresMatchTheirReferences()
        {
            AllTrue(Properties.Test, VosRatio.Test, VosAga10Ratio.Test, VosRatioDeviation.Test, FlowProfileFactor.Test,
                    SwirlAngle.Test, SignalNoiseRatio.Test, Ratio.Test, PathStatus.Test, HealthPerformance.Test);
            // Turbulence: the Type1 form and the meter-id form (the stand-in does not compute Type2: NaN).
            var turbulence = Turbulence.Test();
            // Only entries 0 and 2 must be True; any other entries are not checked.
            Assert.Equal("True", turbulence[0]);
            Assert.Equal("True", turbulence[2]);
        }
    }
}
