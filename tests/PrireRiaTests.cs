using System.Globalization;
using System.Linq;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;
using PrireRia;
using PrireRia.Parm;
using PrireRia.Utils;
using Xunit;

namespace GasFlowMeters.Tests
{
    /// <summary>
    /// Tests of 006 PrireRia that run without WPF: the unit service files of an AFB folder, unit
    /// conversion, ElDouble, XML link paths and the serializable hashtable.
    /// </summary>
    public class PrireRiaTests
    {
        // CodeBase: the test runner may run a shadow copy of the assembly; the data stays beside the original.
        private static readonly string UnitServiceFolder = Path.Combine(Path.GetDirectoryName(new System.Uri(typeof(PrireRiaTests).Assembly.CodeBase).LocalPath),
                                                                         "data", "prireria", "AFB", "UnitService");

        [Fact]
        public void UnitServiceFilesOfAnAfbFolderGiveTheUnitsOfEachPhysicalClass()
        {
            var units = new UnitManager();
            units.LoadProperties(Path.Combine(UnitServiceFolder, "Lang", "UnitService.properties"), string.Empty);
            units.Load(Path.Combine(UnitServiceFolder, "PhyUnitConv.xml"));

            UnitTypes flow = units.UnitTypes["PhVolFlowrate"];
            Assert.Equal("UnCbmPerHour", flow.DefaultUnit);
            Assert.Equal(new[] { "UnCbmPerHour", "UnCftPerHour" }, flow.Units.Select(u => u.Value).ToArray());
            // Names come from the .properties file, with its \u escapes decoded.
            Assert.Equal(new[] { "m\u00b3/h", "ft\u00b3/h" }, flow.Units.Select(u => u.Name).ToArray());
            Assert.Equal("Temperature: T", units.UnitNames["PhTemp"]);

            // The meter's UnitService.par overrides the default unit of a class.
            units.LoadDefaultUnits(Path.Combine(UnitServiceFolder, "I01", "UnitService.par"));
            Assert.Equal("UnGradFahrenheit", units.UnitTypes["PhTemp"].DefaultUnit);
            Assert.Equal("UnCbmPerHour", units.UnitTypes["PhVolFlowrate"].DefaultUnit);
        }

        [Fact]
        public void MissingUnitServiceFilesLeaveTheUnitsAsTheyAre()
        {
            var units = new UnitManager();
            units.LoadProperties(Path.Combine(UnitServiceFolder, "Lang", "NoSuch.properties"), string.Empty);
            Assert.Empty(units.UnitNames);
            units.Load(Path.Combine(UnitServiceFolder, "NoSuch.xml"));
            Assert.Null(units.UnitTypes);

            units.Load(Path.Combine(UnitServiceFolder, "PhyUnitConv.xml"));
            units.LoadDefaultUnits(Path.Combine(UnitServiceFolder, "I02", "UnitService.par"));
            Assert.Equal("UnGradCelsius", units.UnitTypes["PhTemp"].DefaultUnit);
        }

        [Fact]
        public void FlowInCubicMetresPerHourIsShownInCubicFeetPerHourForUsUnits()
        {
            double us = ConversionFactors.ConvertToUsValues(100.0, "UnCbmPerHour", new Preferences(), true, string.Empty);
            Assert.Equal(3531.4667, us, 3);
            // A unit the conversion does not know leaves the value as it is.
            Assert.Equal(42.0, ConversionFactors.ConvertToUsValues(42.0, "UnNoSuchUnit", new Preferences(), true, string.Empty));
        }

        [Fact]
        public void MeterValuesInKelvinMetresPerHourAndWattHoursPerMolAreShownAndWrittenBackExactly()
        {
            var prefs = new Preferences();
            // 300 K is 26.85 °C, and writing 26.85 °C back to a kelvin meter gives 300 K again.
            Assert.Equal(26.85, ConversionFactors.ConvertFromMeterToMetricValue(300.0, "UnGradKelvin", prefs, false, true, string.Empty), 6);
            Assert.Equal(300.0, ConversionFactors.ConvertFromMetricValueToMeter(26.85, "UnGradKelvin", prefs, false, true, string.Empty), 6);
            // 3600 m/h is 1 m/s, about 3.28 ft/s.
            Assert.Equal(3.28084, ConversionFactors.ConvertFromMeterToUSValue(3600.0, "UnMeterPerHour", prefs, true, string.Empty), 4);
            // 1 Wh/mol is 3.6 kJ/mol.
            Assert.Equal(3.6, ConversionFactors.ConvertFromMeterToMetricValue(1.0, "UnWattHourPerMol", prefs, false, true, string.Empty), 6);
            // A per-kelvin coefficient is the same per °C and 5/9 of it per °F: no temperature offset applies.
            Assert.Equal(1.8e-5, ConversionFactors.ConvertFromMeterToMetricValue(1.8e-5, "UnInverseKelvin", prefs, false, true, string.Empty), 12);
            Assert.Equal(1.0e-5, ConversionFactors.ConvertFromMeterToUSValue(1.8e-5, "UnInverseKelvin", prefs, true, string.Empty), 12);
        }

