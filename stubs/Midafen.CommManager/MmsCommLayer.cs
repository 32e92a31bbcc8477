// Stand-in for Midafen.CommManager's MmsCommLayer: the process-wide MMS layer. With the simulated meter
// there is no gateway process to open and no MMS logging; the layer knows its clients, and its comm manager
// is a small window listing each client's devices with their settings, simulated meter folder and state.
using System.Collections.Generic;
using System.Windows.Forms;
using ISSLib.CommBlocks;
using ISSLib.Config;

namespace Midafen.CommManager.Protocols.Mms.MMSBase.VMD
{
    public static class MmsCommLayer
    {
        /// <summary>Port of the local MMS gateway (ISS) on this machine.</summary>
        public const int VirtualISSPort = 5100;

        /// <summary>The MMS clients of this process (added when made, removed when disposed).</summary>
        internal static readonly List<MmsClient> Clients = new List<MmsClient>();

        public static void Initialize(bool enableLogging)
        {
        }

        public static void InitializeLogging(DeviceDefinitionList devices, CommBlockDefinitionList commBlocks)
        {
        }

        /// <summary>Shows the communication details: one line a device (name, settings, folder, state).</summary>
        public static void OpenCommManager()
        {
            var list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
            list.Columns.Add("Device", 120);
            list.Columns.Add("Settings", 220);
            list.Columns.Add("Folder", 320);
            list.Columns.Add("State", 90);
            foreach (MmsClient client in Clients.ToArray())
                foreach (var device in client.DeviceStates())
                    list.Items.Add(new ListViewItem(new[] { device.Item1.DeviceName, device.Item1.Settings, device.Item2 ?? "(none)", device.Item3 ? "Connected" : "Disconnected" }));
            var form = new Form { Text = "Communication details", Width = 780, Height = 300 };
            form.Controls.Add(list);
            form.Show();
        }
    }
}
