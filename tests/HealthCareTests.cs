using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using HealthCareDataModel;
using Xunit;

namespace GasFlowMeters.Tests
{
    /// <summary>
    /// Health care where it runs without WPF: the classes of its jobs (test managers, results,
    /// gas composition, reference cases) hold the WPF language manager and load only under WPF, so what is
    /// tested here is the database model they write through.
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
    }
}
