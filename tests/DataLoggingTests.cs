using System;
using System.IO;
using WPF.PL.WPFMain.Windows.Main.DataVisualization;
using Xunit;

namespace GasFlowMeters.Tests
{
    /// <summary>
    /// Data logging and archives (010 DataVisualization): an archive as Meter > Archives exports it. The
    /// data-source tree (customer-service packages, logs) stays behind the licence refusal; the data log
    /// itself, the log replay client, the value sets and the signal rows hold a LanguageManager (a WPF
    /// data provider) and do not load under Mono.
    /// </summary>
    public class DataLoggingTests
    {
        [Fact]
        public void ArchiveFromTheDatabaseIsExportedAsCsvWithItsUnitsInTheHeader()
        {
            // The archive as frmArchives builds it from the database: titles with units, then the
            // values with entry id, offset and time.
            ArchiveFile csvfile = new ArchiveFile();
            csvfile.Add(new ArchiveFileRow(new object[] { "Flow [m3_LR]", "Pressure", "EntryIdentifier", "UtcOffset", "OccurrenceTime" }, csvfile));
            csvfile.Add(new ArchiveFileRow(new object[] { "12.5", "3.25", "7", "0", "2024-03-01 10:00:00" }, csvfile));
            ArchiveFileView view = new ArchiveFileView(csvfile, null) { ArchiveName = "Hourly" };

            string file = Path.Combine(Path.GetTempPath(), "archive" + Guid.NewGuid().ToString("N") + ".csv");
            try
            {
                view.Export(file, false);
                Assert.Equal(new[] { "Flow[m3],Pressure,EntryIdentifier,UtcOffset,OccurrenceTime", "12.5,3.25,7,0,2024-03-01 10:00:00" }, File.ReadAllLines(file));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
