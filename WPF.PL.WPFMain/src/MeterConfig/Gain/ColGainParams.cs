using System.Collections.Generic;

namespace WPF.PL.WPFMain.Windows.Main.MeterConfig.Gain
{
    public class ColGainParams : System.Collections.CollectionBase
    {
        //*****************************************************
        // Method:		Init
        // Description:	Initializes the gain configuration list for the Iss.
        // Inputs:		PrireRia.ISS.WPFIssTagList tags
        // Outputs:		n/a
        //*****************************************************

        public void Init(PrireRia.ISS.WPFIssTagList tags, int numberofpaths)
        {
            //configuration of all gain paths is 1 - 8, regardless of meter type.  Loop through that and assign
            //gain tags.
            for (int i = 0; i < 8; i++)
            {
                ClsGainParam GP = new ClsGainParam();
                string gainModeTagName = string.Format("GainMode_{0}", (i));
                string gainSettingATag = string.Format("GainValue_{0}_A", (i));
                string gainSettingBTag = string.Format("GainValue_{0}_B", (i));

                GP.PathNumber = (i + 1);
                GP.PathName = "Path " + GP.PathNumber.ToString();

                GP.GainModeTag = tags[gainModeTagName];
                GP.gainmode = System.Convert.ToInt32(GP.GainModeTag.UserValue);

                GP.GainSettingAtoBTag = tags[gainSettingATag];
                GP.GainSettingAtoB = System.Convert.ToDouble(tags[gainSettingATag].UserValue);

                GP.GainSettingBtoATag = tags[gainSettingBTag];
                GP.GainSettingBtoA = System.Convert.ToDouble(tags[gainSettingBTag].UserValue);

                List.Add(GP);
                
            }
          
        }

        //*****************************************************
        // Method:		Item()
        // Description:	Returns the requested gain config object from the list
        // Inputs:		int index - index of requested object in the list
        // Outputs:		ClsGainParam - the gain config object
        //*****************************************************

        public ClsGainParam Item(int index)
        {
            return (ClsGainParam)List[index];
        }
    }
}
