/*
 * Tests limit checking, the asymmetry and beam-angle calculations, and the XML round trip of
 * reference objects. It also tests the MeasCon entity model: its conceptual model must match the
 * attributed entity classes, and the SQL script must build every table and column of the storage
 * model. The model tests read the csdl and ssdl resources embedded in the entity assembly, and the
 * script test runs MeasCon.sql from data\evdenia beside the test assembly against an in-memory
 * SQLite database.
 */
using System;
using System.Collections.Generic;
using System.Data.Objects.DataClasses;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using EvdeNia;
using EvdeNia.MeasConReference;
using HealthCareDataModel;
using Xunit;

namespace GasFlowMeters.Tests
{
    /// <summary>
    /// Tests of 005 EvdeNia that run without WPF (limits, calculations, outcomes, reference files) and of the
    /// MeasCon database model of 008 (its metadata and schema).
    /// </summary>
    public class EvdeNiaTests
    {
        /// <summary>
        /// CodeBase is a file URI; LocalPath turns it into a path, so the data folder is found
        /// beside the built test assembly rather than in the working directory.
        /// </summary>
        private static readonly string DataFolder = Path.Combine(Path.GetDirectoryName(new Uri(typeof(EvdeNiaTests).Assembly.CodeBase).LocalPath),
                                                                  "data", "evdenia");

        #region Limits and outcomes

        [Fact]
        public void LimitStateTellsNominalWarningAndAlarmOnBothSides()
        {
            // Nominal lies between the 0.66 and 1.5 warnings; 1.7 passes the 1.5 warning but stays
            // under the 2.0 limit, and 0.6 is under 0.66 but above 0.5.
            var limits = new HealthCareLimits(lowLimit: 0.5, lowWarning: 0.66, highLimit: 2.0, highWarning: 1.5);

            Assert.Equal(HealthCareLimits.LimitState.Nominal, limits.GetLimitState(1.0));
            Assert.Equal(HealthCareLimits.LimitState.HighWarning, limits.GetLimitState(1.7));
            Assert.Equal(HealthCareLimits.LimitState.HighLimit, limits.GetLimitState(2.5));
            Assert.Equal(HealthCareLimits.LimitState.LowWarning, limits.GetLimitState(0.6));
            Assert.Equal(HealthCareLimits.LimitState.LowLimit, limits.GetLimitState(0.4));
            // A value that could not be measured counts as an alarm.
            Assert.Equal(HealthCareLimits.LimitState.HighLimit, limits.GetLimitState(double.NaN));
        }

        [Fact]
        public void LimitsLeftOpenAreNotChecked()
        {
            // NaN leaves that bound open: -100 passes with no low bounds, while the 2.0 high limit
            // still catches 2.1.
            var limits = new HealthCareLimits(double.NaN, double.NaN, 2.0, double.NaN);

            Assert.Equal(HealthCareLimits.LimitState.Nominal, limits.GetLimitState(-100));
            Assert.Equal(HealthCareLimits.LimitState.HighLimit, limits.GetLimitState(2.1));
        }

        #endregion

        #region Calculations

        [Fact]
        public void AxialAsymmetryIsTheLargestOverTheSmallestPathVelocity()
        {
            // The result follows the magnitudes: the largest speed, 12, over the smallest, 10,
            // gives 1.2, so the sign of -11 plays no part.
            Assert.Equal(1.2, HealthCareCalcs.AxialAsymmetry(new[] { 10.0, -11.0, 12.0 }, false), 9);
            // Below the minimum velocity the test is not made.
            Assert.Equal(0.0, HealthCareCalcs.AxialAsymmetry(new[] { 10.0, -11.0, 12.0 }, true));
        }

        [Fact]
        public void BeamAngleIsTheAverageInRadiansAndBeamPathsCompareByValue()
        {
            // The mean of 40 and 50 degrees is 45 degrees, which is pi/4 radians; nine decimals
            // allow for rounding in the conversion.
            Assert.Equal(Math.PI / 4, HealthCareCalcs.CalcBeamAngle(new[] { 40.0, 50.0 }), 9);
            var beams = new[] { 45.0, 60.0, 60.0, 45.0, 0, 0, 0, 0 };
            Assert.True(HealthCareCalcs.CompareBeamPaths(beams, (double[])beams.Clone()));
            var moved = (double[])beams.Clone();
            // Moving one entry from 45 to 46 is enough for the paths to compare as different.
            moved[3] = 46.0;
            Assert.False(HealthCareCalcs.CompareBeamPaths(beams, moved));
        }

        #endregion

        #region Reference files

        [Fact]
        public void ReferenceObjectsWrittenToXmlReadBackTheSame()
        {
            string file = Path.Combine(Path.GetTempPath(), "evdenia-reference-" + Guid.NewGuid() + ".xml");
            // The fifth argument, a name, is not checked after the read; only the four bounds are
            // compared.
            var limits = new HealthCareLimits(0.5, 0.66, 2.0, 1.5, "AGCRatioAvsB_Test");
            try
            {
                XmlFileObject.Write(file, limits);
                var read = XmlFileObject.Read<HealthCareLimits>(file);
                Assert.Equal(0.5, read.LowLimit);
                Assert.Equal(0.66, read.LowWarning);
                Assert.Equal(2.0, read.HighLimit);
                Assert.Equal(1.5, read.HighWarning);
            }
            finally
            {
                File.Delete(file);
            }
        }

