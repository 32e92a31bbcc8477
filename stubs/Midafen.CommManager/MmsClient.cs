// Stand-in for Midafen.CommManager's MmsClient: the calls and events the program uses, worked against the
// simulated meter (see SimulatedMeter) instead of an MMS connection. Answers arrive through the events,
// raised on the calling thread; once communication has started, the meter's tag values are re-read every
// second and streamed to the client's tags through NewTagValue (on a timer thread), the data sequence
// counting up each time.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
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
        private const string AfbFolder = SimulatedMeter.AfbFolder;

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
        private Timer mLiveTimer;

        public MmsClient()
        {
            Tags = new TagList();
            MmsCommLayer.Clients.Add(this);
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
                SimulatedMeter meter = SimulatedMeter.ForDevice(def.DeviceName, def.Settings);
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
            StopLiveValues();
            mLiveTimer = new Timer(LiveValues, null, 1000, 1000);
        }

        public void StopCommunication()
        {
            StopLiveValues();
            foreach (string device in mDevices.Keys.ToList())
                Raise(DeviceDisconnected, device);
            mDevices.Clear();
        }

        public void Dispose()
        {
            StopLiveValues();
            mDevices.Clear();
            mConnected = false;
            MmsCommLayer.Clients.Remove(this);
        }

        /// <summary>The device definitions with the folder each device is served from (null when none) and
        /// whether it is connected, for the communication details window.</summary>
        public IEnumerable<Tuple<DeviceDefinition, string, bool>> DeviceStates()
        {
            return mDeviceDefinitions.Select(def =>
            {
                SimulatedMeter meter = SimulatedMeter.ForDevice(def.DeviceName, def.Settings);
                return Tuple.Create(def, meter == null ? null : meter.Root, mDevices.ContainsKey(def.DeviceName));
            }).ToList();
        }

        private void StopLiveValues()
        {
            if (mLiveTimer != null)
                mLiveTimer.Dispose();
            mLiveTimer = null;
        }

        /// <summary>One cycle of the live meter: counts each connected device's data sequence tag up, re-reads its
        /// tag table and hands every tag of the client's list that the table holds its value through NewTagValue.
        /// A cycle that fails (the table being edited, the tag list changing) is dropped, as a meter drops one.</summary>
        private void LiveValues(object state)
        {
            try
            {
                foreach (KeyValuePair<string, SimulatedMeter> device in mDevices.ToList())
                {
                    string[] sequence = device.Value.ReadTagTable().FirstOrDefault(r => r[0].EndsWith("$DataSequence$Val"));
                    if (sequence != null)
                        device.Value.WriteTag(sequence[0], long.Parse(sequence[2], CultureInfo.InvariantCulture) + 1);
                    var values = new Dictionary<string, string>();
                    foreach (string[] row in device.Value.ReadTagTable())
                        values[row[0]] = row[2];
                    foreach (IssTag tag in Tags.ToList())
                    {
                        string value;
                        string name = tag.Definition.TagAddress ?? tag.Name;
                        if ((string.IsNullOrEmpty(tag.Definition.DeviceName) || tag.Definition.DeviceName == device.Key) && values.TryGetValue(name, out value))
                        {
                            tag.TagValue = ToValue(value, tag.Definition.DataType);
                            Raise(NewTagValue, tag);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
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
            Raise(InformationReport, new MmsInformationReportInfo { DeviceName = device, Message = "logout" });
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
                ok = Device(device).WriteParameter(tags[i].Definition.TagAddress ?? tags[i].Name, values[i]) || ok;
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

        /// <summary>Copies each X.par of the k-th local upload folder (k from 0) to the meter's AFB/X/I0{k+1}/X.par
        /// and removes the given AFB instances ("Name/I0x"); reports ParamSuccess or ParamError.</summary>
        public void UploadParameters(string device, List<string> afbLocations, object options, List<string> afbsToRemove)
        {
            try
            {
                SimulatedMeter meter = Device(device);
                if (afbsToRemove != null)
                    foreach (string afb in afbsToRemove)
                        meter.DeleteDirectory(AfbFolder + "/" + afb);
                for (int k = 0; k < afbLocations.Count; k++)
                {
                    if (string.IsNullOrEmpty(afbLocations[k]) || !Directory.Exists(afbLocations[k]))
                        continue;
                    foreach (string file in Directory.GetFiles(afbLocations[k], "*.par"))
                    {
                        string afb = Path.GetFileNameWithoutExtension(file);
                        meter.WriteFile(string.Format("{0}/{1}/I{2:00}/{1}.par", AfbFolder, afb, k + 1), File.ReadAllBytes(file));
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
        /// <summary>Carries out a program of the meter from its argument "function(arguments)": Users changePwd(user,hash),
        /// System GetNetInfo() / SetIPAddress(hex) / resetBattery() / reboot(), TimeCron setTime(yyMMddHHmmss...), DSP_DIAG
        /// SampleDataStart / DetectionDataStart. The answer comes as an information report; any other program, or one
        /// that fails, answers "illegal Request" with an error code.</summary>
        public void StartProgramInvocation(string device, string program, string argument)
        {
            SimulatedMeter meter = Device(device);
            Match call = Regex.Match(argument, @"^(\w+)(?:\((.*)\))?$");
            string function = call.Groups[1].Value;
            string[] args = call.Groups[2].Value.Split(',');
            string answer = null;
            bool info = false;
            switch (program + "." + function)
            {
                case "Users_I01_PI_Users.changePwd":
                    if (args.Length == 2 && meter.ChangePassword(args[0], args[1]))
                        answer = "changePwd done";
                    break;
                case "System_I01_PI_System.GetNetInfo":
                    answer = meter.NetInfo();
                    info = true;
                    break;
                case "System_I01_PI_System.SetIPAddress":
                    if (Regex.IsMatch(args[0], "^[0-9A-Fa-f]{8}$"))
                    {
                        meter.SetNetInfo("IP", args[0].ToUpperInvariant());
                        answer = "SetIPAddress done";
                    }
                    break;
                case "System_I01_PI_System.resetBattery":
                    if (meter.WriteTag("System$I01$DevState$BattCap$Val", 100) | meter.WriteTag("System$I01$DevState$OpHCount$Val", 0))
                        answer = "resetBattery done";
                    break;
                case "System_I01_PI_System.reboot":
                    StopCommunication();
                    StartCommunication(false, true, 0);
                    answer = "reboot done";
                    break;
                case "TimeCron_I01_PI_TimeCron.setTime":
                    DateTime time;
                    if (args[0].Length >= 12 && DateTime.TryParseExact(args[0].Substring(0, 12), "yyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out time)
                        && meter.WriteTag("System$DateTime", time.ToString("s", CultureInfo.InvariantCulture)))
                        answer = "setTime done";
                    break;
                case "MeasAppl_I01_NGQ_PI_DSP_DIAG.SampleDataStart":
                    meter.WriteSampleData();
                    answer = "SampleDataDone";
                    info = true;
                    break;
                case "MeasAppl_I01_NGQ_PI_DSP_DIAG.DetectionDataStart":
                    meter.WriteDetectionData();
                    answer = "DetectionDataDone";
                    info = true;
                    break;
            }
            if (answer == null)
                Raise(InformationReport, new MmsInformationReportStatus { DeviceName = device, Message = "illegal Request", ErrCode = 1 });
            else if (info)
                Raise(InformationReport, new MmsInformationReportInfo { DeviceName = device, Message = answer });
            else
                Raise(InformationReport, new MmsInformationReportStatus { DeviceName = device, Message = answer });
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
            ReadArchive(device, name, (columns, row, i) => true, token);
        }

        public void ReadArchive(string device, string name, uint first, uint last, CancellationToken token)
        {
            ReadArchive(device, name, (columns, row, i) => i >= first && i < last, token);
        }

        /// <summary>Entries whose OccurrenceTime column lies between from and to.</summary>
        public void ReadArchive(string device, string name, DateTime from, DateTime to, CancellationToken token)
        {
            ReadArchive(device, name, (columns, row, i) =>
            {
                DateTime t;
                int c = Array.IndexOf(columns, "OccurrenceTime");
                return c >= 0 && c < row.Length && DateTime.TryParse(row[c], CultureInfo.InvariantCulture, DateTimeStyles.None, out t) && t >= from && t <= to;
            }, token);
        }

        private void ReadArchive(string device, string name, Func<string[], string[], uint, bool> take, CancellationToken token)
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
                    if (!take(rows[0], rows[i], (uint)(i - 1)))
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
            DeviceDefinition def = mDeviceDefinitions.FirstOrDefault(d => d.DeviceName == device);
            meter = SimulatedMeter.ForDevice(device, def == null ? null : def.Settings);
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