        [Fact]
        public void ElDoubleReadsTheCommaFormatAndWritesItWithoutTrailingZeros()
        {
            var d = new ElDouble();
            Assert.True(d.IsInfinity());
            d.FromString("-3,25");
            Assert.Equal(-3.25, (double)d);
            Assert.Equal("1234,5", new ElDouble(1234.5).ToString());
            Assert.Equal("3", new ElDouble(3.0).ToString());
            Assert.Equal("2,500", new ElDouble(2.5).ToString(3));
            d.FromString("not a number");
            Assert.Equal(0.0, (double)d);
        }

        [Fact]
        public void ElDoubleReadsAPeriodGroupedCommaDecimalNumber()
        {
            var d = new ElDouble();
            d.FromString("1.234,5");
            Assert.Equal(1234.5, (double)d);
        }

        [Fact]
        public void LinkedValueIsTakenFromTheNodeNamedByTheLink()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<AFB><Flow><Ph><Val>PhAbsPress</Val></Ph><Pressure><Val>5</Val></Pressure></Flow></AFB>");
            XmlNode pressure = doc.SelectSingleNode("/AFB/Flow/Pressure");
            // "@^^.Ph" goes one level up from Pressure and reads Ph/Val.
            Assert.Equal("PhAbsPress", XmlParsing.CheckedLinkValue(pressure, "@^^.Ph", "Val"));
            Assert.Equal("AFB/Flow/Ph", XmlParsing.GetLinkedXPath("AFB/Flow/Pressure", "@^^.Ph"));
            // A value that is no link comes back as it is.
            Assert.Equal("PhRelPress", XmlParsing.CheckedLinkValue(pressure, "PhRelPress", "Val"));
        }

        [Fact]
        public void FarcNodeAtTheTopOfItsPathIsCheckedAsAParameter()
        {
            // Its constructor makes the list of AFB files, whose WPF-typed members do not load under Mono.
            var farc = (FarcManager)FormatterServices.GetUninitializedObject(typeof(FarcManager));
            farc.Mode = "MINIMUM";
            Assert.True(farc.CheckIfValid(new FarcNode { Path = "Flow", UsR = "FAUT" }, "SSW"));
            Assert.False(farc.CheckIfValid(new FarcNode { Path = "Flow", UsR = "SSW" }, "FAUT"));
        }

        [Fact]
        public void LoadedPreferencesKeepTheMpcFileFolder()
        {
            var loaded = new Preferences();
            loaded.MPCFileFolder = @"D:\Meters\MPC";
            var prefs = new Preferences();
            prefs.CopyPreferences(loaded);
            Assert.Equal(@"D:\Meters\MPC", prefs.MPCFileFolder);
        }

        [Fact]
        public void SerializableHashtableSurvivesAnXmlRoundTrip()
        {
            var table = new SerializableHashtable<string, int>();
            table.Add("Paths", 8);
            table["Instances"] = 2;
            table["Paths"] = 4;

            var serializer = new XmlSerializer(typeof(SerializableHashtable<string, int>));
            var text = new StringWriter(CultureInfo.InvariantCulture);
            serializer.Serialize(text, table);
            var back = (SerializableHashtable<string, int>)serializer.Deserialize(new StringReader(text.ToString()));

            // (The indexer's getter logs through Utils, which needs WPF: read the entries directly.)
            Assert.Equal(2, back.Count);
            Assert.Equal(4, back[back.GetIndexByName("Paths")].Value);
            Assert.Equal(2, back[back.GetIndexByName("Instances")].Value);
            Assert.True(back.Contains("Instances"));
            Assert.False(back.Contains("Missing"));
        }
    }
}
