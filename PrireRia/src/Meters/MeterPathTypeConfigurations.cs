/*
 * The path layouts of all meter types, read once from MeterPathConfigurations.xml in the global
 * configuration folder, else from the copy that ships in the program's Configuration folder (an
 * XML-serialized list of PathConfigurations). A meter type that the file does not hold gets an
 * empty layout named after the type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
                {
                    string path = Utils.Utils.GetDevicesMeterConfigurationFolder("") + "\\" + FileName;
                    if (!File.Exists(path))
                        path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configuration", FileName);
                    mConfigurations = Load(path);
                }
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
                using (StreamReader reader = new StreamReader(path))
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
