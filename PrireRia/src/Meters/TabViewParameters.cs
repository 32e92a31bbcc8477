/*
 * Holds the state one tab view needs for a meter: display settings, parameter lookups keyed by
 * string, grouped parameter lists and unit data. All of it is exposed as settable properties with
 * no logic of their own. The constructor creates the parameter, tree and live-value dictionaries,
 * the unit XML document, the signal and gas lists and the unit default table, so those start empty
 * rather than null. Every other list, UnitNames and PathConfigurations stay null until a caller
 * assigns them, so code that reads them must assign or check them first.
 */
using System;
using System.Collections.Generic;
using PrireRia.Parm;
using PrireRia.Utils;
using PrireRia.ISS;
using System.Xml;
using System.Collections;


namespace PrireRia.Meters
{
    public class TabViewParameters
    {
        public Preferences Preferences { get; set; }
        public string MeterUnits { get; set; }
        public bool Version28 { get; set; }
        public int NumPaths { get; set; }
        public string PathNameHeader { get; set; }
        public int Instance { get; set; }
        public string MeterTypeName { get; set; }

        // Dictionaries for parameters 
        public Dictionary<string,ParmItem> ParameterItems { get; set; }
        public Dictionary<string, ParmTreeItem> ParameterTreeItems { get; set; }
        public Dictionary<string, WPFIssTag> LiveValues { get; set; }

        // Lists of parameters
        public List<Tuple<int, string, ParmItem, ParmItem, ParmItem>> PathParameters { get; set; }
        public List<Tuple<int, ParmItem, ParmItem, ParmItem, ParmItem>> ProfileParameters { get; set; }
        public List<Tuple<int, ParmItem, ParmItem>> LinearizatonForward { get; set; }
        public List<Tuple<int, ParmItem, ParmItem>> LinearizationReverse { get; set; }
        public List<Tuple<string, ParmItem>> WeightingFactors { get; set; }
        public List<Tuple<string, ParmItem>> FTFactors { get; set; }
        public List<Tuple<string, ParmItem, ParmItem, ParmItem>> GainValues { get; set; }
        public List<Tuple<string, ParmItem, ParmItem>> GasComp { get; set; }
        public List<SignalParameters> SignalValues { get; set; }

        public XmlDocument UnitDocument { get; set; }
        public Hashtable UnitNames { get; set; }
        public Hashtable UnitDefaultValues { get; set; }

        public PathConfigurations PathConfigurations { get; set; }


        public TabViewParameters()
        {
            ParameterItems = new Dictionary<string, ParmItem>();
            ParameterTreeItems = new Dictionary<string, ParmTreeItem>();
            LiveValues = new Dictionary<string, WPFIssTag>();
            UnitDocument = new XmlDocument();
            SignalValues = new List<SignalParameters>();
            GasComp = new List<Tuple<string,ParmItem,ParmItem>>();

            UnitDefaultValues = new Hashtable();
        }
    }
}
