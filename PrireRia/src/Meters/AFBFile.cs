/*
 * Holds one file record and its display state. The identity strings (path, version, name,
 * checksums, module) and Instances are serialized by XmlSerializer. The font, brush, proper name
 * and match flag are marked XmlIgnore and exist only in memory. FileReceived pairs a VMD file node
 * with a local file path.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Xml.Serialization;

namespace PrireRia.Meters
{
    [Serializable]
    public class AFBFile
    {
        #region props

        [XmlIgnore]
        public string ProperName { get; set; }
        [XmlIgnore]
        public FontWeight FontWeight { get; set; }
        [XmlIgnore]
        public FontStyle FontStyle { get; set; }
         [XmlIgnore]
        public Brush Color { get; set; }
        public List<string> Instances { get; set; }
         [XmlIgnore]
         public bool Match { get; set; }
#endregion
        /// <summary>
        /// Every string except HexCRC starts empty rather than null. The display properties start
        /// at normal weight and style with the shared default brush.
        /// </summary>
        public AFBFile()
        {
            this.Path = string.Empty;
            Version = string.Empty;
            Name = string.Empty;
            CheckSum = string.Empty;
            AFBSFBPath = string.Empty;
            Match = false;
            CRC = string.Empty;
            Module = string.Empty;
            FontWeight = System.Windows.FontWeights.Normal;
            FontStyle = System.Windows.FontStyles.Normal;
            Color = Utils.Utils.defaultBrush;
            ProperName = string.Empty;
            Instances = new List<string>();
        }
        public string AFBSFBPath { get; set; }
        public string Path { get; set; }
        public string Version { get; set; }
        public string Name { get; set; }
        public string CheckSum { get; set; }
        public string Module { get; set; }
        public string CRC { get; set; }
        public string HexCRC { get; set; }

        /// <summary>
        /// Joins name and version with one space, so Name "Meter" and Version "1.2" give "Meter
        /// 1.2".
        /// </summary>
        public override string ToString()
        {
            return Name + " " + Version;
        }     
    }

    public class FileReceived
    {
        public Midafen.CommManager.Protocols.Mms.MMSBase.VMD.VmdFileNode FileVMDNode { get; set; }
        public string FilePath { get; set; }
    }    

}
