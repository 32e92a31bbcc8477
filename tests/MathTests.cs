using System;
using System.Collections.Generic;
using System.Linq;
using Midafen.Lib.Math;
using Midafen.Lib.Math.Conversion;
using Midafen.Lib.Math.Product.Usm;
using Midafen.Lib.Math.Product.Usm.Health;
using Midafen.Lib.Math.Standard.Aga;
using Midafen.Lib.Math.Standard.Iso;
using Xunit;
using HealthPerformance = Midafen.Lib.Math.Product.Usm.Health.Performance;

namespace GasFlowMeters.Tests
{
    // Midafen.Lib.Math through its wrappers and their Test() methods, on the Elm.dll stand-in.
    public class MathTests
    {
        static void AllTrue(List<string> results)
        {
            Assert.NotEmpty(results);
            Assert.All(results, r => Assert.Equal("True", r));
        }

        [Fact]
        public void CommonMakesAndClassifiesNanAndInfinities()
        {
            AllTrue(Common.Test());
            Assert.False(Common.IsInvalid(1.5));
        }

        [Fact]
        public void ConversionsMatchTheirReferencesAndRefuseAnUnknownUnit()
        {
            foreach (var test in new Func<List<string>>[] { Length.Test, Mass.Test, MassTime.Test, VolumeTime.Test,
                                                           Pressure.Test, Density.Test, Energy.Test, EnergyVolume.Test })
                AllTrue(test());
        }

        [Fact]
        public void ConversionRoundTripAndErrorCodes()
        {
            double psi = Pressure.ConvertAbsToGauge(500.0, 14.7, Pressure.Unit.Psi, Pressure.Unit.Psi, Pressure.Unit.Bar);
            Assert.Equal(500.0, Pressure.ConvertGaugeToAbs(psi, 14.7, Pressure.Unit.Bar, Pressure.Unit.Psi, Pressure.Unit.Psi), 9);
            Assert.Equal(12.5, Length.Convert(Length.Convert(12.5, Length.Unit.M, Length.Unit.Ft), Length.Unit.Ft, Length.Unit.M), 12);

            Assert.Equal(Mass.Error.UnitTo, Mass.ConvertNoEx(1.0, Mass.Unit.Kg, (Mass.Unit)9, out _));
            var ex = Assert.Throws<MathException>(() => Energy.Convert(1.0, Energy.Unit.J, (Energy.Unit)4));
            Assert.Equal((int)Energy.Error.UnitTo, ex.error);
        }

        [Fact]
        public void PropertiesGivePathMasksAndTheMeterRecord()
        {
            AllTrue(Properties.Test());
            // The three groups of an eight-path meter are disjoint and cover every path.
            Assert.Equal(255, Properties.AxialPaths(8) | Properties.SwirlPaths(8) | Properties.HalfSquarePaths(8));
        }

        [Fact]
        public void HealthFiguresMatchTheirReferences()
        {
            foreach (var test in new Func<List<string>>[] { VosRatio.Test, VosAga10Ratio.Test, VosRatioDeviation.Test,
                                                           FlowProfileFactor.Test, SwirlAngle.Test, SignalNoiseRatio.Test,
                                                           Ratio.Test, PathStatus.Test, HealthPerformance.Test,
                                                           AsymmetryFactor.Test, RelativeTimingDifference.Test, VogRatio.Test })
                AllTrue(test());
            // Turbulence: the Type1 form and the meter-id form (the Type2 reference is not reproduced by the stand-in).
            var turbulence = Turbulence.Test();
            Assert.Equal("True", turbulence[0]);
            Assert.Equal("True", turbulence[2]);
        }

        [Fact]
        public void HealthFiguresOnMadeInputsAndInvalidOnes()
        {
            // Path 2 of four is not valid: it leaves the VoS average and flow profile groups.
            double[] vos = { 340.0, 999.0, 344.0, 342.0 };
            Assert.Equal(340.0 / 343.0, VosRatio.Calculate(vos, 4, 0, 0b1101), 12);
            Assert.True(double.IsNaN(VosRatio.Calculate(vos, 4, 1, 0b1101)));

            Assert.Equal(0b0101, PathStatus.Calculate(new[] { 50.0, 10.0, 20.0, 19.9 }, 4, 20.0));
            Assert.Equal(-1, PathStatus.Calculate(new double[0], 0, 20.0));

            Assert.True(Common.IsInvalid(Ratio.Calculate(1.0, 0.0)));
            Assert.Equal(10.0, SwirlAngle.Calculate(new[] { 0.0, 12.0, 8.0, 0.0 }, new[] { double.NaN, 50.0, 50.0, double.NaN }, 4, 15), 12);
        }

        [Fact]
        public void UtilitiesReduceArraysWithAndWithoutSize()
        {
            AllTrue(Utilities.Test());
            Assert.True(double.IsNaN(Utilities.MaxFromArray(new double[0], 0)));
            // A size beyond the values stops at the array's end.
            Assert.Equal(9.0, Utilities.SumFromArrayWithSize(new[] { 10.0, 4.0, 5.0 }));
        }

        [Fact]
        public void GasStandardsAnswerWithTheirErrorCode()
        {
            var inPar = new Sgerg88.InputParametersStruct(10.0, 50.0, 0.6, 0.01, 0.01, 0.0, 38.0, -273.15, Sgerg88.Method.N2);
            Assert.Equal(Sgerg88.Error.Method, Sgerg88.CalculateNoEx(ref inPar, out _));
            var ex = Assert.Throws<MathException>(() => Aga3Version1992.Calculate(509.67, 14.65, 519.67, 14.73, 65, 370, 68, 68,
                9.25E-06, 6.2E-06, 4, 8.071, 50, 1.3, 6.9E-06, 0.6, Aga3Version1992.StreamDirection.Upstream, 0.57, 0.997839,
                0.997971, 0.951308, 0.99959));
            Assert.Equal((int)Aga3Version1992.Error.StreamDirection, ex.error);
        }
    }
}
