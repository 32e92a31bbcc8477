/*
 * Holds one path's gain configuration: a mode index and two gain values (A to B and B to A), each
 * paired with the tag it belongs to, plus a path name and number. The properties pass straight
 * through to the public fields for UI binding. GainMode converts between the stored index and its
 * text in GainModes.
 */
using System.Linq;
using System.Collections.Generic;
using System.Windows;

namespace WPF.PL.WPFMain.Windows.Main.MeterConfig.Gain
{
    public class ClsGainParam
    {
        public PrireRia.ISS.WPFIssTag gainmodetag;
        public string[] GainModes;
        public PrireRia.ISS.WPFIssTag gainsettingatobtag;
        public PrireRia.ISS.WPFIssTag gainsettingbtoatag;

        public int gainmode;
        public double gainsettingatob;
        public double gainsettingbtoa;
        private PrireRia.LanguageManagerEx mLanguage;
        
        //*****************************************************
        // Method:		Constructor()
        // Description:	Default constructor
        // Inputs:		n/a
        // Outputs:		n/a
        //*****************************************************

        public ClsGainParam()
        {
            // GainModes is filled only when the "LangNew" application resource is a
            // LanguageManagerEx; otherwise it stays null.
            mLanguage = Application.Current.Resources["LangNew"] as PrireRia.LanguageManagerEx;
            if (mLanguage != null)
            {
                // The list order fixes each mode's index: 0 is Automatic and 1 is Manual.
                List<string> strGainModes = new List<string>() { "Automatic", "Manual" };

                GainModes = strGainModes.ToArray();

                strGainModes.Clear();
            }
        }
        
        //Property helpers to assist with UI binding.
        public PrireRia.ISS.WPFIssTag GainModeTag
        {
            get { return gainmodetag; }
            set { gainmodetag = value; }
        }
        public PrireRia.ISS.WPFIssTag GainSettingAtoBTag
        {
            get { return gainsettingatobtag; }
            set { gainsettingatobtag = value; }
        }
        public PrireRia.ISS.WPFIssTag GainSettingBtoATag
        {
            get { return gainsettingbtoatag; }
            set { gainsettingbtoatag = value; }
        }
        public string GainMode
        {
            // Returns the text for the stored index, so gainmode 1 gives "Manual".
            get { return GainModes[gainmode]; }
            set
            {
                // Looks for an exact, case-sensitive match, so setting "Manual" stores 1; a value
                // not in GainModes leaves gainmode unchanged.
                for (int i = 0; i < GainModes.Count(); ++i)
                {
                    if (value == GainModes[i])
                    {
                        gainmode = i;
                        return;
                    }
                }
            }

        }
        public double GainSettingAtoB
        {
            get { return gainsettingatob; }
            set { gainsettingatob = value; }
        }
        public double GainSettingBtoA
        {
            get { return gainsettingbtoa; }
            set { gainsettingbtoa = value; }
        }
        public string PathName { get; set; }
        public int PathNumber { get; set; }
    }
}
