using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using PrireRia;
using PrireRia.Utils;
using Xunit;

namespace GasFlowMeters.Tests
{
    /// <summary>
    /// Tests of 006 PrireRia that run without WPF: unit conversion, ElDouble, XML link paths and
    /// the serializable hashtable.
    /// </summary>
    public class PrireRiaTests
    {
        [Fact]
        public void FlowInCubicMetresPerHourIsShownInCubicFeetPerHourForUsUnits()
        {
            double us = ConversionFactors.ConvertToUsValues(100.0, "UnCbmPerHour", new Preferences(), true, string.Empty);
            Assert.Equal(3531.4667, us, 3);
            // A unit the conversion does not know leaves the value as it is.
            Assert.Equal(42.0, ConversionFactors.ConvertToUsValues(42.0, "UnNoSuchUnit", new Preferences(), true, string.Empty));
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
