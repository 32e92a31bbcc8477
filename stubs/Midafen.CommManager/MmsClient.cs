// Stand-in for Midafen.CommManager's MmsClient: the calls and events the program uses, worked against the
// simulated meter (see SimulatedMeter) instead of an MMS connection. Answers arrive through the events,
// raised on the calling thread.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using ISSLib.CommBlocks;
using ISSLib.Config;
using ISSLib.Delegates;
using ISSLib.Enums;
using ISSLib.Tag;
using Midafen.CommManager.Protocols.Mms.MMSBase.Archives;
using Midafen.CommManager.Protocols.Mms.MMSBase.ProgramInvocations;
using Midafen.CommManager.Protocols.Mms.MMSBase.Types;
using Midafen.CommManager.Protocols.Mms.MMSBase.Variables;
using Midafen.CommManager.Protocols.Mms.MMSBase.VMD;

namespace Midafen.CommManager.Protocols.Mms.MMSBase
{
    public class MmsClient : IDisposable
    {
        private const string AfbFolder = "/SDCard/Current/AFB";

        /// <summary>An AFB (function block) installed on the meter.</summary>
        public class AfbInfo
        {
            public string Name { get; set; }
            public string Instance { get; set; }
            public string Version { get; set; }
        }

        private readonly Dictionary<string, SimulatedMeter> mDevices = new Dictionary<string, SimulatedMeter>();
        private DeviceDefinitionList mDeviceDefinitions = new DeviceDefinitionList();
        private bool mConnected;

        public MmsClient()
        {
            Tags = new TagList();
        }

        public TagList Tags { get; private set; }

        public event DataEventHandler ClientConnected;
        public event DataEventHandler ClientDisconnected;
        public event DataEventHandler DeviceConnected;
        public event DataEventHandler DeviceDisconnected;
        public event DataEventHandler TagListReceived;
        public event DataEventHandler NewTagValue;
        public event DataEventHandler FileRead;
        public event DataEventHandler DirectoryRead;
        public event DataEventHandler ParamError;
        public event DataEventHandler ParamSuccess;
        public event DataEventHandler InformationReport;
        public event DataEventHandler ArchiveComplete;
        public event DataEventHandler ArchiveError;
        public event DataEventHandler ArchiveNamesComplete;

        #region Connection
        /// <summary>Connects to the local gateway; the simulated meter needs none, so this only reports the connection.</summary>
        public void Connect(string address, int port)
        {
            mConnected = true;
            Raise(ClientConnected, address + ":" + port);
        }

        public void Disconnect()
        {
            if (!mConnected)
                return;
            mConnected = false;
            Raise(ClientDisconnected, null);
        }

        public void SetCommSettings(TagList tags, DeviceDefinitionList devices, CommBlockDefinitionList commBlocks)
        {
            Tags = tags ?? new TagList();
            mDeviceDefinitions = devices ?? new DeviceDefinitionList();
        }

        /// <summary>Connects every defined device to its simulated meter, then hands on the tag list.</summary>
        public void StartCommunication(bool readOnly, bool getTagList, int timeout)
        {
            foreach (DeviceDefinition def in mDeviceDefinitions)
            {
                SimulatedMeter meter = SimulatedMeter.ForDevice(def.DeviceName);
                if (meter == null)
                    continue;
                mDevices[def.DeviceName] = meter;
                Raise(DeviceConnected, def.DeviceName);
                if (getTagList)
                {
                    if (Tags.Count == 0)
                    {
                        int id = 1;
                        foreach (string[] row in meter.ReadTagTable())
                        {
                            var tag = new IssTag(row[0]) { TagId = id++ };
                            tag.Definition.DeviceName = def.DeviceName;
                            tag.Definition.DataType = ParseDataType(row[1]);
                            tag.TagValue = ToValue(row[2], tag.Definition.DataType);
                            Tags.Add(tag);
                        }
                    }
                    Raise(TagListReceived, null);
                }
            }
        }

        public void StopCommunication()
        {
            foreach (string device in mDevices.Keys.ToList())
                Raise(DeviceDisconnected, device);
            mDevices.Clear();
        }

        public void Dispose()
        {
            mDevices.Clear();
            mConnected = false;
        }
        #endregion

        #region Security and time
        public bool LoginToDevice(string device, string user, string password)
        {
            bool ok = Device(device).CheckUser(user, password);
            Raise(InformationReport, new MmsSecurityUpdate { DeviceName = device, LoggedIn = ok, Message = ok ? "login" : "login failed" });
            return ok;
        }

