using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using WPF.PL.WPFMain.Windows.Main.DataLogging;
using HealthCareDataModel;
using WPF.PL.WPFMain.Windows.Main.DataVisualization;
using Xunit;

namespace GasFlowMeters.Tests
{
    /// <summary>
    /// Data visualization and data logging (010 DataVisualization, Graphing, DataLogging): the parts
    /// that run without WPF (the signal-file builder, archive files and the data log itself reach
    /// PrireRia.Utils, whose static brushes need WPF, so they do not load under Mono).
    /// </summary>
    public class DataVisualizationTests
    {
        [Fact]
        public void LogSegmentsOfTheLogHeaderSurviveSerialization()
        {
            DateTime start = new DateTime(2024, 3, 1, 10, 0, 0);
            LogSegment open = new LogSegment("US", start, null, "first", 12.5, 3) { StdDev = 0.25 };
            LogSegment closed = new LogSegment("Metric", start, start.AddMinutes(5), null, 3.0, 60);

            LogSegment[] back;
            using (MemoryStream ms = new MemoryStream())
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(ms, new[] { open, closed });
                ms.Position = 0;
                back = (LogSegment[])bf.Deserialize(ms);
            }

            Assert.Equal(start, back[0].StartTime);
            Assert.Null(back[0].EndTime);
            Assert.Equal(12.5, back[0].VOG);
            Assert.Equal(0.25, back[0].StdDev);
            Assert.Equal("first", back[0].Note);
            Assert.Equal(3, back[0].RecordCount);
            Assert.Equal("US", back[0].Units);
            Assert.Equal(start.AddMinutes(5), back[1].EndTime);
            Assert.Null(back[1].Note);
            Assert.Equal("Metric", back[1].Units);
        }

        [Fact]
        public void ReferenceTestLimitsFollowTheirFactorsAroundTheResult()
        {
            TestLimit tl = new TestLimit() { TestName = "VOS_Test", AlarmHigh = 9, WarnHigh = 8, WarnLow = 2, AlarmLow = 1 };
            ReferenceSetLimitFactor lf = new ReferenceSetLimitFactor() { TestName = "VOS_Test", AlarmHigh = 0.5, WarnHigh = 0.3, WarnLow = 0.3, AlarmLow = 0.5 };

            DataVisCalTestView view = new DataVisCalTestView("VOS_Test", "VOS", 5.0, "m/s", tl, lf);

            // The stored limits are shown as they are, with the stored factors.
            Assert.Equal(9, view.AlarmHigh.Limit);
            Assert.Equal(0.5, view.AlarmLow.LimitFactor);

            // A new reference result moves every limit: high = result + factor, low = result - factor.
            view.Result = 10.0;
            view.UpdateLimitValue(view.AlarmHigh);
            view.UpdateLimitValue(view.AlarmLow);
            Assert.Equal(10.5, view.AlarmHigh.Limit);
            Assert.Equal(9.5, view.AlarmLow.Limit);

            // Editing a factor recomputes its limit and is written into the set's factors.
            string changed = null;
            view.PropertyChanged += (s, e) => changed = e.PropertyName;
            view.WarnHigh.LimitFactor = 1.0;
            Assert.Equal(11.0, view.WarnHigh.Limit);
            Assert.Equal(1.0, lf.WarnHigh);
            Assert.Equal("WarnHigh", changed);

            // Resetting shows the stored factors again and leaves the limits alone.
            lf.WarnHigh = 0.3;
            view.ResetRefSetFactor();
            Assert.Equal(0.3, view.WarnHigh.LimitFactor);
            Assert.Equal(11.0, view.WarnHigh.Limit);
            Assert.Equal(0.5, lf.AlarmHigh);
        }

        [Fact]
        public void CalibrationSegmentAveragesTheGasVelocityOfItsOwnRows()
        {
            DateTime start = new DateTime(2024, 3, 1, 10, 0, 0);
            LogSegment segment = new LogSegment("Metric", start, null, string.Empty, 7.0, 0);
            CalibrationLogSegmentView view = new CalibrationLogSegmentView(segment);

            view.AddValue(start.AddSeconds(-1), 100.0); // before the segment
            view.AddValue(start.AddSeconds(1), 2.0);
            view.AddValue(start.AddSeconds(2), double.NaN); // no number
            view.AddValue(start.AddSeconds(3), 4.0);
            view.AddValue(start.AddSeconds(4), 6.0);

            // Mean of 2, 4, 6 and their sample standard deviation, kept in the segment itself.
            Assert.Equal(4.0, segment.VOG, 10);
            Assert.Equal(2.0, segment.StdDev, 10);

            segment.EndTime = start.AddSeconds(4);
            view.AddValue(start.AddSeconds(5), 1000.0); // after the segment ended
            Assert.Equal(4.0, view.VOG, 10);
        }
    }
}
