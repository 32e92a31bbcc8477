using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using Path = System.IO.Path;
using System.Linq;
using System.Xml.Serialization;
using PrireRia.Meters;
using Xunit;

namespace GasFlowMeters.Tests
{
    /// <summary>
    /// The start on a clean machine: the database the program's Configuration folder brings to where the program reads it,
    /// and the meter type codes the database stores.
    /// </summary>
    public class StartTests
    {
        private static string ProgramConfiguration(string file)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configuration", file);
        }

        private static long Scalar(SQLiteConnection conn, string sql)
        {
            return Convert.ToInt64(new SQLiteCommand(sql, conn).ExecuteScalar());
        }

        [Fact]
        public void ProgramConfigurationFolderBringsTheDatabaseWithItsTablesAndSeedRows()
        {
            // The start copies this folder to the global configuration folder, where the connection strings name MeasCon.db.
            using (var conn = new SQLiteConnection("Data Source=" + ProgramConfiguration("MeasCon.db") + ";FailIfMissing=True;Read Only=True"))
            {
                conn.Open();
                foreach (string table in new[] { "Meters", "MeterTypes", "PathConfiguration", "Activity", "TestRun" })
                    Assert.Equal(1, Scalar(conn, "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name = '" + table + "'"));
                // Users is left to the first start's upgrade, which creates it only when it is missing, with its ADMIN row.
                Assert.Equal(0, Scalar(conn, "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name = 'Users'"));
                Assert.Equal(20, Scalar(conn, "SELECT COUNT(*) FROM HealthCareTests"));
                // The wet '(default)' case: every test has a limit in its set's test limits and a limit factor.
                long limitsid = Scalar(conn, "SELECT rs.TestLimits_ID FROM ReferenceCase rc JOIN ReferenceSet rs ON rs.ReferenceCase_ID = rc.ID " +
                                             "WHERE rc.Meter = '(default)' AND rc.Name = '(default)' AND rc.CaseType = 'Wet'");
                Assert.Equal(0, Scalar(conn, "SELECT COUNT(*) FROM HealthCareTests t WHERE NOT EXISTS (SELECT 1 FROM TestLimit l " +
                                             "WHERE l.TestName = t.TestName AND l.TestLimits_ID = " + limitsid + ")"));
                Assert.Equal(0, Scalar(conn, "SELECT COUNT(*) FROM HealthCareTests t WHERE NOT EXISTS (SELECT 1 FROM ReferenceSetLimitFactors f " +
                                             "JOIN ReferenceSet rs ON rs.ID = f.ReferenceSet_ID JOIN ReferenceCase rc ON rc.ID = rs.ReferenceCase_ID " +
                                             "WHERE rc.Meter = '(default)' AND f.TestName = t.TestName)"));
                Assert.Equal(1, Scalar(conn, "SELECT COUNT(*) FROM ReferenceCalibrationType WHERE Name = 'Wet'"));
            }
        }

        [Fact]
        public void StoredMeterTypeCodesReadBackAsTheNamedTypesWithTheirLayouts()
        {
            // The codes frmmain's upgrade stores in MeterTypes (61..65, 70, 71), under the names the report switches use,
            // find the path layouts shipped for those codes.
            List<PathConfigurations> layouts;
            using (Stream file = File.OpenRead(ProgramConfiguration("MeterPathConfigurations.xml")))
                layouts = (List<PathConfigurations>)new XmlSerializer(typeof(List<PathConfigurations>)).Deserialize(file);
            var paths = new Dictionary<eMeterType, int>
            {
                { eMeterType.CheckSonic_1, 1 }, { eMeterType.CHECKSONIC2, 2 }, { eMeterType.Q_Sonic_3, 3 }, { eMeterType.Q_ATOM, 4 },
                { eMeterType.Q_SONIC_5, 5 }, { eMeterType.CheckSonic_VX6, 6 }, { eMeterType.CSVX3, 3 },
            };
            foreach (var type in paths)
                Assert.Equal(type.Value, layouts.Single(l => l.MeterType == type.Key).Paths.Count);
        }
    }
}
