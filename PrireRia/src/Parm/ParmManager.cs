/*
 * Builds a table of physical unit classes and their units from an XML file and a key=value text
 * file, then sets each class's default unit. LoadProperties must run before Load: it creates
 * UnitNames, which Load reads to attach display names. Load creates UnitTypes, which
 * LoadDefaultUnits and SetDefaultUnitClass index by class key, so those need it filled. Default
 * units come either from a defaults XML file or from a fixed imperial/metric table chosen by a
 * flag.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using PrireRia.Utils;

namespace PrireRia.Parm
{
    public class UnitManager
    {

        /// <summary>
        /// Maps a label key, with "_LR" removed, to its text. It is null until LoadProperties runs.
        /// </summary>
        public Dictionary<string, string> UnitNames;
        /// <summary>
        /// Maps a class key to its class entry. It is null until Load finds its file, and each such
        /// Load replaces it.
        /// </summary>
        public Dictionary<string, UnitTypes> UnitTypes;

        public enum EUnit
        { 
            IMPERIAL = 0,
            METRIC = 1
        };
        public UnitManager()
        {
            
        }
        /// <summary>
        /// Load must already have filled UnitTypes. The bool from LoadDefPar is dropped, so a
        /// missing file leaves the defaults unchanged without notice.
        /// </summary>
        public void LoadDefaultUnits(string path)
        {
            LoadDefPar(path);
        }
       

        public void Load(string path)
        {
            // When the file does not exist nothing changes, including any UnitTypes from an
            // earlier call.
            if (File.Exists(path))
            {
                UnitTypes = new Dictionary<string, UnitTypes>();

                XmlDocument doc = new XmlDocument();
                doc.Load(path);

                foreach (XmlNode node in doc.SelectNodes("//PhyClasses/PhyClass"))
                {
                    string defUnit = node.SelectSingleNode("DefUnit").InnerText;
                    UnitTypes uTypes = new UnitTypes();

                    uTypes.Class = node.SelectSingleNode("Key").InnerText;
                    uTypes.Lr = node.SelectSingleNode("Label").InnerText;
                    uTypes.DefaultUnit = node.SelectSingleNode("DefUnit").InnerText;

                    // The leading // runs this query from the document root, not from node. It
                    // therefore collects the UnEntry elements of every PhyClass whose Key equals
                    // this class's key.
                    foreach (XmlNode subNode in node.SelectNodes("//PhyClasses/PhyClass[Key='" + uTypes.Class + "']/UnitList/UnEntry"))
                    {
                        UnitType uType = new UnitType();
                        uType.Value = subNode.SelectSingleNode("Unit").InnerText;
                        // This is also a root query: the label comes from the first Unit element
                        // anywhere in the document whose Key matches the unit value. With no
                        // match, SelectSingleNode returns null and InnerText throws.
                        uType.Lr = node.SelectSingleNode("//Unit[Key='" + uType.Value + "']/Label").InnerText;

                        // Keys in UnitNames were stored with "_LR" removed, so the label is
                        // stripped the same way; "UnBar_LR" looks up "UnBar". With no entry, Name
                        // stays empty.
                        string lr = uType.Lr.Replace("_LR", String.Empty);
                        if(UnitNames.ContainsKey(lr))
                            uType.Name =  UnitNames[lr];

                        uTypes.Units.Add(uType);
                    }

                    // When two PhyClass elements share a key, only the first is kept.
                    if(!UnitTypes.ContainsKey(uTypes.Class))
                    {
                        UnitTypes.Add(uTypes.Class, uTypes);
                    }
                }
            }
        }

        /// <summary>
        /// UnitNames is created anew on each call, even when the file is missing, so afterwards it
        /// is empty rather than null.
        /// </summary>
        public void LoadProperties(string path, string prefix)
        {
            UnitNames = new Dictionary<string, string>();
            if (File.Exists(path))
            {
                using (StreamReader str = new StreamReader(path))
                {
                    while (!str.EndOfStream)
                    {
                        string currentString = str.ReadLine();
                        // Empty lines, lines starting with # and lines without '=' are skipped.
                        if ((!String.IsNullOrEmpty(currentString)) && (!currentString.StartsWith("#")))
                        {
                            int i = currentString.IndexOf('=', 0);
                            if (i < 0)
                                continue;
                            // The line splits at the first '=', so "UnMeter_LR=m" gives key
                            // "UnMeter" and value "m", and any later '=' stays in the value.
                            string key = currentString.Substring(0,i).Replace("_LR", String.Empty);
                            string value = currentString.Substring(i + 1);

                            if (value.Contains(@"\u"))
                                value = PathParsing.GetUniCodeValue(value);

                            if (value.Contains(@"\="))
                                value = value.Replace(@"\=", "=");

                            if (value.Contains(@"\:"))
                                value = value.Replace(@"\:", ":");

                            // On a duplicate key the first line wins.
                            if (!UnitNames.ContainsKey(key))
                            { 
                                UnitNames.Add(key, value);
                            }
                        }
                    }
                }
            }
        }

        void FileNotFoundDefaults(string path, bool version28)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);

            if (Convert.ToDouble(doc.DocumentElement.SelectSingleNode("Parameter/VParameter/VoSLowLimit/Val").InnerText) < 600)
            {
                SetDefaultUnitClass(version28, EUnit.METRIC);
            }
            else
            {
                SetDefaultUnitClass(version28, EUnit.IMPERIAL);
            }
        }


        /// <summary>
        /// Returns false only when the file is missing. Each child of the first UnitService/DUnits
        /// element is read with its element name as the class key and its Val child as the unit. A
        /// name absent from UnitTypes throws KeyNotFoundException.
        /// </summary>
        bool LoadDefPar(string path)
        {
            bool r = false;

            if (File.Exists(path))
            {
                r = true;

                XmlDocument doc = new XmlDocument();
                doc.Load(path);

                XmlNodeList nodeList = doc.SelectSingleNode("//UnitService/DUnits").ChildNodes;
                foreach (XmlNode item in nodeList)
                {
                    string pc = item.Name;
                    string unit = item.SelectSingleNode("Val").InnerText;

                    UnitTypes[pc].DefaultUnit = unit;
                }
            }

            return r;
        }

        /// <summary>
        /// Overwrites DefaultUnit for a fixed list of class keys, each of which must already be in
        /// UnitTypes or the indexer throws KeyNotFoundException. version28 decides which extra
        /// classes are set and which imperial unit PhLength gets; the classes after the branch are
        /// set in both cases.
        /// </summary>
        public void SetDefaultUnitClass(bool version28, EUnit type)
        {
            UnitTypes["PhSpeed"].DefaultUnit = SetUnitClass("UnFeetPerSecond", "UnMeterPerSecond", type);
           
            //82x28UI)
            if(version28)
            {
                UnitTypes["PhKinViscosity"].DefaultUnit = SetUnitClass("UnSftPerSecond", "UnSmPerSecond", type);
                UnitTypes["PhArea"].DefaultUnit = SetUnitClass("UnSquareFeet", "UnSquaremeter", type);
                UnitTypes["PhLength"].DefaultUnit = SetUnitClass("UnInches", "UnMeter", type);
                UnitTypes["PhVolSpec"].DefaultUnit = SetUnitClass("UnCftPerLb", "UnCbmPerKilogram", type);
                UnitTypes["PhMolCalorificVal"].DefaultUnit = SetUnitClass("UnWattHourPerMol", "UnKiloJoulePerMol", type);
                UnitTypes["PhDynViscosity"].DefaultUnit = SetUnitClass("UnCentipoise", "UnPascalSecond", type);
            }
            //82x30UI
            else
            {
                UnitTypes["PhLength"].DefaultUnit = SetUnitClass("UnFeet", "UnMeter", type);
                // In this branch PhArea and PhMolCalorificVal get the same unit whichever system
                // is chosen.
                UnitTypes["PhArea"].DefaultUnit = SetUnitClass("UnSquaremeter", "UnSquaremeter", type);
                UnitTypes["PhMolCalorificVal"].DefaultUnit = SetUnitClass("UnKiloJoulePerMol", "UnKiloJoulePerMol", type);
                UnitTypes["PhTempCoefficient"].DefaultUnit = SetUnitClass("UnInverseFahrenheit", "UnInverseGrad", type);
            }

            UnitTypes["PhVolNorm"].DefaultUnit = SetUnitClass("UnCft", "UnCbm", type);
            UnitTypes["PhVolNormMeas"].DefaultUnit = SetUnitClass("UnCft", "UnCbm", type);
            UnitTypes["PhVol"].DefaultUnit = SetUnitClass("UnCft", "UnCbm", type);
            UnitTypes["PhVolMeas"].DefaultUnit = SetUnitClass("UnCft", "UnCbm", type);            
        
            UnitTypes["PhMass"].DefaultUnit = SetUnitClass("UnLb", "UnKilogram", type);
            UnitTypes["PhMassMeas"].DefaultUnit = SetUnitClass("UnLb", "UnKilogram", type);
            
            UnitTypes["PhEnergy"].DefaultUnit = SetUnitClass("UnBtu", "UnMegajoule", type);
            UnitTypes["PhEnergyMeas"].DefaultUnit = SetUnitClass("UnBtu", "UnMegajoule", type);
            
            UnitTypes["PhAbsPress"].DefaultUnit = SetUnitClass("UnPsi", "UnBar", type);
            UnitTypes["PhRelPress"].DefaultUnit = SetUnitClass("UnPsi", "UnBar", type);
            UnitTypes["PhDiffPress"].DefaultUnit = SetUnitClass("UnPsi", "UnMillibar", type);
            
            UnitTypes["PhTemp"].DefaultUnit = SetUnitClass("UnGradFahrenheit", "UnGradCelsius", type);
            UnitTypes["PhVolConvFact"].DefaultUnit = SetUnitClass("UnImpPerCft", "UnImpPerCbm", type);
            UnitTypes["PhEnergyConvFact"].DefaultUnit = SetUnitClass("UnImpPerBtu", "UnImpPerMegajoule", type);
            
            UnitTypes["PhVolNormFlowrate"].DefaultUnit = SetUnitClass("UnCftPerHour", "UnCbmPerHour", type);
            UnitTypes["PhVolFlowrate"].DefaultUnit = SetUnitClass("UnCftPerHour", "UnCbmPerHour", type);
            UnitTypes["PhMassFlowrate"].DefaultUnit = SetUnitClass("UnLbPerHour", "UnKilogramPerHour", type);
            UnitTypes["PhEnergyFlowrate"].DefaultUnit = SetUnitClass("UnBtuPerHour", "UnMegajoulePerHour", type);
            
            UnitTypes["PhVolCalorificVal"].DefaultUnit = SetUnitClass("UnBtuPerCft", "UnMegajoulePerCbm", type);
            UnitTypes["PhDensity"].DefaultUnit = SetUnitClass("UnLbPerCft", "UnKilogramPerCbm", type);
            UnitTypes["PhMassConvFact"].DefaultUnit = SetUnitClass("UnImpPerLb", "UnImpPerKilogram", type);
        }

        /// <summary>
        /// Returns the first argument for IMPERIAL and the second for METRIC, so ("UnPsi", "UnBar",
        /// METRIC) gives "UnBar". Any other EUnit value cast from an integer gives an empty string.
        /// </summary>
        static string SetUnitClass(string usunit, string metricunit, EUnit type)
        {
            string unit = string.Empty;

            switch (type)
            {
                case EUnit.IMPERIAL:
                    unit = usunit;
                    break;
                case EUnit.METRIC:
                    unit = metricunit;
                    break;
            }

            return unit;
        }
    }

    /// <summary>
    /// One unit within a class: Value holds the unit key from UnEntry/Unit, Lr its label key, and
    /// Name the display text taken from UnitNames.
    /// </summary>
    public class UnitType
    {
        public UnitType()
        {
            Name = string.Empty; Value = string.Empty; Lr = string.Empty; DefaultValue = string.Empty;
        }
        public string Name
        {
            get;
            set;
        }
        public string Value
        {
            get;
            set;
        }
        public string Lr
        {
            get;
            set;
        }
        public string DefaultValue
        {
            get;
            set;
        }
        /// <summary>
        /// Returning Name makes anything that shows the object as a string display the looked-up
        /// text; an entry with no found name shows as empty.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
    /// <summary>
    /// One physical class keyed by Class, with its label key in Lr and its units. DefaultUnit is
    /// filled by Load from DefUnit and may be overwritten by LoadDefPar or SetDefaultUnitClass.
    /// </summary>
    public class UnitTypes
    {
        public UnitTypes()
        {
            
            // Units is created here so Load can add entries right away; the string properties
            // start null.
            Units = new ObservableCollection<UnitType>();
        }
        public ObservableCollection<UnitType> Units
        {
            get;
            set;
        }
        public string DefaultUnit  
        {
            get;
            set;
        }
        public string OldUnit
        {
            get;
            set;
        }	
        public string Class
        {
            get;
            set;
        }
        public string Lr
        {
            get;
            set;
        }
        public string FilePath
        {
            get;
            set;
        }
        
        

    }

    /// <summary>
    /// Holds the wrapper between the parameter file and the meter
    /// </summary>
    public class VerifyParmItem
    {
        public enum ParType
        {
            ParTreeItem = 0,
            ParItem
        }

        public ParType Type
        {
            get;
            set;
        }
        public string MeterDefaultValue
        {
            get;
            set;
        }

        public string ParDefaultValue
        { 
            get; 
            set; 
        }

        public string MeterValue
        {
            get;
            set;
        }

        public string ParPath
        {
            get;
            set;
        }

        public string ParValue
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public string XPath
        {
            get;
            set;
        }

        public string ParXPath
        {
            get;
            set;
        }

        public string RootParent
        {
            get;
            set;
        }
        public string FullName
        {
            get;
            set;
        }
        /// <summary>
        /// The constructor sets nothing, so every string starts null and Type starts at
        /// ParTreeItem, the enum's zero value.
        /// </summary>
        public VerifyParmItem()
        { 
        }
        
    }
}
