using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using WPF.PL.WPFMain.Windows.Main.DataLogging;
using Xunit;

namespace GasFlowMeters.Tests
{
    /// <summary>
    /// Data visualization and data logging (010 DataVisualization, Graphing, DataLogging): the parts
    /// that run without WPF (the signal-file builder, the data log itself and its calibration segments
    /// reach PrireRia.Utils, whose static brushes need WPF, so they do not load under Mono).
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
    }
}
