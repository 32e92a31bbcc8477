/*
 * The recorded rows a log-file meter plays back (one object[] of tag values a row, in the log's
 * column order). Meter.logdata holds it for a replayed meter; its row count tells a log replay
 * from a simulator.
 */
using System.Collections.Generic;

namespace PrireRia.Meters
{
    public class MeterLogData
    {
        public MeterLogData()
        {
            DataItems = new List<object[]>();
        }

        public List<object[]> DataItems { get; private set; }
    }
}
