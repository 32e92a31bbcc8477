using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Xml.Linq;
using HealthCareDataModel;
using WPF.PL.WPFMain.Windows.Main.HealthCareDiag.HealthCare.ReferenceVectors;
using Xunit;

namespace GasFlowMeters.Tests
{
    /// <summary>
    /// Health care where it runs without WPF: the classes of its jobs (test managers, results,
    /// gas composition, reference cases) hold the WPF language manager and load only under WPF, so what is
    /// tested here is the database model they write through and the binder reference case files are read with.
    /// </summary>
    public class HealthCareTests
    {
        private static readonly string DataFolder = Path.Combine(Path.GetDirectoryName(new Uri(typeof(HealthCareTests).Assembly.CodeBase).LocalPath),
                                                                  "data", "evdenia");

        [Fact]
        public void KeysTheCodeReadsBackAfterSavingAreGivenByTheDatabase()
        {
            // TestResults.WriteToDatabase and the reference-case manager save new rows without an ID and read
            // the ID back: the storage model marks those keys store-generated, and MeasCon.sql must make each
            // the table's one INTEGER primary key (SQLite's row id) so that SQLite gives them.
            XElement ssdl;
            using (Stream s = typeof(MeasConEntities2).Assembly.GetManifestResourceStream("HealthCareTests.ssdl"))
                ssdl = XElement.Load(s);
            XNamespace ns = ssdl.Name.Namespace;
            var generated = ssdl.Elements(ns + "EntityType")
                .SelectMany(t => t.Elements(ns + "Property").Where(p => (string)p.Attribute("StoreGeneratedPattern") == "Identity")
                                  .Select(p => new { Table = (string)t.Attribute("Name"), Column = (string)p.Attribute("Name") }))
                .ToList();
            Assert.Equal(new[] { "ReferenceCase", "ReferenceSet", "ReferenceSetLimitFactors", "TestLimits", "TestRun" },
                         generated.Select(g => g.Table).OrderBy(n => n));

            using (var conn = new SQLiteConnection("Data Source=:memory:"))
            {
                conn.Open();
                new SQLiteCommand(File.ReadAllText(Path.Combine(DataFolder, "MeasCon.sql")), conn).ExecuteNonQuery();
                foreach (var g in generated)
                {
                    var keys = new List<string>();
                    using (var reader = new SQLiteCommand("PRAGMA table_info(" + g.Table + ")", conn).ExecuteReader())
                        while (reader.Read())
                            if (reader.GetInt32(5) > 0)
                                keys.Add(reader.GetString(1) + " " + reader.GetString(2).ToUpperInvariant());
                    Assert.Equal(new[] { g.Column + " INTEGER" }, keys);
                }
            }
        }

        [Fact]
        public void ReferenceCaseFilesReadBackOnlyTheTypesAnExportWrites()
        {
            // The objects in the order ExportReferenceCase writes them: the set count, one set's run,
            // limits, limit factors and set, then the case; a file from elsewhere may hold anything else.
            var rc = new ReferenceCase { Name = "Case 1", Meter = "M1" };
            rc.EntityKey = new System.Data.EntityKey("MeasConEntities2.ReferenceCases", "ID", 5L);
            var rs = new ReferenceSet { VOG = 400.0, VOGStdDev = 0.1, TestRun_RunDate = new DateTime(2020, 1, 2) };
            var rslf = new ReferenceSetLimitFactor { TestName = "VOG_Test", WarnLow = 0.5 };
            rs.ReferenceSetLimitFactors.Add(rslf);
            rc.ReferenceSets.Add(rs);
            var stream = new MemoryStream();
            foreach (object o in new object[] { 1, new TestRun(), new TestLimit1(), new List<TestLimit> { new TestLimit { TestName = "VOG_Test" } },
                                                new List<ReferenceSetLimitFactor> { rslf }, rs, rc, new StringBuilder("not of a reference case") })
                new BinaryFormatter().Serialize(stream, o);
            stream.Position = 0;

            var reader = new BinaryFormatter { Binder = new ReferenceCaseBinder() };
            var read = Enumerable.Range(0, 7).Select(i => reader.Deserialize(stream)).ToList();
            Assert.Equal(1, read[0]);
            Assert.Equal("VOG_Test", ((List<TestLimit>)read[3]).Single().TestName);
            Assert.Equal(0.5, ((List<ReferenceSetLimitFactor>)read[4]).Single().WarnLow);
            Assert.Equal(400.0, ((ReferenceSet)read[5]).VOG);
            Assert.Equal("Case 1", ((ReferenceCase)read[6]).Name);
            Assert.Throws<SerializationException>(() => reader.Deserialize(stream));
        }
    }
}
