/*
 * Checks that the database installer, pointed at a temporary folder that holds an empty
 * SonicExplorer.exe and its config, rewrites only the MeasConEntities2 connection string. Its data
 * source must then name MeasCon.db in the Devices\Global\Configuration folder under the common
 * application data folder, and its foreign keys setting must stay, while the Other connection
 * stays as it was.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Configuration.Install;
using System.IO;
using SonicExplorerDatabaseInstaller;
using Xunit;

namespace GasFlowMeters.Tests
{
    public class DatabaseInstallerTests
    {
        [Fact]
        public void InstallPointsTheMeasConConnectionAtProgramData()
        {
            string dir = Path.Combine(Path.GetTempPath(), "sedb" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "SonicExplorer.exe"), "");
            File.WriteAllText(Path.Combine(dir, "SonicExplorer.exe.config"),
                "<?xml version=\"1.0\"?><configuration><connectionStrings>" +
                "<add name=\"MeasConEntities2\" connectionString=\"data source=&quot;C:\\old\\MeasCon.db&quot;;foreign keys=true\" providerName=\"System.Data.EntityClient\" />" +
                "<add name=\"Other\" connectionString=\"data source=other.db\" />" +
                "</connectionStrings></configuration>");

            var installer = new SEDBInstaller();
            installer.Context = new InstallContext();
            // The assemblypath is set inside the temp folder, next to the program file and config
            // written above.
            installer.Context.Parameters["assemblypath"] = Path.Combine(dir, "SonicExplorerDatabaseInstaller.exe");
            installer.Install(new Hashtable());

            var map = new ExeConfigurationFileMap { ExeConfigFilename = Path.Combine(dir, "SonicExplorer.exe.config") };
            var config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            // TrimEnd drops a trailing backslash so the joined path has one separator; the
            // expected value keeps the quotes around the path, as the old value had.
            string expected = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData).TrimEnd('\\')
                + @"\Midafen\SonicExplorer\Devices\Global\Configuration\MeasCon.db";
            Assert.Equal("data source=\"" + expected + "\";foreign keys=true",
                config.ConnectionStrings.ConnectionStrings["MeasConEntities2"].ConnectionString);
            Assert.Equal("data source=other.db", config.ConnectionStrings.ConnectionStrings["Other"].ConnectionString);
        }
    }
}
