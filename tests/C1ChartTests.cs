using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using C1.WPF.C1Chart;
using Xunit;

namespace GasFlowMeters.Tests
{
    /// <summary>
    /// 002's logic that runs without WPF's presentation assemblies: the splines of smoothed
    /// series, pie slice geometry, the range bookkeeping of the 3D renderers and the chart-type order.
    /// Mesh math (Point3D, MeshGeometry3D) and JSExpression (Microsoft.JScript) can't load under Mono.
    /// </summary>
    public class C1ChartTests
    {
        [Fact]
        public void HermiteSplinePassesThroughTheKnotsAndClampsOutsideTheSegment()
        {
            var spline = new Spline();
            spline.GetSpline(new[] { 0.0, 1.0, 2.0, 3.0 }, new[] { 0.0, 2.0, 1.0, 3.0 });

            Assert.Equal(2.0, spline.GetValue(1.0, 1), 10);
            Assert.Equal(1.0, spline.GetValue(2.0, 1), 10);
            // Inside segment 1 the curve stays between its knots' values here (2 down to 1).
            double mid = spline.GetValue(1.5, 1);
            Assert.InRange(mid, 1.0, 2.0);
            // Beyond both ends of the segment t is clamped: the value of the far knot.
            Assert.Equal(1.0, spline.GetValue(5.0, 1), 10);
            Assert.Equal(2.0, spline.GetValue(-5.0, 1), 10);
            // The one-argument form always reads the first segment.
            Assert.Equal(0.0, spline.GetValue(0.0), 10);
            Assert.Equal(2.0, spline.GetValue(1.0), 10);
        }

        [Fact]
        public void CatmullRomSplineStartsAndEndsOnTheSeriesAndStepsAtLeastOneUnit()
        {
            var pts = new[] { new Point(0, 0), new Point(100, 50), new Point(200, 0), new Point(300, 50) };
            var spline = new SplineNew(pts);

            Assert.Equal(pts[1].X, spline.GetP(1.0).X, 8);
            Assert.Equal(pts[1].Y, spline.GetP(1.0).Y, 8);
            Assert.Equal(pts[3].Y, spline.GetP(3.0).Y, 8);

            var smooth = spline.GetPs();
            Assert.Equal(pts[0], smooth[0]);
            Assert.True(smooth.Length > pts.Length);
            Assert.InRange(smooth.Last().X, 299.0, 300.0);
            for (int i = 1; i < smooth.Length; i++)
                Assert.True(Math.Abs(smooth[i].X - smooth[i - 1].X) >= 1.0 || Math.Abs(smooth[i].Y - smooth[i - 1].Y) >= 1.0);
        }

        [Fact]
        public void DataInfoRangeWidensOnlyTheGivenCoordinate()
        {
            var info = new DataInfo();
            info.Reset();
            info.Range(ValueCoordinate.Y, 3, 7);
            info.Range(ValueCoordinate.Y, 5, 6);
            info.Range(ValueCoordinate.Y, -2, 4);
            info.Range(ValueCoordinate.Z, 1, 1);

            Assert.Equal(-2, info.Ymin);
            Assert.Equal(7, info.Ymax);
            Assert.Equal(1, info.Zmin);
            Assert.Equal(1, info.Zmax);
            Assert.True(double.IsNaN(info.Xmin) && double.IsNaN(info.Xmax));
        }

        [Fact]
        public void PieSliceClampsItsInnerRadiusAndOffsetsTowardsTheMiddleOfItsSweep()
        {
            var slice = new PieInfo(new Point(10, 10), 2, 1, 1.5, 0, 180, 0);
            Assert.Equal(1, slice.InnerRadius);
            Assert.Equal(0, new PieInfo(new Point(), 1, 1, -0.2, 0, 90, 0).InnerRadius);

            // Middle of 0..180 degrees is 90: straight along +Y, scaled by RadiusY.
            Point offset = slice.GetOffsetPoint();
            Assert.Equal(0, offset.X, 10);
            Assert.Equal(1, offset.Y, 10);

            Assert.True(slice == new PieInfo(new Point(10, 10), 2, 1, 7, 0, 180, 0));
            Assert.False(slice.Equals(new PieInfo(new Point(10, 10), 2, 1, 1, 0, 90, 0)));
        }

        [Fact]
        public void ChartTypeConverterListsFlatTypesFirstThenRibbonByName()
        {
            var conv = new ChartTypeConverter();
            var ordered = Enum.GetValues(typeof(ChartType)).Cast<object>().OrderBy(x => x, Comparer<object>.Create(conv.Compare)).Cast<ChartType>().ToList();

            Assert.Equal(ChartType.Ribbon, ordered.Last());
            Assert.True(conv.Compare(ChartType.Bar, ChartType.Column) < 0);
            Assert.True(conv.Compare(ChartType.Ribbon, ChartType.XYPlot) > 0);
            Assert.Equal(0, conv.Compare(ChartType.Line, ChartType.Line));
        }
    }
}
