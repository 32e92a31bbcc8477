// Stand-in for Midafen.CommManager's MmsCommLayer: the process-wide MMS layer settings. With the simulated
// meter there is no gateway process to open; the layer only records its settings.
using ISSLib.CommBlocks;
using ISSLib.Config;

namespace Midafen.CommManager.Protocols.Mms.MMSBase.VMD
{
    public static class MmsCommLayer
    {
        /// <summary>Port of the local MMS gateway (ISS) on this machine.</summary>
        public const int VirtualISSPort = 5100;

        public static bool LoggingEnabled { get; private set; }
        public static bool IsOpen { get; private set; }
        public static DeviceDefinitionList Devices { get; private set; }

        public static void Initialize(bool enableLogging)
        {
            LoggingEnabled = enableLogging;
        }

        public static void InitializeLogging(DeviceDefinitionList devices, CommBlockDefinitionList commBlocks)
        {
            Devices = devices;
        }

        public static void OpenCommManager()
        {
            IsOpen = true;
        }
    }
}
