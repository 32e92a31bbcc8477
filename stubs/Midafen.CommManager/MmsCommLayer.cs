// Stand-in for Midafen.CommManager's MmsCommLayer: the process-wide MMS layer. With the simulated meter
// there is no gateway process to open and no MMS logging, so these calls have nothing to do.
using ISSLib.CommBlocks;
using ISSLib.Config;

namespace Midafen.CommManager.Protocols.Mms.MMSBase.VMD
{
    public static class MmsCommLayer
    {
        /// <summary>Port of the local MMS gateway (ISS) on this machine.</summary>
        public const int VirtualISSPort = 5100;

        public static void Initialize(bool enableLogging)
        {
        }

        public static void InitializeLogging(DeviceDefinitionList devices, CommBlockDefinitionList commBlocks)
        {
        }

        public static void OpenCommManager()
        {
        }
    }
}
