/*
 * Builds one signal-parameter entry per meter path from a tag list, reading each path's detection
 * method, threshold, criteria, inversion and zero-cross tags by zero-based index. Path labels come
 * from the path-type configuration chosen by the METERTYPE_T tag value cast to eMeterType, so
 * numPaths must not exceed that configuration's path count. Entries are stored in path order, and
 * Item casts one back by zero-based index.
 */
using System;
using System.Collections.Generic;
using PrireRia.ISS;
using PrireRia.Meters;

using WPF.PL.WPFMain.Windows.Main.MeterConfig.Signal;
namespace WPF.PL.WPFMain.Windows.Main.MeterConfig.Signal
{
    public class ColSignalParams : System.Collections.CollectionBase
    {

        public ColSignalParams(WPFIssTagList tags, int numPaths)
        {
            PathConfigurations pathConfig = MeterPathTypeConfigurations.GetMeterPathTypeConfigurations((eMeterType)Convert.ToInt32(tags["METERTYPE_T"].Value));

            Clear();

            for (int i = 0; i < numPaths; i++)
            {
                // PathNumber is one-based while tag suffixes and Paths are zero-based: i = 0 gives
                // PathNumber 1, DetectionMethod_0 and Paths[0].
                ClsSignalParam signalParam = new ClsSignalParam() { PathNumber = i + 1, PathName = pathConfig.Paths[i].PathLabel };

                string tagname = string.Format("DetectionMethod_{0}", i);
                signalParam.DetectionMethodTypeTag = tags[tagname];
                signalParam.DetectionMethodType = tags[tagname].UserValue.ToString();
                int threshold;
                int.TryParse(signalParam.DetectionMethodTypeTag.Value.ToString(), out threshold);
                // The branch uses the tag's Value, not UserValue: a method of 1 takes the
                // threshold as it is, and any other method also checks it against 200.
                if (Convert.ToInt32(signalParam.DetectionMethodTypeTag.Value) == 1)
                {
                    tagname = string.Format("DetectionThreshold_{0}", i);
                    signalParam.DetectionThresholdTag = tags[tagname];
                    signalParam.ConfigDetectionThreshold = Convert.ToInt32(signalParam.DetectionThresholdTag.Value);
                }
                else
                {
                    tagname = string.Format("DetectionThreshold_{0}", i);
                    signalParam.DetectionThresholdTag = tags[tagname];
                    
                    //Following changes to use 4-peak within Norm/Loose SPR...
                    if (Convert.ToInt32(signalParam.DetectionThresholdTag.Value) > 200)
                    {
                        signalParam.ConfigDetectionThreshold = Convert.ToInt32(signalParam.DetectionThresholdTag.Value);
                        signalParam.DetectionMethod = "4 Peak";
                    }
                    else
                    {
                        signalParam.ConfigDetectionThreshold = Convert.ToInt32(signalParam.DetectionThresholdTag.Value);
                    }
                }

                tagname = string.Format("DetectionCriteria_{0}", i);
                signalParam.DetectionCriteriaTag = tags[tagname];
                // Criteria, inversion and zero-cross come from UserValue, while the threshold
                // comes from Value.
                signalParam.detectioncriteria = Convert.ToInt32(tags[tagname].UserValue);

                tagname = string.Format("InvertSignals_{0}", i);
                signalParam.SignalInvertTag = tags[tagname];
                signalParam.SignalInvert = Convert.ToInt32(tags[tagname].UserValue);

                tagname = string.Format("ZeroCross_{0}", i);
                signalParam.ZeroCrossTag = tags[tagname];
                signalParam.ZeroCross = tags[tagname].UserValue.ToString();

                List.Add(signalParam);
            }
        }

        /// <summary>
        /// Zero-based index, so path number n is at Item(n - 1).
        /// </summary>
        public ClsSignalParam Item(int Index)
        {
            return (ClsSignalParam)List[Index];        
        
        }
    }
}