        public void LogoutFromDevice(string device)
        {
            Raise(InformationReport, new MmsSecurityUpdate { DeviceName = device, LoggedIn = false, Message = "logout" });
        }

        /// <summary>Sets the meter clock: the simulated meter keeps it in the tag System$DateTime when it has one.</summary>
        public void SetTime(string device, DateTime time)
        {
            Device(device).WriteTag("System$DateTime", time.ToString("s", CultureInfo.InvariantCulture));
        }
        #endregion

        #region Tags
        public void ReadTag(IssTag tag)
        {
            if (tag == null)
                return;
            string device = string.IsNullOrEmpty(tag.Definition.DeviceName) ? mDevices.Keys.FirstOrDefault() : tag.Definition.DeviceName;
            string value = Device(device).ReadTag(tag.Definition.TagAddress ?? tag.Name);
            if (value == null)
                return;
            tag.TagValue = ToValue(value, tag.Definition.DataType);
            Raise(NewTagValue, tag);
        }

        public void ReadTags(TagList tags)
        {
            foreach (IssTag tag in tags)
                ReadTag(tag);
        }

        /// <summary>Writes values to tags; the quality of each write comes back in the same order.</summary>
        public EQuality[] WriteTagValue(IssTag[] tags, object[] values, int timeout)
        {
            var result = new EQuality[tags.Length];
            for (int i = 0; i < tags.Length; i++)
            {
                string device = string.IsNullOrEmpty(tags[i].Definition.DeviceName) ? mDevices.Keys.FirstOrDefault() : tags[i].Definition.DeviceName;
                bool ok = Device(device).WriteTag(tags[i].Definition.TagAddress ?? tags[i].Name, values[i]);
                result[i] = ok ? EQuality.QUALITY_GOOD : EQuality.QUALITY_BAD;
                if (ok)
                    tags[i].TagValue = values[i];
            }
            return result;
        }
        #endregion

        #region Files
        public void ReadFile(string device, string meterPath)
        {
            Raise(FileRead, Device(device).ReadFile(meterPath));
        }

        public void ReadDirectory(string device, string meterPath)
        {
            Raise(DirectoryRead, Device(device).ReadDirectory(meterPath));
        }

        /// <summary>The AFBs in the meter's AFB folder (name, instance folders I01.., version from a Version file).</summary>
        public List<AfbInfo> GetAfbs(string device, string coreName, bool refresh)
        {
            var afbs = new List<AfbInfo>();
            VmdNode dir = Device(device).ReadDirectory(AfbFolder);
            foreach (VmdNode afb in dir.Childs.Where(c => c.IsDirectory))
            {
                VmdNode afbDir = Device(device).ReadDirectory(afb.Path);
                string version = null;
                VmdNode versionFile = afbDir.Childs.FirstOrDefault(c => !c.IsDirectory && c.Name.Equals("Version", StringComparison.OrdinalIgnoreCase));
                if (versionFile != null)
                    version = System.Text.Encoding.UTF8.GetString(Device(device).ReadFile(versionFile.Path).Data).Trim();
                foreach (VmdNode inst in afbDir.Childs.Where(c => c.IsDirectory && c.Name.StartsWith("I0")))
                    afbs.Add(new AfbInfo { Name = afb.Name, Instance = inst.Name, Version = version });
            }
            return afbs;
        }

        public void UploadParameters(string device, string path, string path2, string path3, object options, List<string> afbsToRemove)
        {
            UploadParameters(device, new List<string> { path, path2, path3 }, options, afbsToRemove);
        }

