namespace PrireRia.Utils
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Helpers that take apart and build the paths the parameter code uses: file paths of .par files
    /// (…\AFB\MeasAppl\I01\MeasAppl.par), XPaths of parameters (MeasAppl/Parameter/…/Name_x), result
    /// paths in dot form and the instance names I01, I02 ….
    /// </summary>
    public static class PathParsing
    {
        private static readonly Regex InstanceRegex = new Regex(@"I0[0-9]");

        /// <summary>Root nodes of the system (not measuring) modules: the core, unit service and system AFBs.</summary>
        public static readonly Regex SystemModule = new Regex(@"^(Core|System|UnitService|Users|Farc)", RegexOptions.IgnoreCase);

        #region Instances

        /// <summary>The instance name (I01 …) in a file path or tag name; I01 when there is none.</summary>
        public static string GetI0FromPath(string path)
        {
            Match m = Regex.Match(path, @"(?:^|[\\/$])(I0[0-9])(?=$|[\\/$])");
            return m.Success ? m.Groups[1].Value : "I01";
        }

        /// <summary>The number of an instance name: I02 gives 2; 1 when it has none.</summary>
        public static int GetI0NumberFromPath(string i0)
        {
            Match m = Regex.Match(i0, @"I0?([0-9]+)");
            return m.Success ? int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) : 1;
        }

        /// <summary>The instance name of a module number: 2 gives I02.</summary>
        public static string GetI0String(int module)
        {
            return "I0" + module.ToString(CultureInfo.InvariantCulture);
        }

        public static string GetI0String(string module)
        {
            int n;
            return int.TryParse(module, NumberStyles.Integer, CultureInfo.InvariantCulture, out n) ? GetI0String(n) : GetI0FromPath(module);
        }

        /// <summary>Puts another instance number into the instance names of a text: ("I01", 3) gives I03.</summary>
        public static string UpdateI0Number(string text, int instance)
        {
            return InstanceRegex.Replace(text, GetI0String(instance));
        }

        #endregion Instances

        #region XPaths

        /// <summary>The number of a template (array) element at the end of an XPath: …/PathsPaired_3 gives 3; 0 when none.</summary>
        public static int GetTemplateNumber(string xpath)
        {
            Match m = Regex.Match(xpath, @"_([0-9]+)(?:/[^/_]*)?$");
            return m.Success ? int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) : 0;
        }

        /// <summary>The XPath of a template element: the last step of the path replaced by the element's name.</summary>
        public static string CreatePath(string xpath, string template)
        {
            int i = xpath.LastIndexOf('/');
            return (i < 0 ? string.Empty : xpath.Substring(0, i + 1)) + template;
        }

        /// <summary>Goes up numberOfLevels steps of an XPath and appends a dotted relative path: ("A/B/C", "D.E", 1) gives A/B/D/E.</summary>
        public static string GetNewXPath(string xpath, string innerxml, int numberOfLevels)
        {
            for (int i = 0; i < numberOfLevels; i++)
            {
                var level = xpath.Substring(xpath.LastIndexOf("/"));
                xpath = xpath.Substring(0, xpath.Length - level.Length);
            }
            return xpath + "/" + innerxml.Replace(".", "/");
        }

        /// <summary>A path in .par form (dots or $ between the names, with or without instance) as an XPath (names joined by /).</summary>
        public static string ConvertParPathToXPath(string parpath)
        {
            string p = Regex.Replace(parpath, @"\$I0[0-9]", string.Empty);
            return p.Replace('$', '/').Replace('.', '/').Replace("//", "/").TrimStart('/');
        }

        /// <summary>An XPath as result path in dot form with the instance after the AFB name: MeasAppl/Results/VOS with I01 gives MeasAppl.I01.Results.VOS.</summary>
        public static string ConvertXPathToResultPath(string xpath, string instance)
        {
            string[] parts = xpath.Replace("//", "/").Trim('/').Split('/');
            var list = new List<string>(parts);
            if (!string.IsNullOrEmpty(instance) && !InstanceRegex.IsMatch(list.Count > 1 ? list[1] : string.Empty))
                list.Insert(1, instance);
            return string.Join(".", list.ToArray());
        }

        /// <summary>A result path whose instance is set to the given one (ValidatePathName keeps path and instance in step).</summary>
        public static string ValidatePathName(string pathName, string parXPath, string instance)
        {
            if (string.IsNullOrEmpty(pathName))
                return ConvertXPathToResultPath(parXPath, instance);
            return string.IsNullOrEmpty(instance) ? pathName : InstanceRegex.Replace(pathName, instance);
        }

        /// <summary>True for parameters of the Modbus register tables.</summary>
        public static bool IsModbusRegister(string xpath)
        {
            return xpath.IndexOf("Modbus", StringComparison.OrdinalIgnoreCase) >= 0
                   && xpath.IndexOf("Register", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        #endregion XPaths

        #region Files and names

        /// <summary>Name of the AFB of a .par/.def file path (the file name without extension).</summary>
        public static string GetAFBNameFromFilePath(string filepath)
        {
            return System.IO.Path.GetFileNameWithoutExtension(filepath.Replace('\\', '/').Split('/').Last());
        }

        /// <summary>Replaces the \uXXXX escapes of a .properties text by their characters.</summary>
        public static string GetUniCodeValue(string value)
        {
            return Regex.Replace(value, @"\\u([0-9A-Fa-f]{4})", m => ((char)int.Parse(m.Groups[1].Value, NumberStyles.HexNumber)).ToString());
        }

        /// <summary>True when the status list of a parameter (comma separated) holds the status.</summary>
        public static bool CheckStatus(string status, string statuses)
        {
            return statuses.Split(',').Any(s => s.Trim().Equals(status, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>A comma (separator) list without the items to remove and with the items to add (once each).</summary>
        public static string RemoveItemFromCSV(string csv, string[] remove, string[] add, char separator)
        {
            var items = csv.Split(separator).Select(s => s.Trim()).Where(s => s.Length > 0).ToList();
            items.RemoveAll(s => remove.Contains(s));
            foreach (string a in add)
                if (!items.Contains(a))
                    items.Add(a);
            return string.Join(separator.ToString(), items.ToArray());
        }

        /// <summary>The name of a weighting factor from its label: the label without a leading "Wf"/"WF " prefix.</summary>
        public static string GetWeightingFactorName(string label)
        {
            return Regex.Replace(label, @"^\s*W[fF][_\s]*", string.Empty);
        }

        /// <summary>A health care test name without the "_Test" ending and the separators: "VOS_Ratio_Test" gives "VOS Ratio".</summary>
        public static string CleanUpHealthcareTestName(string testName)
        {
            string name = Regex.Replace(testName, @"_Test$", string.Empty);
            return name.Replace('_', ' ').Trim();
        }

        /// <summary>
        /// The display name of a profile factor test for a meter type: "Profile Factor" names get the
        /// meter type's name in front; other tests keep their display name.
        /// </summary>
        public static string ConvertProfileFactorName(string testName, string displayName, PrireRia.Meters.eMeterType meterType)
        {
            if (testName.IndexOf("ProfileFactor", StringComparison.OrdinalIgnoreCase) < 0)
                return displayName;
            string typeName = PrireRia.Meters.MeterPathTypeConfigurations.GetMeterTypeName(meterType);
            return displayName.StartsWith(typeName) ? displayName : typeName + " " + displayName;
        }

        #endregion Files and names
    }
}
