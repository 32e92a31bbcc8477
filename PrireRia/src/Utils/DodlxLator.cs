/*
 * Loads one XML definition file and builds lookup tables from its top-level EnumDef elements,
 * giving each enum value its number and its display text from a language properties file.
 * DodlXlatorManager creates one per definition file, keyed by file name, then walks DocRoot and
 * calls GetEnumXLationTable to translate tag values.
 */
namespace PrireRia.Utils
{
    using System;
    using System.Collections;
    using System.IO;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Xml.Linq;
    using System.Xml.XPath;
    using LogProvider;

    public class DodlxLator
    {
        public DodlxLator(string afb, string file, Preferences pref)
        {
            Afb = afb;
            DocRoot = XElement.Load(file);
            Enums = new Hashtable();

            // Get all the enums 
            var enumDefs = from el in DocRoot.Elements()
                           where (string)el.Attribute("Type") == "EnumDef"
                           select el;

            // Find the language file for the translation

            string strLanguagePrefix = string.Empty;
            if (pref == null)
            {
                // try to read the preferences file
                Preferences preferences = new Preferences(true);
                if (preferences.LanguagePrefix != string.Empty)
                    strLanguagePrefix = "_" + preferences.LanguagePrefix;
            }
            else
            {
                // we were passed a language prefix
                if (pref.LanguagePrefix != string.Empty)
                    strLanguagePrefix = "_" + pref.LanguagePrefix;

            }

            // The language file sits in a Lang folder beside the definition file and is named
            // after it plus "_" and the language prefix. When that file does not exist the
            // unprefixed name is used, and if that is also missing DodlProperties.Load throws.
            string FullPath = Path.GetDirectoryName(file) + "\\Lang\\" + Path.GetFileNameWithoutExtension(file) + strLanguagePrefix + ".properties";
            if (!File.Exists(FullPath))
            {
                // The file which matches our preferences doesn't exist.
                // Set our prefix to the empty string, which should cause the file path to point
                // to the English language .properties file
                strLanguagePrefix = "";
                FullPath = Path.GetDirectoryName(file) + "\\Lang\\" + Path.GetFileNameWithoutExtension(file) + strLanguagePrefix + ".properties";
            }


            Hashtable propTable = DodlProperties.Load(FullPath);

            foreach (var anEnumDef in enumDefs)
            {
                Hashtable enumTable = new Hashtable();
                // Get all the enum values (children elements of this enumDef) 
                foreach (var anEnumVal in anEnumDef.Elements())
                {
                    string strStringValue = anEnumVal.Value;
                    // The child element's local name after its first two characters is the integer
                    // value, so an element named "ab12" gives 12. The element text serves as both
                    // the key and the string value, and its display text is null when the
                    // properties file has no such key.
                    int iIntegerValue = int.Parse(anEnumVal.Name.LocalName.Substring(2));
                    string strDisplayValue = (string)propTable[strStringValue];

                    enumTable.Add(strStringValue, new DODLEnumValue(iIntegerValue, strStringValue, strDisplayValue));
                }

                // Enums maps each EnumDef's local name to its value table; a repeated EnumDef name
                // or repeated value text makes Hashtable.Add throw.
                Enums.Add(anEnumDef.Name.LocalName, enumTable);

            }
        }

        public Hashtable Enums { get; set; }

        public string Afb { get; private set; }

        public XElement DocRoot { get; private set; }

        public Hashtable GetEnumXLationTable(string enumName)
        {
            // Returns null for an unknown enum name.
            return Enums[enumName] as Hashtable;
        }

    }

    public class DODLEnumValue
    {
        public int EnumIntValue { get; set; } 
        public string EnumStringValue { get; set; } 
        public string DisplayValue { get; set; } 

        public DODLEnumValue(int enumIntValue, string enumStringValue, string displayValue)
        {
            this.EnumIntValue = enumIntValue;
            this.EnumStringValue = enumStringValue;
            this.DisplayValue = displayValue;
        }


    }

}