        /// <summary>Copies each local upload folder's files into the meter's AFB folder and removes the given
        /// AFB instances ("Name/I0x"); reports ParamSuccess or ParamError.</summary>
        public void UploadParameters(string device, List<string> afbLocations, object options, List<string> afbsToRemove)
        {
            try
            {
                SimulatedMeter meter = Device(device);
                if (afbsToRemove != null)
                    foreach (string afb in afbsToRemove)
                        meter.DeleteDirectory(AfbFolder + "/" + afb);
                foreach (string location in afbLocations.Where(l => !string.IsNullOrEmpty(l) && Directory.Exists(l)))
                {
                    string root = Path.GetFullPath(location).TrimEnd(Path.DirectorySeparatorChar);
                    foreach (string file in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
                    {
                        string relative = file.Substring(root.Length + 1).Replace(Path.DirectorySeparatorChar, '/');
                        meter.WriteFile(AfbFolder + "/" + relative, File.ReadAllBytes(file));
                    }
                }
                Raise(ParamSuccess, afbLocations);
            }
            catch (Exception ex)
            {
                Raise(ParamError, ex.Message);
            }
        }
        #endregion

        #region Program invocations
        public void StartProgramInvocation(string device, string program, string argument)
        {
            Device(device);
            Raise(InformationReport, new MmsInformationReportStatus { DeviceName = device, Message = program + " started " + argument });
        }

        public void StopProgramInvocation(string device, string program)
        {
            Raise(InformationReport, new MmsInformationReportStatus { DeviceName = device, Message = program + " stopped" });
        }
        #endregion

        #region Archives
        public void GetArchives(string device)
        {
            var list = Device(device).ArchiveNames().Select(n => new MmsArchive { Name = n, DeviceName = device + "_LogArchive" }).ToList();
            Raise(ArchiveNamesComplete, list);
        }

        public void ReadArchive(string device, string name, CancellationToken token)
        {
            ReadArchive(device, name, (rows, i) => true, token);
        }

        public void ReadArchive(string device, string name, uint first, uint last, CancellationToken token)
        {
            ReadArchive(device, name, (rows, i) => i >= first && i < last, token);
        }

        /// <summary>Entries whose OccurrenceTime column lies between from and to.</summary>
        public void ReadArchive(string device, string name, DateTime from, DateTime to, CancellationToken token)
        {
            ReadArchive(device, name, (row, i) =>
            {
                DateTime t;
                return row.Length > 0 && DateTime.TryParse(row[0], CultureInfo.InvariantCulture, DateTimeStyles.None, out t) && t >= from && t <= to;
            }, token);
        }

        private void ReadArchive(string device, string name, Func<string[], uint, bool> take, CancellationToken token)
        {
            try
            {
                List<string[]> rows = Device(device).ReadArchive(name);
                var archive = new MmsArchive { Name = name, DeviceName = device };
                foreach (string column in rows[0])
                    archive.Columns.Add(new MmsArchiveColumn { ColumnName = column, Name = column, LabelRef = string.Empty, DefDataType = string.Empty });
                for (int i = 1; i < rows.Count; i++)
                {
                    token.ThrowIfCancellationRequested();
                    if (!take(rows[i], (uint)(i - 1)))
                        continue;
                    var entry = new MmsArchiveEntry();
                    for (int c = 0; c < rows[0].Length && c < rows[i].Length; c++)
                        entry.Values.Add(new MmsVariable { Name = rows[0][c], Value = rows[i][c] });
                    archive.Entries.Add(entry);
                    Raise(InformationReport, new MmsArchiveUpdate { DeviceName = device, Message = name, TotalToDownload = (uint)(rows.Count - 1), TotalDownloaded = (uint)archive.Entries.Count });
                }
                Raise(ArchiveComplete, archive);
            }
            catch (Exception ex)
            {
                Raise(ArchiveError, ex.Message);
            }
        }
        #endregion

        private SimulatedMeter Device(string device)
        {
            SimulatedMeter meter;
            if (device != null && mDevices.TryGetValue(device, out meter))
                return meter;
            meter = SimulatedMeter.ForDevice(device);
            if (meter == null)
                throw new IOException("No simulated meter for device '" + device + "': set " + SimulatedMeter.FolderSetting + " or " + SimulatedMeter.FolderVariable);
            if (device != null)
                mDevices[device] = meter;
            return meter;
        }

        private static EDataType ParseDataType(string text)
        {
            EDataType type;
            return Enum.TryParse(text, true, out type) ? type : EDataType.APP_STRING;
        }

        private static object ToValue(string text, EDataType type)
        {
            double d;
            switch (type)
            {
                case EDataType.dtDouble:
                case EDataType.E_DOUBLE:
                case EDataType.E_FLOAT:
                case EDataType.F64BitsFloat:
                case EDataType.APP_FLOAT:
                case EDataType.APP_TAG_DOUBLE:
                    return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (object)d : text;
                case EDataType.Boolean:
                case EDataType.APP_BOOLEAN:
                    return text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
                default:
                    return text;
            }
        }

        private void Raise(DataEventHandler handler, object data)
        {
            if (handler != null)
                handler(this, data);
        }
    }
}