        #endregion

        #region MeasCon database model

        /// <summary>
        /// A resource name that does not match exactly gives a null stream, which fails here rather
        /// than inside XElement.Load.
        /// </summary>
        private static XElement ModelResource(string name)
        {
            using (Stream s = typeof(MeasConEntities2).Assembly.GetManifestResourceStream(name))
            {
                Assert.NotNull(s);
                return XElement.Load(s);
            }
        }

        [Fact]
        public void ConceptualModelMatchesTheEntityClasses()
        {
            XElement csdl = ModelResource("HealthCareTests.csdl");
            XNamespace ns = csdl.Name.Namespace;
            Assembly model = typeof(MeasConEntities2).Assembly;
            // Keys each entity class by the name in its EdmEntityType attribute, which must equal
            // the Name of a csdl EntityType; ToDictionary throws if two classes share a name.
            var classes = model.GetTypes()
                .Select(t => new { Type = t, Edm = t.GetCustomAttribute<EdmEntityTypeAttribute>() })
                .Where(x => x.Edm != null)
                .ToDictionary(x => x.Edm.Name, x => x.Type);

            var entityTypes = csdl.Elements(ns + "EntityType").ToList();
            // Both counts are fixed at 22, so adding or removing an entity type or set means
            // changing these numbers.
            Assert.Equal(22, entityTypes.Count);
            Assert.Equal(22, csdl.Element(ns + "EntityContainer").Elements(ns + "EntitySet").Count());
            foreach (XElement et in entityTypes)
            {
                Type clr = classes[(string)et.Attribute("Name")];
                var scalars = clr.GetProperties()
                    .Select(p => new { p.Name, Edm = p.GetCustomAttribute<EdmScalarPropertyAttribute>() })
                    .Where(p => p.Edm != null).ToList();
                // Sorting both sides compares the property names as sets, in any order; the key
                // check below does the same with the properties flagged EntityKeyProperty.
                Assert.Equal(scalars.Select(p => p.Name).OrderBy(n => n),
                             et.Elements(ns + "Property").Select(p => (string)p.Attribute("Name")).OrderBy(n => n));
                Assert.Equal(scalars.Where(p => p.Edm.EntityKeyProperty).Select(p => p.Name).OrderBy(n => n),
                             et.Element(ns + "Key").Elements().Select(k => (string)k.Attribute("Name")).OrderBy(n => n));
            }

            var relationships = model.GetCustomAttributes<EdmRelationshipAttribute>().Select(r => r.RelationshipName).OrderBy(n => n).ToList();
            Assert.Equal(12, relationships.Count);
            Assert.Equal(relationships, csdl.Elements(ns + "Association").Select(a => (string)a.Attribute("Name")).OrderBy(n => n));
            // EF's object mapping refuses an association whose ends differ in multiplicity from the attribute's.
            string[] multiplicity = { "0..1", "1", "*" }; // RelationshipMultiplicity ZeroOrOne, One, Many
            foreach (EdmRelationshipAttribute r in model.GetCustomAttributes<EdmRelationshipAttribute>())
            {
                var ends = csdl.Elements(ns + "Association").Single(a => (string)a.Attribute("Name") == r.RelationshipName)
                    .Elements(ns + "End").ToDictionary(e => (string)e.Attribute("Role"), e => (string)e.Attribute("Multiplicity"));
                // Each end is found by its role name, and its multiplicity text must match the
                // attribute's value; for example, Many has the value 2 and must read *.
                Assert.Equal(multiplicity[(int)r.Role1Multiplicity], ends[r.Role1Name]);
                Assert.Equal(multiplicity[(int)r.Role2Multiplicity], ends[r.Role2Name]);
            }
        }

        [Fact]
        public void SchemaScriptMakesEveryTableAndColumnOfTheStorageModel()
        {
            XElement ssdl = ModelResource("HealthCareTests.ssdl");
            XNamespace ns = ssdl.Name.Namespace;
            using (var conn = new SQLiteConnection("Data Source=:memory:"))
            {
                conn.Open();
                // The whole script runs as one command, so a single ExecuteNonQuery carries all of
                // its statements.
                new SQLiteCommand(File.ReadAllText(Path.Combine(DataFolder, "MeasCon.sql")), conn).ExecuteNonQuery();
                // Users is made by the first start's upgrade (frmmain), with its ADMIN row.
                foreach (XElement table in ssdl.Elements(ns + "EntityType").Where(t => (string)t.Attribute("Name") != "Users"))
                {
                    var columns = new List<string>();
                    // table_info gives one row per column with the name in field 1; a table the
                    // script does not make gives no rows, so its first column fails. Both sides
                    // are upper-cased, so a difference in case alone does not fail.
                    using (var reader = new SQLiteCommand("PRAGMA table_info(" + (string)table.Attribute("Name") + ")", conn).ExecuteReader())
                        while (reader.Read())
                            columns.Add(reader.GetString(1).ToUpperInvariant());
                    foreach (XElement column in table.Elements(ns + "Property"))
                        Assert.Contains(((string)column.Attribute("Name")).ToUpperInvariant(), columns);
                }
            }
        }

        #endregion
    }
}
