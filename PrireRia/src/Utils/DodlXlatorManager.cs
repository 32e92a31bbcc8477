namespace PrireRia.Utils
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using System.Xml.XPath;
    using System.Text.RegularExpressions;
    using PrireRia.ISS;

    public class DodlXlatorManager
    {
        public DodlXlatorManager(IEnumerable<string> defFiles, Preferences pref)
        {
            DodlXLators = new Hashtable();
            
            foreach (string aDefFile in defFiles)
            {
                string strAFB = Path.GetFileNameWithoutExtension(aDefFile);
                if (null != strAFB)
                {
                    DodlxLator dxl = new DodlxLator(strAFB, aDefFile, pref);
                    DodlXLators.Add(strAFB, dxl);
                }
                else
                {
                    throw new Exception("Error parsing AFB name in DodlXlatorManager.CTOR");
                }
            }
        }


        public Hashtable DodlXLators { get; private set; }

        public string GetAfbFromDomName(string tagName)
        {
            return (tagName.Split('$'))[0];
        }

        // Given a meter tag name, get the DODLEnumXlator object (hash of hashes)
        public Hashtable GetEnumXLatorForTag(string issTagName)
        {
            Hashtable retHash = null;

            //Perform a test here to check if the string contains "$Val"
            // if not, we will add "$Val" to the end
            // This is to accommodate for the difference between the available tag nams 
            // and what is displayed in the data tables

            if (!issTagName.Contains("$Val"))
                issTagName += "$Val";

            if (issTagName.Contains("$Val"))
            {
                string strAfbNum = GetAfbFromDomName(issTagName);

                string[] arrSubDoms = issTagName.Split('$');

                // NOTE: we have no way of ensuring that every tag we parse exists in the DODL,
                // so in that case we just return null.
                DodlxLator dl = DodlXLators[strAfbNum] as DodlxLator;

                if (dl != null)
                {
                    IEnumerable<XElement> xelList = dl.DocRoot.Elements(arrSubDoms[2]);

                    Regex re = new Regex("[0-9]+$");

                    string strLast = arrSubDoms[arrSubDoms.Length - 2];

                    Match m = re.Match(strLast);

                    if (m.Success)
                    {
                        strLast = strLast.Substring(0, m.Index) + "x";
                        arrSubDoms[arrSubDoms.Length - 2] = strLast;
                    }

                    for (int i = 3; i < arrSubDoms.Length - 1; i++)
                    {
                        // capture the loop index for the deferred query
                        int a = i;
                        xelList = from xel1 in xelList.Descendants().Cast<XElement>()
                                  where xel1.Name == arrSubDoms[a]
                                  select xel1;
                    }

                    //check to see if the node its on - if the xel is an Enum32			
                    if (xelList.Attributes("Type").Count() > 0 && xelList.Attributes("Type").First().Value == "Enum_32")
                    {
                        string strDef = (xelList.Elements("Er").First()).Value;
                        strDef = strDef.Substring(3);

                        retHash = dl.GetEnumXLationTable(strDef);
                    }
                }

            }

            return retHash;
        }

        public string GetEnumStringValueForTag(WPFIssTag tag)
        {
            string retString = string.Empty;

            Hashtable enumTable = this.GetEnumXLatorForTag(tag.Name);             // First, get the propert set
            if (enumTable != null)
            {
                foreach (DictionaryEntry kvpair in enumTable)     // Look through all the elements in the hashtable
                {
                    DODLEnumValue dodlEV = (DODLEnumValue)kvpair.Value;

                    if ((tag.Value is int || tag.Value is double) && Convert.ToInt32(tag.Value) == dodlEV.EnumIntValue
                    ||
                    (tag.Value is string && (string)tag.Value == dodlEV.DisplayValue))
                    {
                        retString = dodlEV.EnumStringValue;
                        break;
                    }
                }

            }

            return retString;
        }

        public string GetEnumDisplayValueForTag(string name, object value)
        {
            string retString = string.Empty;
            string tempName = name;

            if (!name.Contains("$Val"))
                tempName = name + "$Val";

            Hashtable enumTable = this.GetEnumXLatorForTag(tempName);
            if (enumTable != null)
            {
                foreach (DictionaryEntry kvpair in enumTable)     // Look through all the elements in the hashtable
                {
                    DODLEnumValue dodlEV = (DODLEnumValue)kvpair.Value;

                    if (value is string)
                    {

                        int iVal;
                        if (
                        ((string)value == dodlEV.EnumStringValue) ||   // Check the enum string value
                        (int.TryParse((string)value, out iVal) && iVal == dodlEV.EnumIntValue)  // Check the enum 
                        )
                        {
                            retString = dodlEV.DisplayValue;
                            break;
                        }
                    }

                }

            }

            return retString;
        }

        public string GetEnumDisplayValueForTag(WPFIssTag tag)
        {
            string retString = string.Empty;
            string tempName = tag.Name;

            //Perform a test here to check if the string contains "$Val"
            // if not, we will add "$Val" to the end
            // This is to accommodate for the difference between the available tag nams 
            // and what is display in the data tables

            if (!tag.Name.Contains("$Val"))
                tempName = tag.Name + "$Val";

            Hashtable enumTable = this.GetEnumXLatorForTag(tempName);             // First, get the propert set
            int val = -13333;

            if (enumTable != null)
            {
                foreach (DictionaryEntry kvpair in enumTable)     // Look through all the elements in the hashtable
                {
                    DODLEnumValue dodlEV = (DODLEnumValue)kvpair.Value;

                    if ((int.TryParse((tag.Value.ToString()), out val) && val == dodlEV.EnumIntValue)
                        ||
                        (tag.Value is string &&
                            (((string)tag.Value == dodlEV.EnumStringValue)   // Check the enum string value
                            ||
                            (int.TryParse((string)tag.Value, out val) && val == dodlEV.EnumIntValue) // Check the enum 
                            )
                        )
                        )
                    {
                        retString = dodlEV.DisplayValue;
                        break;
                    }
                }

            }

            return retString;
        }

    }
}
