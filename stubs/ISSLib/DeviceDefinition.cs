// Stand-in for ISSLib: the definition of a device the communication layer talks to.
using System;
using System.Collections.Generic;

namespace ISSLib.Config
{
    [Serializable]
    public class DeviceDefinition
    {
        public string DeviceName { get; set; }
        public string Description { get; set; }
        /// <summary>Connection settings such as "TCPIP:host:port".</summary>
        public string Settings { get; set; }
        public string Protocol { get; set; }
    }

    [Serializable]
    public class DeviceDefinitionList : List<DeviceDefinition> { }
}

namespace ISSLib.CommBlocks
{
    /// <summary>Definitions of communication blocks (the program hands in empty lists).</summary>
    [Serializable]
    public class CommBlockDefinitionList : System.Collections.Generic.List<object> { }
}
