using System;
using System.IO;
using System.Linq;
using C1.C1Zip;
using WPF.PL.WPFMain.Windows.Main.DataVisualization;
using WPF.PL.WPFMain.Windows.Main.Graphing;
using Xunit;

namespace GasFlowMeters.Tests
{
    /// <summary>
    /// Data logging, archives and the customer-service package as the data-source tree reaches them
    /// (010 DataVisualization). The data log itself, the log replay client, the value sets and the
    /// signal rows hold a LanguageManager (a WPF data provider) and do not load under Mono.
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

        [Fact]
        public void CustomerServicePackageListsItsCsvEntriesAsGrids()
        {
            string folder = Path.Combine(Path.GetTempPath(), "csp" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string package = Path.Combine(folder, "M1_pack.zip");
            try
            {
                File.WriteAllText(Path.Combine(folder, "MPC_1.csv"), "Path,Sample\n1,0.5\n");
                File.WriteAllText(Path.Combine(folder, "Report.pdf"), "pdf");
                C1ZipFile zip = new C1ZipFile();
                zip.Create(package);
                zip.Entries.Add(Path.Combine(folder, "MPC_1.csv"), "Signal Files/MPC_1.csv");
                zip.Entries.Add(Path.Combine(folder, "Report.pdf"), "Healthcare Reports/Report.pdf");
                zip.Close();

                CSFileView view = new CSFileView(new CSFile(package), null, "CS");
                Assert.Null(view.GetGridEventArgs()); // the .zip itself is no grid
                view.LoadEntries();

                CSFileView entry = view.Children.Single();
                Assert.Equal("MPC_1", entry.Name);
                CreateVisualizationEventArgs grid = entry.GetGridEventArgs();
                Assert.Equal("CSVFile_Format", grid.Format);
                Assert.Equal("Path,Sample\n1,0.5\n", File.ReadAllText((string)grid.Data));
            }
            finally
            {
                Directory.Delete(folder, true);
                Directory.Delete(Path.Combine(Path.GetTempPath(), "M1_pack"), true);
            }
        }
    }
}
