using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PrireRia.ISS;
using PrireRia.Utils;
using PrireRia.Meters;

namespace WPF.PL.WPFMain.Windows.Main.MeterConfig.MeterBody
{
    public class ColMeterBodyParams : CollectionBase
    {
        //*****************************************************
        // Method:		Init
        // Description:	Initializes the meter body configuration list for the Iss.
        // Inputs:		PrireRia.ISS.WPFIssTagList tags
        // Outputs:		n/a
        //*****************************************************

        public void Init(PrireRia.ISS.WPFIssTagList tags, int numPaths)
        {
            PathConfigurations pathConfig = MeterPathTypeConfigurations.GetMeterPathTypeConfigurations((eMeterType)Convert.ToInt32(tags["METERTYPE_T"].Value));
            
            for (int i = 0; i < numPaths; i++) 
            {
                ClsMeterBodyPathParam mbPP = new ClsMeterBodyPathParam();
                
                mbPP.PathNumber = i + 1;
                mbPP.PathName = pathConfig.Paths[i].PathLabel;

                // Path length
                string tagName = string.Format("MeterBodyPathLength_{0}", i);
                mbPP.PathLengthTag = tags[tagName];
                mbPP.PathLength = Convert.ToDouble(tags[tagName].UserValue);

                // Path angle
                tagName = string.Format("MeterBodyPathAngle_{0}", i);
                mbPP.PathAngleTag = tags[tagName];
                mbPP.PathAngle = Convert.ToDouble(tags[tagName].UserValue);

                // Timing constant
                tagName = string.Format("VModTimingConstant_{0}", i);
                mbPP.PathTimingConstantTag = tags[tagName];
                mbPP.TimingConstant = Convert.ToDouble(tags[tagName].UserValue);

                List.Add(mbPP);
            }
        }

        //*****************************************************
        // Method:		Item()
        // Description:	Returns the requested meter body params object from the list
        // Inputs:		int index - index of requested object in the list
        // Outputs:		ClsMeterBodyPathParam - the meter body config object
        //*****************************************************

        public ClsMeterBodyPathParam Item(int Index)
        {
            return (ClsMeterBodyPathParam)List[Index];
        }
    }
}
