// Stand-in for Midafen.CommManager: a node of the meter's file store (a directory with its children).
using System.Collections.Generic;

namespace Midafen.CommManager.Protocols.Mms.MMSBase.VMD
{
    public class VmdNode
    {
        public VmdNode()
        {
            Childs = new List<VmdNode>();
        }

        public string Name { get; set; }
        /// <summary>Path on the meter, e.g. /SDCard/Current/AFB.</summary>
        public string Path { get; set; }
        public bool IsDirectory { get; set; }
        public List<VmdNode> Childs { get; set; }
    }

    /// <summary>A file read from the meter, with its content.</summary>
    public class VmdFileNode : VmdNode
    {
        public byte[] Data { get; set; }
    }
}
