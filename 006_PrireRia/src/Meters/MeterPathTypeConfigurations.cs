/*
 * The path layouts of all meter types, read once from MeterPathConfigurations.xml in the global
 * configuration folder (an XML-serialized list of PathConfigurations). A meter type that the file
 * does not hold gets an empty layout named after the type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace PrireRia.Meters
{
    public static class MeterPathTypeConfigurations
    {
        public const string FileName = "MeterPathConfigurations.xml";

        private static List<PathConfigurations> mConfigurations;
        private static readonly object mLock = new object();

        /// <summary>All path layouts (loaded on first use).</summary>
        public static List<PathConfigurations> GetAllConfigurations()
        {
            lock (mLock)
            {
                if (mConfigurations == null)
                    mConfigurations = Load(Utils.Utils.GetDevicesMeterConfigurationFolder("") + "\\" + FileName);
                return mConfigurations;
            }
        }

        /// <summary>Reads the layouts from a file; an empty list when the file is missing or unreadable.</summary>
        public static List<PathConfigurations> Load(string path)
        {
            try
            {
                if (!File.Exists(path))
                    return new List<PathConfigurations>();
                var serializer = new XmlSerializer(typeof(List<PathConfigurations>));
                using (XmlReader reader = XmlReader.Create(path, new XmlReaderSettings { XmlResolver = null, DtdProcessing = DtdProcessing.Prohibit }))
                {
                    return (List<PathConfigurations>)serializer.Deserialize(reader);
                }
            }
            catch (Exception ex)
            {
                Utils.Utils.WriteException(ex, "MeterPathTypeConfigurations.Load");
                return new List<PathConfigurations>();
            }
        }

        public static PathConfigurations GetMeterPathTypeConfigurations(eMeterType meterType)
        {
            PathConfigurations found = GetAllConfigurations().FirstOrDefault(c => c.MeterType == meterType);
            return found ?? new PathConfigurations { MeterType = meterType, MeterTypeName = meterType.ToString() };
        }

        public static PathConfigurations GetMeterPathTypeConfigurations(int meterType)
        {
            return GetMeterPathTypeConfigurations((eMeterType)meterType);
        }

        public static string GetMeterTypeName(eMeterType meterType)
        {
            return GetMeterPathTypeConfigurations(meterType).MeterTypeName;
        }
    }
}
